// Stand-in for Vectrosity's VectorLine (Vectrosity plug-in): keeps the caller's point array and settings; drawing builds a plain strip mesh, nothing is shown.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous }
    public enum Joins { Weld }
    public enum EndCap { Mirror }

    public class VectorLine
    {
        static Camera s_Camera;
        static readonly Dictionary<string, EndCap> s_EndCaps = new Dictionary<string, EndCap>();
        static readonly LineManager s_LineManager = new LineManager();

        readonly Vector3[] m_Points;
        readonly Material m_Material;
        readonly float m_Width;
        readonly Color m_Color = Color.white;
        readonly GameObject m_Object;
        readonly Mesh m_Mesh;

        public float textureScale { get; set; }
        public bool continuousTexture { get; set; }
        public string endCap { get; set; }
        public Material material { get { return m_Material; } }
        public GameObject vectorObject { get { return m_Object; } }
        public Mesh mesh { get { return m_Mesh; } }
        public int layer { get { return m_Object.layer; } set { m_Object.layer = value; } }

        public static LineManager lineManager { get { return s_LineManager; } }

        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
            : this(name, points, material, width, lineType, Joins.Weld) { }

        public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType)
            : this(name, points, material, width, lineType, Joins.Weld) { m_Color = color; }

        /// <summary>
        /// lineType and joins are ignored here; Vectrosity uses them to choose how the segments are
        /// built and joined.
        /// </summary>
        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
        {
            m_Points = points;
            m_Material = material;
            m_Width = width;
            m_Object = new GameObject(name);
            m_Mesh = new Mesh();
            m_Mesh.name = name;
            m_Object.AddComponent<MeshFilter>().sharedMesh = m_Mesh;
            var renderer = m_Object.AddComponent<MeshRenderer>();
            if (material != null) renderer.sharedMaterial = material;
        }

        public static void SetCamera(Camera camera) { s_Camera = camera; }

        /// <summary>
        /// Only the cap type is recorded; Vectrosity also builds the cap from the material and
        /// textures, which are ignored here.
        /// </summary>
        public static void SetEndCap(string name, EndCap capType, Material material, params Texture2D[] textures) { s_EndCaps[name] = capType; }

        /// <summary>
        /// Empty here; Vectrosity adds normals to the line's mesh.
        /// </summary>
        public void AddNormals() { }

        public void Draw3DAuto()
        {
            // The line is registered but drawn only once, now; Vectrosity's manager redraws auto
            // lines every frame.
            s_LineManager.AddLine(this);
            Draw3D();
        }

        // A strip of width units around the points in the xy plane, a quad for each segment.
        public void Draw3D()
        {
            int n = m_Points.Length;
            var verts = new Vector3[n * 2];
            var uvs = new Vector2[n * 2];
            var colors = new Color[n * 2];
            var tris = new List<int>();
            for (int i = 0; i < n; i++)
            {
                Vector3 dir = m_Points[Mathf.Min(i + 1, n - 1)] - m_Points[Mathf.Max(i - 1, 0)];
                // Half the width in world units, flat in the xy plane with no camera involved;
                // Vectrosity's widths are in pixels, and its lines are drawn for the camera given
                // to SetCamera.
                Vector3 side = new Vector3(-dir.y, dir.x, 0f).normalized * (m_Width * 0.5f);
                verts[i * 2] = m_Points[i] - side;
                verts[i * 2 + 1] = m_Points[i] + side;
                float u = n > 1 ? (float)i / (n - 1) : 0f;
                uvs[i * 2] = new Vector2(u, 0f);
                uvs[i * 2 + 1] = new Vector2(u, 1f);
                colors[i * 2] = colors[i * 2 + 1] = m_Color;
            }
            for (int i = 0; i + 1 < n; i++)
            {
                int a = i * 2, b = a + 2;
                tris.AddRange(new[] { a, a + 1, b + 1, a, b + 1, b });
            }
            m_Mesh.Clear();
            m_Mesh.vertices = verts;
            m_Mesh.uv = uvs;
            m_Mesh.colors = colors;
            m_Mesh.triangles = tris.ToArray();
            m_Mesh.RecalculateBounds();
        }

        // The points array becomes a circle in the xy plane, its last point closing on the first.
        public void MakeCircle(Vector3 origin, float radius)
        {
            int segments = m_Points.Length - 1;
            for (int i = 0; i <= segments; i++)
            {
                float a = 2f * Mathf.PI * i / segments;
                m_Points[i] = origin + new Vector3(Mathf.Cos(a) * radius, Mathf.Sin(a) * radius, 0f);
            }
        }

        // The points array is filled with segments + 1 points of a Catmull-Rom spline through splinePoints.
        public void MakeSpline(Vector3[] splinePoints, int segments, bool loop)
        {
            int n = splinePoints.Length;
            int sections = loop ? n : n - 1;
            for (int i = 0; i <= segments && i < m_Points.Length; i++)
            {
                float t = (float)i / segments * sections;
                int k = Mathf.Min(Mathf.FloorToInt(t), sections - 1);
                float u = t - k;
                Vector3 a = SplinePoint(splinePoints, k - 1, loop), b = SplinePoint(splinePoints, k, loop);
                Vector3 c = SplinePoint(splinePoints, k + 1, loop), d = SplinePoint(splinePoints, k + 2, loop);
                m_Points[i] = 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
            }
        }

        static Vector3 SplinePoint(Vector3[] p, int k, bool loop)
        {
            int n = p.Length;
            if (loop) return p[((k % n) + n) % n];
            if (k < 0) return 2f * p[0] - p[1];
            if (k >= n) return 2f * p[n - 1] - p[n - 2];
            return p[k];
        }
    }

    public class LineManager
    {
        readonly HashSet<VectorLine> m_Lines = new HashSet<VectorLine>();
        internal void AddLine(VectorLine line) { m_Lines.Add(line); }
        public void RemoveLine(VectorLine line) { m_Lines.Remove(line); }
    }
}
