/*
 * Draws a polyline as a UI Graphic by building one separate quad per consecutive pair of points in
 * OnPopulateMesh, with no joins between them. UpdatePoints swaps in a new list and marks the
 * graphic dirty so Unity rebuilds the mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
public class UILineRenderer : Graphic 
{
    public List<Vector2> points = new List<Vector2>();
    public float thickness = 5f;
    
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        
        if (points == null || points.Count < 2)
            return;

        for (int i = 0; i < points.Count - 1; i++)
        {
            CreateLineSegment(points[i], points[i + 1], vh);
        }
    }

    void CreateLineSegment(Vector2 start, Vector2 end, VertexHelper vh)
    {
        Vector2 direction = (end - start).normalized;
        // The direction turned 90 degrees and scaled to half the thickness, so the quad spreads
        // equally on both sides of the segment.
        Vector2 normal = new Vector2(direction.y, -direction.x) * (thickness / 2);
        
        UIVertex vert = UIVertex.simpleVert;
        vert.color = color;

        vert.position = start + normal;
        vh.AddVert(vert);

        vert.position = start - normal;
        vh.AddVert(vert);

        vert.position = end - normal;
        vh.AddVert(vert);

        vert.position = end + normal;
        vh.AddVert(vert);

        // After the four AddVert calls, index - 4 is this segment's first vertex, so the two
        // triangles cover just this quad.
        int index = vh.currentVertCount;
        vh.AddTriangle(index - 4, index - 3, index - 2);
        vh.AddTriangle(index - 2, index - 1, index - 4);
    }

    public void UpdatePoints(List<Vector2> newPoints)
    {
        points = newPoints;
        SetAllDirty();
    }
}
