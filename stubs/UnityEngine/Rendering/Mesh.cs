// Stand-in for UnityEngine.Mesh and MeshFilter (Unity engine): vertex data held as set; bounds and normals computed for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        // Arrays are replaced, never changed in place, so copies of a mesh never share edits.
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_UV = new Vector2[0];
        Vector2[] m_UV2 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[][] m_SubMeshes = { new int[0] };
        Bounds m_Bounds;
        internal MeshFilter m_Owner;

        public Mesh() { }
        internal Mesh(Mesh src)
        {
            m_Vertices = src.m_Vertices; m_Normals = src.m_Normals; m_Tangents = src.m_Tangents; m_UV = src.m_UV; m_UV2 = src.m_UV2;
            m_Colors = src.m_Colors; m_SubMeshes = src.m_SubMeshes; m_Bounds = src.m_Bounds; name = src.name;
        }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        // Changing the vertex count resizes the other per-vertex data that is present.
        public Vector3[] vertices
        {
            get { return Copy(m_Vertices); }
            set
            {
                var v = Copy(value);
                if (v.Length != m_Vertices.Length)
                {
                    m_Normals = Fit(m_Normals, v.Length); m_Tangents = Fit(m_Tangents, v.Length);
                    m_UV = Fit(m_UV, v.Length); m_UV2 = Fit(m_UV2, v.Length); m_Colors = Fit(m_Colors, v.Length);
                }
                m_Vertices = v;
            }
        }
        static T[] Fit<T>(T[] a, int n) { if (a.Length == 0) return a; var r = new T[n]; Array.Copy(a, r, Math.Min(n, a.Length)); return r; }

        public int vertexCount { get { return m_Vertices.Length; } }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_UV2); } set { m_UV2 = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
        public Color32[] colors32
        {
            get { var r = new Color32[m_Colors.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_Colors[i]; return r; }
            set { var r = new Color[value == null ? 0 : value.Length]; for (int i = 0; i < r.Length; i++) r[i] = value[i]; m_Colors = r; }
        }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else if (channel == 1) uv2 = uvs.ToArray(); }

        public int subMeshCount
        {
            get { return m_SubMeshes.Length; }
            set
            {
                var s = new int[Math.Max(0, value)][];
                for (int i = 0; i < s.Length; i++) s[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : new int[0];
                m_SubMeshes = s;
            }
        }

        // All submeshes' triangles in order; setting makes a single submesh and recalculates the bounds.
        public int[] triangles
        {
            get { var all = new List<int>(); foreach (var s in m_SubMeshes) all.AddRange(s); return all.ToArray(); }
            set { m_SubMeshes = new[] { Copy(value) }; RecalculateBounds(); }
        }

        public int[] GetTriangles(int submesh) { return Copy(m_SubMeshes[submesh]); }
        /// <summary>
        /// A submesh index past the end grows subMeshCount here, keeping the earlier submeshes and
        /// filling the added ones empty; Unity reports an out-of-bounds submesh index as an error
        /// and leaves the mesh unchanged.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds = true)
        {
            if (submesh >= m_SubMeshes.Length) subMeshCount = submesh + 1;
            var s = (int[][])m_SubMeshes.Clone();
            s[submesh] = Copy(triangles);
            m_SubMeshes = s;
            if (calculateBounds) RecalculateBounds();
        }
        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds = true) { SetTriangles(triangles.ToArray(), submesh, calculateBounds); }

        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds();
            b.SetMinMax(min, max);
            m_Bounds = b;
        }

        // Each vertex gets the normalised sum of the (area-weighted) normals of the triangles that use it.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var s in m_SubMeshes)
                for (int i = 0; i + 2 < s.Length; i += 3)
                {
                    Vector3 a = m_Vertices[s[i]], b = m_Vertices[s[i + 1]], c = m_Vertices[s[i + 2]];
                    Vector3 f = Vector3.Cross(b - a, c - a);
                    n[s[i]] += f; n[s[i + 1]] += f; n[s[i + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        /// <summary>
        /// keepVertexLayout is ignored: every per-vertex array, the triangles and the bounds are
        /// reset to empty, and one empty submesh is left.
        /// </summary>
        public void Clear(bool keepVertexLayout = true)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0];
            m_UV = new Vector2[0]; m_UV2 = new Vector2[0]; m_Colors = new Color[0];
            m_SubMeshes = new[] { new int[0] };
            m_Bounds = new Bounds();
        }

        public void MarkDynamic() { }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        // Reading mesh gives this filter its own copy of the shared mesh (or a new empty mesh), made once, as Unity does.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh { m_Owner = this };
                else if (!ReferenceEquals(m_Mesh.m_Owner, this)) m_Mesh = new Mesh(m_Mesh) { name = m_Mesh.name + " Instance", m_Owner = this };
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }
    }
}
