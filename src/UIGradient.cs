/*
 * Recolours a UI graphic's mesh with a Gradient along its vertical or horizontal extent. A first
 * pass finds the lowest and highest vertex coordinate on the chosen axis. A second pass gives each
 * vertex the gradient colour at its position scaled to 0 to 1 across that span, shifted by Offset.
 * Vertex colours are replaced, not tinted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/UIGradient")]
public class UIGradient : BaseMeshEffect
{
    public enum Type
    {
        Vertical,
        Horizontal
    }

    public Type GradientType;
    [Range(-1, 1)] public float Offset;

    public Gradient gradient;

    List<UIVertex> vertexList = new List<UIVertex>();

    public override void ModifyMesh(VertexHelper helper)
    {
        // Returning here on an empty mesh also keeps the vertexList[0] reads below from indexing
        // an empty list.
        if (!IsActive() || helper.currentVertCount == 0)
            return;

        vertexList.Clear();
        // The stream lists the vertices of every triangle, so shared vertices repeat; this does
        // not change the minimum or the maximum.
        helper.GetUIVertexStream(vertexList);
        int vertexCount = vertexList.Count;
        switch (GradientType)
        {
            case Type.Vertical:
            {
                // In this pass top ends up as the smallest y and bottom as the largest.
                float top = vertexList[0].position.y;
                float bottom = vertexList[0].position.y;
                float temp = 0;
                for (int i = vertexCount - 1; i >= 1; i--)
                {
                    temp = vertexList[i].position.y;
                    if (temp > bottom)
                    {
                        bottom = temp;
                    }
                    else if (temp < top)
                    {
                        top = temp;
                    }
                }

                // Reciprocal of the span: a mesh 100 units tall gives 0.01, so a vertex 25 units
                // above the lowest one samples the gradient at 0.25 minus Offset.
                float uiElementHeight = 1 / (bottom - top);

                UIVertex tempVertex = new UIVertex();
                for (int i = 0; i < helper.currentVertCount; i++)
                {
                    helper.PopulateUIVertex(ref tempVertex, i);
                    // With Offset 0.5, that sample becomes -0.25, and Gradient.Evaluate clamps it
                    // to the first colour.
                    tempVertex.color = gradient.Evaluate((tempVertex.position.y - top) * uiElementHeight - Offset);
                    helper.SetUIVertex(tempVertex, i);
                }
            }
                break;
            case Type.Horizontal:
            {
                // The same scan on x: top becomes the left edge and bottom the right edge, so the
                // gradient runs from left to right.
                float top = vertexList[0].position.x;
                float bottom = vertexList[0].position.x;
                float temp = 0;
                for (int i = vertexCount - 1; i >= 1; i--)
                {
                    temp = vertexList[i].position.x;
                    if (temp > bottom)
                    {
                        bottom = temp;
                    }
                    else if (temp < top)
                    {
                        top = temp;
                    }
                }

                float uiElementHeight = 1 / (bottom - top);

                UIVertex tempVertex = new UIVertex();
                for (int i = 0; i < helper.currentVertCount; i++)
                {
                    helper.PopulateUIVertex(ref tempVertex, i);
                    tempVertex.color = gradient.Evaluate((tempVertex.position.x - top) * uiElementHeight - Offset);
                    helper.SetUIVertex(tempVertex, i);
                }
            }
                break;
        }
    }
}
