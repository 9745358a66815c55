/*
 * Replaces Image's quad with a filled polygon: a fan of triangles from the local origin to points
 * given as fractions of the rect size, textured by mapping positions linearly into the sprite's UV
 * rect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;
using System.Collections.Generic;
using UnityEngine.Serialization;

public class CustomImage : Image
{
    public List<Vector2> allPoints = new List<Vector2>();

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // With no points, the normal Image mesh is drawn.
        if (allPoints.Count == 0)
        {
            base.OnPopulateMesh(vh);
            return;
        }

        vh.Clear();

        var width = rectTransform.rect.width;
        var height = rectTransform.rect.height;

        var uv = overrideSprite != null ? DataUtility.GetOuterUV(overrideSprite) : Vector4.zero;
        var uvUnitX = (uv.z - uv.x) / width;
        var uvUnitY = (uv.w - uv.y) / height;
        var uvCenter = new Vector2((uv.x + uv.z) * 0.5f, (uv.y + uv.w) * 0.5f);

        var tempVertex = default(UIVertex);
        tempVertex.color = color;

        var pointCount = allPoints.Count;
        var center = Vector2.zero;
        tempVertex.position = center;
        tempVertex.uv0 = new Vector2(center.x * uvUnitX + uvCenter.x, center.y * uvUnitY + uvCenter.y);
        vh.AddVert(tempVertex);

        for (var i = 0; i < pointCount; i++)
        {
            // Points scale by the rect size, so (0.5, -0.25) on a 200x100 rect becomes (100, -25).
            var point = new Vector2(allPoints[i].x * width, allPoints[i].y * height);

            tempVertex.position = point;
            // UVs centre on the sprite's UV rect, so the origin samples the sprite's centre; with
            // UVs 0..1 and width 200, x = 100 maps to u = 1.
            tempVertex.uv0 = new Vector2(point.x * uvUnitX + uvCenter.x, point.y * uvUnitY + uvCenter.y);
            vh.AddVert(tempVertex);
        }

        for (var i = 1; i <= pointCount - 1; i++)
        {
            vh.AddTriangle(i, 0, i + 1);
        }

        // The closing triangle joins the last point back to the first.
        vh.AddTriangle(pointCount, 0, 1);
    }
}
