// Stand-in for PolyNav2D (the 2D path-finding plug-in): the walkable area is one convex polygon, so the
// shortest path is the straight line.
using System;
using UnityEngine;

public class PolyNav2D : MonoBehaviour
{
    /// <summary>The enabled one.</summary>
    public static PolyNav2D current;

    /// <summary>The corners of the walkable area, in order; set by the host.</summary>
    public Vector2[] points;

    void OnEnable() { current = this; }

    void OnDisable() { if (current == this) current = null; }

    public bool PointIsValid(Vector2 point)
    {
        bool left = true, right = true;
        for (int i = 0; i < points.Length; i++)
        {
            Vector2 a = points[i], b = points[(i + 1) % points.Length];
            float cross = (b.x - a.x) * (point.y - a.y) - (b.y - a.y) * (point.x - a.x);
            left &= cross >= 0;
            right &= cross <= 0;
        }
        return left || right;
    }

    /// <summary>The nearest point on the border.</summary>
    public Vector2 GetCloserEdgePoint(Vector2 point)
    {
        Vector2 best = points[0];
        for (int i = 0; i < points.Length; i++)
        {
            Vector2 a = points[i], edge = points[(i + 1) % points.Length] - a, d = point - a;
            float t = Math.Clamp((d.x * edge.x + d.y * edge.y) / edge.sqrMagnitude, 0, 1);
            Vector2 onEdge = a + edge * t;
            if ((point - onEdge).sqrMagnitude < (point - best).sqrMagnitude) best = onEdge;
        }
        return best;
    }

    /// <summary>Calls back with [start, end], end first moved onto the border when it lies outside.</summary>
    public void FindPath(Vector2 start, Vector2 end, Action<Vector2[]> callback)
    {
        callback(new[] { start, PointIsValid(end) ? end : GetCloserEdgePoint(end) });
    }
}
