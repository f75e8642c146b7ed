// Stand-in for UnityEngine.Renderer, MeshRenderer, SpriteRenderer and Light (Unity engine): nothing is drawn; they hold what the code sets.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] Rendering.ShadowCastingMode m_CastShadows = Rendering.ShadowCastingMode.On;
        [SerializeField] bool m_ReceiveShadows = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public Rendering.ShadowCastingMode shadowCastingMode { get { return m_CastShadows; } set { m_CastShadows = value; } }
        public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }

        public Material sharedMaterial
        {
            get { var m = SharedList(); return m.Length > 0 ? m[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; else m_Materials = (Material[])m_Materials.Clone(); m_Materials[0] = value; }
        }
        public Material[] sharedMaterials { get { return (Material[])SharedList().Clone(); } set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); } }

        // Reading material(s) gives this renderer its own copies of the shared materials, made once, as Unity does.
        public Material material
        {
            get { var m = Instanced(); return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; }
        }
        public Material[] materials { get { return (Material[])Instanced().Clone(); } set { sharedMaterials = value; } }

        Material[] Instanced()
        {
            var list = SharedList();
            bool copied = false;
            for (int i = 0; i < list.Length; i++)
            {
                var m = list[i];
                if (m == null || ReferenceEquals(m.m_Owner, this)) continue;
                if (!copied) { list = (Material[])list.Clone(); copied = true; }
                list[i] = new Material(m) { name = m.name + " (Instance)", m_Owner = this };
            }
            if (copied) m_Materials = list;
            return list;
        }

        internal virtual Material[] SharedList() { return m_Materials; }

        internal virtual Bounds? LocalBounds() { return null; }

        public Bounds bounds
        {
            get
            {
                var lb = LocalBounds();
                if (!lb.HasValue) return new Bounds(transform.position, Vector3.zero);
                return TransformBounds(lb.Value, transform.localToWorldMatrix);
            }
        }

        internal static Bounds TransformBounds(Bounds b, Matrix4x4 m)
        {
            Vector3 c = m.MultiplyPoint3x4(b.center), e = b.extents;
            Vector3 x = m.MultiplyVector(new Vector3(e.x, 0f, 0f)), y = m.MultiplyVector(new Vector3(0f, e.y, 0f)), z = m.MultiplyVector(new Vector3(0f, 0f, e.z));
            Vector3 ext = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
            return new Bounds(c, ext * 2f);
        }

        // Visible when enabled, active and inside the frustum of an enabled camera whose culling mask takes its layer.
        public bool isVisible
        {
            // Worked out afresh on each read from the scene's cameras and their frusta; Unity
            // instead reports whether the last render needed this renderer, shadow casting
            // included.
            get
            {
                if (!m_Enabled || !gameObject.activeInHierarchy) return false;
                Bounds b = bounds;
                foreach (var o in Engine.SceneObjects(typeof(Camera), false))
                {
                    var cam = (Camera)o;
                    if ((cam.cullingMask & (1 << gameObject.layer)) != 0 && GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(cam), b)) return true;
                }
                return false;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds? LocalBounds()
        {
            var f = GetComponent<MeshFilter>();
            if (f == null || f.sharedMesh == null) return null;
            return f.sharedMesh.bounds;
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX, m_FlipY;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
        public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }

        // A sprite renderer starts with the default sprite material.
        internal override Material[] SharedList()
        {
            var list = base.SharedList();
            if (list.Length == 0) { sharedMaterial = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" }; list = base.SharedList(); }
            return list;
        }

        internal override Bounds? LocalBounds() { return m_Sprite != null ? m_Sprite.bounds : (Bounds?)null; }
    }

    public class Light : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_Intensity = 1f;
        [SerializeField] float m_Range = 10f;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
        public float range { get { return m_Range; } set { m_Range = value; } }
    }
}
