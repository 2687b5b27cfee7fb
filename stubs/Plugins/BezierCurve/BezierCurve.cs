// Stand-in for the Bezier Curve Editor's BezierCurve: a chain of cubic Bezier segments through its
// points (each with two handles), in the space of its object's transform, optionally closed. The
// game's splines ask it for the point at a share of its length and for the point nearest a
// position; both work on the curve cut into `resolution` straight pieces per segment.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BezierCurve : MonoBehaviour
{
    public List<BezierPoint> points = new List<BezierPoint>();
    public bool close;
    public int resolution = 30;

    // The point at that share (0 to 1, clamped) of the curve's length from its first point.
    public Vector3 CalculateSplinePointFromPercentage(float percentage)
    {
        List<Vector3> line = Polyline();
        if (line.Count == 1)
            return line[0];
        float total = 0f;
        for (int i = 1; i < line.Count; ++i)
            total += Vector3.Distance(line[i - 1], line[i]);
        float left = Mathf.Clamp01(percentage) * total;
        for (int i = 1; i < line.Count; ++i)
        {
            float piece = Vector3.Distance(line[i - 1], line[i]);
            if (left <= piece && piece > 0f)
                return Vector3.Lerp(line[i - 1], line[i], left / piece);
            left -= piece;
        }
        return line[line.Count - 1];
    }

    // The curve's length, measured along its straight pieces.
    public float Length
    {
        get
        {
            List<Vector3> line = Polyline();
            float total = 0f;
            for (int i = 1; i < line.Count; ++i)
                total += Vector3.Distance(line[i - 1], line[i]);
            return total;
        }
    }

    // The share of the length (0 to 1) at the point that CalculateSplinePointFromPosition gives.
    public float FindPercentageFromPosition(Vector3 position, bool xOnly)
    {
        List<Vector3> line = Polyline();
        Vector3 p = CalculateSplinePointFromPosition(position, xOnly);
        float along = 0f, best = float.MaxValue, at = 0f;
        for (int i = 1; i < line.Count; ++i)
        {
            float piece = Vector3.Distance(line[i - 1], line[i]);
            Vector3 ab = line[i] - line[i - 1];
            float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(p - line[i - 1], ab) / ab.sqrMagnitude) : 0f;
            float d = (line[i - 1] + ab * t - p).sqrMagnitude;
            if (d < best)
            {
                best = d;
                at = along + t * piece;
            }
            along += piece;
        }
        return along > 0f ? at / along : 0f;
    }

    // The point of the curve nearest the position; with xOnly, the point whose x is nearest.
    public Vector3 CalculateSplinePointFromPosition(Vector3 position, bool xOnly)
    {
        List<Vector3> line = Polyline();
        Vector3 best = line[0];
        float bestDistance = float.MaxValue;
        for (int i = 0; i < Math.Max(1, line.Count - 1); ++i)
        {
            Vector3 a = line[i], b = line[Math.Min(i + 1, line.Count - 1)];
            Vector3 ab = b - a;
            float t;
            if (xOnly)
                t = Mathf.Abs(ab.x) > 0f ? (position.x - a.x) / ab.x : 0f;
            else
                t = ab.sqrMagnitude > 0f ? Vector3.Dot(position - a, ab) / ab.sqrMagnitude : 0f;
            Vector3 p = a + ab * Mathf.Clamp01(t);
            float d = xOnly ? Mathf.Abs(position.x - p.x) : (position - p).sqrMagnitude;
            if (d < bestDistance)
            {
                bestDistance = d;
                best = p;
            }
        }
        return best;
    }

    // The curve in world space, cut into straight pieces.
    List<Vector3> Polyline()
    {
        if (points.Count == 0)
            throw new InvalidOperationException("BezierCurve '" + name + "' has no points");
        var line = new List<Vector3> { World(points[0].position) };
        int segments = close ? points.Count : points.Count - 1;
        int steps = Math.Max(1, resolution);
        for (int s = 0; s < segments; ++s)
        {
            BezierPoint from = points[s], to = points[(s + 1) % points.Count];
            Vector3 p0 = World(from.position), p1 = World(from.position + from.handle2);
            Vector3 p2 = World(to.position + to.handle1), p3 = World(to.position);
            for (int i = 1; i <= steps; ++i)
                line.Add(Cubic(p0, p1, p2, p3, (float)i / steps));
        }
        return line;
    }

    Vector3 World(Vector3 local) { return transform.TransformPoint(local); }

    static Vector3 Cubic(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float u = 1f - t;
        return p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
    }
}

// One point of a BezierCurve: its position in the curve's space, and its two handles as offsets
// from it (handle1 towards the previous point, handle2 towards the next).
[Serializable]
public class BezierPoint
{
    public Vector3 position;
    public Vector3 handle1;
    public Vector3 handle2;
}
