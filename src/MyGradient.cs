/*
 * Recolors UI mesh vertices with a vertical gradient from bottomColor at the lowest vertex to
 * topColor at the highest. ModifyMesh first copies every vertex, then finds the lowest and highest
 * y, and then writes back each vertex's color interpolated by its relative height.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

//垂直线性梯度渐变
public class MyGradient : BaseMeshEffect
{
    [SerializeField]
    private Color32 topColor = Color.white;

    [SerializeField]
    private Color32 bottomColor = Color.black;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
        {
            return;
        }

        int count = vh.currentVertCount;
        if (count == 0)
            return;

        List<UIVertex> vertexList = new List<UIVertex>();
        for (int j = 0; j < count; j++)
        {
            UIVertex uiVertex = new UIVertex();
            vh.PopulateUIVertex(ref uiVertex, j);
            vertexList.Add(uiVertex);
        }

        float topY = vertexList[0].position.y;
        float bottomY = vertexList[0].position.y;

        // Scans y values from the second vertex onward, with both bounds starting at the first
        // vertex.
        for (int i = 1; i < count; i++)
        {
            float y = vertexList[i].position.y;
            if (y > topY)
            {
                topY = y;
            }
            else if (y < bottomY)
            {
                bottomY = y;
            }
        }

        float h = topY - bottomY;

        for (int i = 0; i < count; i++)
        {
            UIVertex uiVertex = vertexList[i];

            // For example, with bottomY 0, topY 100 and a vertex at y 25, the color is 25% of the
            // way from bottomColor to topColor.
            Color32 col = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY) / h);

            uiVertex.color = col;

            vh.SetUIVertex(uiVertex, i);
        }
    }
}
