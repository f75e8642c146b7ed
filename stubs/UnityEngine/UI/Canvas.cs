// Stand-in for UnityEngine.Canvas, CanvasGroup and UnityEngine.UI.CanvasScaler (Unity UI): a root canvas sizes and places its RectTransform
// for the screen (overlay) or in front of its camera, as Unity does; canvases trigger the once-a-frame mesh rebuild of dirty graphics.
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private bool m_OverrideSorting;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;
        [System.NonSerialized] private float m_ScaleFactor = 1f;

        static int s_RebuiltFrame = -1;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; UpdateRootRect(); } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; UpdateRootRect(); } }
        public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; UpdateRootRect(); } }
        public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.0001f, value); UpdateRootRect(); } }

        public bool isRootCanvas
        {
            get
            {
                for (var t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() != null) return false;
                return true;
            }
        }

        void OnEnable() { UpdateRootRect(); }

        void LateUpdate()
        {
            UpdateRootRect();
            if (s_RebuiltFrame == Time.frameCount) return;
            s_RebuiltFrame = Time.frameCount;
            Graphic.RebuildDirty();
        }

        // A root screen-space canvas covers the screen: size = screen / scaleFactor; overlay sits in pixel space,
        // camera mode sits planeDistance in front of the camera, scaled to fill its view.
        void UpdateRootRect()
        {
            var rt = transform as RectTransform;
            if (rt == null || m_RenderMode == RenderMode.WorldSpace || !isRootCanvas) return;
            var cam = m_RenderMode == RenderMode.ScreenSpaceCamera ? m_Camera : null;
            float w = cam != null ? cam.pixelWidth : Screen.width;
            float h = cam != null ? cam.pixelHeight : Screen.height;
            float s = m_ScaleFactor;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(w / s, h / s);
            float scale;
            if (cam == null)
            {
                rt.position = new Vector3(w * 0.5f, h * 0.5f, 0f);
                rt.rotation = Quaternion.identity;
                scale = s;
            }
            else
            {
                var ct = cam.transform;
                rt.position = ct.position + ct.forward * m_PlaneDistance;
                rt.rotation = ct.rotation;
                float worldHeight = cam.orthographic ? 2f * cam.orthographicSize : 2f * m_PlaneDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
                scale = worldHeight / h * s;
            }
            var ps = rt.parent == null ? Vector3.one : rt.parent.lossyScale;
            rt.localScale = new Vector3(scale / ps.x, scale / ps.y, scale / ps.z);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        /// <summary>
        /// Unity exposes this as the public CanvasScaler.scaleFactor property; here only the
        /// serialized value can set it, 1 by default.
        /// </summary>
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] private ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] private float m_MatchWidthOrHeight;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; Handle(); } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; Handle(); } }
        public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; Handle(); } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; Handle(); } }

        protected override void OnEnable() { base.OnEnable(); Handle(); }
        void Update() { Handle(); }

        protected override void OnDisable()
        {
            var c = GetComponent<Canvas>();
            if (c != null) c.scaleFactor = 1f;
            base.OnDisable();
        }

        void Handle()
        {
            var c = GetComponent<Canvas>();
            if (c == null || !isActiveAndEnabled || !c.isRootCanvas || c.renderMode == RenderMode.WorldSpace) return;
            float s = m_ScaleFactor;
            // ConstantPhysicalSize falls through to the plain scale factor here, as
            // ConstantPixelSize does; Unity instead derives the factor from Screen.dpi and the
            // chosen physical unit.
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize)
            {
                float rw = Screen.width / m_ReferenceResolution.x, rh = Screen.height / m_ReferenceResolution.y;
                if (m_ScreenMatchMode == ScreenMatchMode.Expand) s = Mathf.Min(rw, rh);
                else if (m_ScreenMatchMode == ScreenMatchMode.Shrink) s = Mathf.Max(rw, rh);
                else s = Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(rw, 2f), Mathf.Log(rh, 2f), m_MatchWidthOrHeight));
            }
            if (c.scaleFactor != s) c.scaleFactor = s;
            c.referencePixelsPerUnit = m_ReferencePixelsPerUnit;
        }
    }
}
