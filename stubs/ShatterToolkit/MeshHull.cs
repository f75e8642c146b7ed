// Stand-in for ShatterToolkit's hull (ShatterToolkit plug-in): a mesh's triangles per submesh, clipped by a plane into two hulls.
using System.Collections.Generic;
using UnityEngine;

namespace ShatterToolkit
{
    internal class MeshHull : IHull
    {
        readonly List<Vector3> m_Pos = new List<Vector3>();
        readonly List<Vector3> m_Nrm = new List<Vector3>();
        readonly List<Vector2> m_Uv = new List<Vector2>();
        readonly List<List<int>> m_Tris = new List<List<int>>();
        Mesh m_Mesh;

        MeshHull(int subMeshes) { for (int i = 0; i < subMeshes; i++) m_Tris.Add(new List<int>()); }

        internal MeshHull(Mesh mesh) : this(mesh.subMeshCount)
        {
            Vector3[] v = mesh.vertices, n = mesh.normals;
            Vector2[] uv = mesh.uv;
            for (int i = 0; i < v.Length; i++) Add(v[i], i < n.Length ? n[i] : Vector3.zero, i < uv.Length ? uv[i] : Vector2.zero);
            for (int s = 0; s < m_Tris.Count; s++) m_Tris[s].AddRange(mesh.GetTriangles(s));
        }

        internal bool IsEmpty { get { return m_Tris.TrueForAll(t => t.Count == 0); } }

        int Add(Vector3 p, Vector3 n, Vector2 uv) { m_Pos.Add(p); m_Nrm.Add(n); m_Uv.Add(uv); return m_Pos.Count - 1; }

        public Mesh GetMesh()
        {
            if (m_Mesh != null) return m_Mesh;
            m_Mesh = new Mesh();
            m_Mesh.vertices = m_Pos.ToArray();
            m_Mesh.normals = m_Nrm.ToArray();
            m_Mesh.uv = m_Uv.ToArray();
            m_Mesh.subMeshCount = m_Tris.Count;
            for (int s = 0; s < m_Tris.Count; s++) m_Mesh.SetTriangles(m_Tris[s].ToArray(), s);
            m_Mesh.RecalculateBounds();
            return m_Mesh;
        }

        // above gets what lies on the normal's side of the plane through point, below the rest; a triangle across
        // the plane is clipped on each side, keeping its winding.
        internal void Split(Vector3 point, Vector3 normal, out MeshHull above, out MeshHull below)
        {
            above = new MeshHull(m_Tris.Count);
            below = new MeshHull(m_Tris.Count);
            var mapAbove = new Dictionary<int, int>();
            var mapBelow = new Dictionary<int, int>();
            var d = new float[m_Pos.Count];
            for (int i = 0; i < d.Length; i++) d[i] = Vector3.Dot(m_Pos[i] - point, normal);
            for (int s = 0; s < m_Tris.Count; s++)
            {
                var tris = m_Tris[s];
                for (int t = 0; t + 2 < tris.Count; t += 3)
                {
                    int a = tris[t], b = tris[t + 1], c = tris[t + 2];
                    bool anyAbove = d[a] > 0f || d[b] > 0f || d[c] > 0f;
                    bool anyBelow = d[a] < 0f || d[b] < 0f || d[c] < 0f;
                    if (!anyBelow) Copy(above, mapAbove, s, a, b, c);
                    else if (!anyAbove) Copy(below, mapBelow, s, a, b, c);
                    else
                    {
                        // Clipping leaves the cut open on both hulls, and nothing caps it here,
                        // whereas ShatterToolkit's hull split can fill the cut face.
                        Clip(above, s, d, 1f, a, b, c);
                        Clip(below, s, d, -1f, a, b, c);
                    }
                }
            }
        }

        void Copy(MeshHull to, Dictionary<int, int> map, int s, params int[] corners)
        {
            foreach (int i in corners)
            {
                int j;
                if (!map.TryGetValue(i, out j)) map[i] = j = to.Add(m_Pos[i], m_Nrm[i], m_Uv[i]);
                to.m_Tris[s].Add(j);
            }
        }

        void Clip(MeshHull to, int s, float[] d, float side, int a, int b, int c)
        {
            var poly = new List<int>();
            int[] tri = { a, b, c };
            for (int k = 0; k < 3; k++)
            {
                int i = tri[k], j = tri[(k + 1) % 3];
                float di = d[i] * side, dj = d[j] * side;
                if (di >= 0f) poly.Add(to.Add(m_Pos[i], m_Nrm[i], m_Uv[i]));
                if ((di > 0f && dj < 0f) || (di < 0f && dj > 0f))
                {
                    float f = di / (di - dj);
                    poly.Add(to.Add(Vector3.Lerp(m_Pos[i], m_Pos[j], f), Vector3.Lerp(m_Nrm[i], m_Nrm[j], f).normalized, Vector2.Lerp(m_Uv[i], m_Uv[j], f)));
                }
            }
            for (int k = 1; k + 1 < poly.Count; k++)
            {
                to.m_Tris[s].Add(poly[0]);
                to.m_Tris[s].Add(poly[k]);
                to.m_Tris[s].Add(poly[k + 1]);
            }
        }
    }
}
