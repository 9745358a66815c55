/*
 * Draws the image as a flat circle instead of a quad: a centre vertex plus rim points that start
 * on the positive x axis and run counter-clockwise, joined into a triangle fan. fillPercent sets
 * how many rim points are made, and only a full fill adds the triangle that closes the ring.
 */
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;

public class CircleImage : Image
{
    public int segements = 40;//割分数
    public float fillPercent = 1;//填充

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        float _width = rectTransform.rect.width;
        float _height = rectTransform.rect.height;
        float _radius = 0.5f * Mathf.Min(_width, _height);//半径
        float _angle = 2 * Mathf.PI / segements;//切割角度
        // Rim point count, truncated: 40 segments at 0.5 give 20 rim points and 19 triangles.
        int _circleSeg = (int)(segements * fillPercent);
        //根据uv范围来计算当前圆的x,y轴中x,y的范围
        Vector4 _outUV = overrideSprite != null ? DataUtility.GetOuterUV(overrideSprite) : Vector4.zero;
        float _uvCenterX = (_outUV.x + _outUV.z) * 0.5f;
        float _uvCenterY = (_outUV.y + _outUV.w) * 0.5f;
        // UV units per local unit, so an offset from the pivot maps to the same offset from the
        // sprite's UV centre; with no sprite, the scales and the centre are zero.
        float _uvScaleX = (_outUV.z - _outUV.x) / _width;
        float _uvScaleY = (_outUV.w - _outUV.y) / _height;
        float currAngle = 0;
        //圆心 根据填充进度
        int k;
        {
            // k is one past the last vertex index: the centre is 0 and the rim points are 1 to
            // k-1.
            k = 1 + _circleSeg;
            UIVertex vert = new UIVertex();
            vert.color = color;
            vert.position = Vector3.zero;
            vert.uv0 = new Vector2(Vector3.zero.x * _uvScaleX + _uvCenterX, Vector3.zero.y * _uvScaleY + _uvCenterY);
            vh.AddVert(vert);
        }
        //圆周上的点
        for (int i = 1; i < k; i++)
        {
            //根据圆心和角度计算坐标点
            float x = Mathf.Cos(currAngle);
            float y = Mathf.Sin(currAngle);
            //模型坐标
            Vector3 pos = new Vector3(x * _radius, y * _radius, 0);
            //计算切割角度
            currAngle += _angle;
           
            UIVertex vert = new UIVertex();
            vert.color = color;
            vert.position = pos;
            vert.uv0 = new Vector2(pos.x * _uvScaleX + _uvCenterX, pos.y * _uvScaleY + _uvCenterY);
            vh.AddVert(vert);
        }
        int count = _circleSeg * 3;
        for (int i = 0; i < count-3; i += 3)
        {
            // Fans each rim point to the next one through the centre, stopping one short of the
            // last rim point.
            vh.AddTriangle(1 + i / 3, 0, 1 + i / 3 + 1);
        }
        //绘制进度条
        if (fillPercent == 1)
        {
            // Joins the last rim point back to the first.
            vh.AddTriangle(k - 1, 0, 1);
        }
    }
}
