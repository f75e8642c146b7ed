// Stand-in for iTween (iTween plug-in): points on and length of a Catmull-Rom path through the given points.
using UnityEngine;

public class iTween
{
    // The percent is spread evenly over the path's sections, not by length.
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        int n = path.Length;
        if (n == 1) return path[0];
        int sections = n - 1;
        float t = Mathf.Clamp01(percent) * sections;
        int i = Mathf.Min(Mathf.FloorToInt(t), sections - 1);
        float u = t - i;
        Vector3 a = Control(path, i - 1), b = path[i], c = path[i + 1], d = Control(path, i + 2);
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
                     + (2f * a - 5f * b + 4f * c - d) * (u * u)
                     + (c - a) * u
                     + 2f * b);
    }

    // Summed chords over 20 samples per path point.
    public static float PathLength(Vector3[] path)
    {
        int steps = path.Length * 20;
        float length = 0f;
        Vector3 prev = PointOnPath(path, 0f);
        for (int i = 1; i <= steps; i++)
        {
            Vector3 p = PointOnPath(path, (float)i / steps);
            length += Vector3.Distance(prev, p);
            prev = p;
        }
        return length;
    }

    // Path point k, extended by one point past each end: mirrored outward on an open path, the
    // neighbour across the seam on a closed one (first point equal to the last).
    static Vector3 Control(Vector3[] path, int k)
    {
        int n = path.Length;
        if (k >= 0 && k < n) return path[k];
        bool closed = n > 2 && path[0] == path[n - 1];
        if (k < 0) return closed ? path[n - 2] : 2f * path[0] - path[1];
        return closed ? path[1] : 2f * path[n - 1] - path[n - 2];
    }
}
