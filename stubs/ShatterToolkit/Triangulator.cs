// Stand-in for ShatterToolkit.Triangulator (ShatterToolkit plug-in): fills the polygon loop(s) given by edge pairs with ear clipping.
using System.Collections.Generic;
using UnityEngine;

namespace ShatterToolkit
{
    public class Triangulator
    {
        readonly IList<Vector3> m_Points;
        readonly IList<int> m_Edges;
        readonly Vector3 m_Normal;

        // edges holds index pairs (from, to) into points; planeNormal is the normal of the polygon's plane.
        public Triangulator(IList<Vector3> points, IList<int> edges, Vector3 planeNormal)
        {
            m_Points = points;
            m_Edges = edges;
            m_Normal = planeNormal.normalized;
        }

        // inverseTriangles face along planeNormal (Cross(b - a, c - a) points with it, Unity's front side);
        // triangles are the same triangles wound the other way; constrainedTriangles repeats triangles.
        public void Fill(out int[] triangles, out int[] inverseTriangles, out int[] constrainedTriangles)
        {
            var along = new List<int>();
            foreach (var loop in Loops()) Clip(loop, along);
            inverseTriangles = along.ToArray();
            triangles = new int[inverseTriangles.Length];
            for (int i = 0; i < triangles.Length; i += 3)
            {
                triangles[i] = inverseTriangles[i];
                triangles[i + 1] = inverseTriangles[i + 2];
                triangles[i + 2] = inverseTriangles[i + 1];
            }
            constrainedTriangles = (int[])triangles.Clone();
        }

        List<List<int>> Loops()
        {
            var next = new Dictionary<int, int>();
            for (int i = 0; i + 1 < m_Edges.Count; i += 2) next[m_Edges[i]] = m_Edges[i + 1];
            var loops = new List<List<int>>();
            var used = new HashSet<int>();
            for (int i = 0; i + 1 < m_Edges.Count; i += 2)
            {
                int start = m_Edges[i];
                if (used.Contains(start)) continue;
                var loop = new List<int>();
                int v = start;
                while (!used.Contains(v))
                {
                    used.Add(v);
                    loop.Add(v);
                    if (!next.TryGetValue(v, out v)) break;
                }
                if (loop.Count >= 3) loops.Add(loop);
            }
            return loops;
        }

        // 2D coordinates in the plane, with u x v = normal, so a positive 2D cross faces along the normal.
        Vector2[] Project(List<int> loop)
        {
            Vector3 u = Vector3.Cross(m_Normal, Mathf.Abs(m_Normal.x) < 0.9f ? Vector3.right : Vector3.up).normalized;
            Vector3 v = Vector3.Cross(m_Normal, u);
            var p = new Vector2[loop.Count];
            for (int i = 0; i < loop.Count; i++) p[i] = new Vector2(Vector3.Dot(m_Points[loop[i]], u), Vector3.Dot(m_Points[loop[i]], v));
            return p;
        }

        static float Cross(Vector2 a, Vector2 b, Vector2 c) { return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x); }

        void Clip(List<int> loop, List<int> output)
        {
            Vector2[] p = Project(loop);
            var idx = new List<int>();
            float area = 0f;
            for (int i = 0; i < p.Length; i++)
            {
                idx.Add(i);
                Vector2 a = p[i], b = p[(i + 1) % p.Length];
                area += a.x * b.y - b.x * a.y;
            }
            if (area < 0f) idx.Reverse();

            while (idx.Count > 3)
            {
                int n = idx.Count, ear = -1, flattest = 0;
                float flattestCross = float.MaxValue;
                for (int i = 0; i < n && ear < 0; i++)
                {
                    int a = idx[(i + n - 1) % n], b = idx[i], c = idx[(i + 1) % n];
                    float cross = Cross(p[a], p[b], p[c]);
                    if (Mathf.Abs(cross) < flattestCross) { flattestCross = Mathf.Abs(cross); flattest = i; }
                    if (cross <= 0f) continue;
                    bool empty = true;
                    for (int j = 0; j < n && empty; j++)
                    {
                        int q = idx[j];
                        if (q == a || q == b || q == c || p[q] == p[a] || p[q] == p[b] || p[q] == p[c]) continue;
                        if (Cross(p[a], p[b], p[q]) >= 0f && Cross(p[b], p[c], p[q]) >= 0f && Cross(p[c], p[a], p[q]) >= 0f) empty = false;
                    }
                    if (empty) ear = i;
                }
                // With no clean ear left (degenerate outline), the flattest corner goes.
                if (ear < 0) ear = flattest;
                int ia = idx[(ear + n - 1) % n], ib = idx[ear], ic = idx[(ear + 1) % n];
                if (Cross(p[ia], p[ib], p[ic]) > 0f) { output.Add(loop[ia]); output.Add(loop[ib]); output.Add(loop[ic]); }
                idx.RemoveAt(ear);
            }
            if (Cross(p[idx[0]], p[idx[1]], p[idx[2]]) > 0f) { output.Add(loop[idx[0]]); output.Add(loop[idx[1]]); output.Add(loop[idx[2]]); }
        }
    }
}
