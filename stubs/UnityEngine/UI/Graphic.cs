// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI): colour, material, raycast flag; dirty meshes are rebuilt once a frame (OnPopulateMesh, then the IMeshModifier components), nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        [NonSerialized] private bool m_VertsDirty;

        static readonly List<Graphic> s_Dirty = new List<Graphic>();
        static readonly VertexHelper s_VertexHelper = new VertexHelper();

        public virtual Color color
        {
            get { return m_Color; }
            set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); }
        }

        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        /// <summary>
        /// Null when no material is assigned; Unity's Graphic returns its default UI material
        /// instead.
        /// </summary>
        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public Canvas canvas
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled) return c;
                }
                return null;
            }
        }

        /// <summary>
        /// Marks only the vertices dirty; Unity's SetAllDirty also marks layout and material dirty.
        /// </summary>
        public virtual void SetAllDirty() { SetVerticesDirty(); }

        public virtual void SetVerticesDirty()
        {
            if (!IsActive() || m_VertsDirty || !gameObject.scene.IsValid()) return;
            m_VertsDirty = true;
            s_Dirty.Add(this);
        }

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }

        protected override void OnDisable()
        {
            if (m_VertsDirty) { s_Dirty.Remove(this); m_VertsDirty = false; }
            base.OnDisable();
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform.rect;
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        void RebuildMesh()
        {
            m_VertsDirty = false;
            var vh = s_VertexHelper;
            vh.Clear();
            var rt = rectTransform;
            if (rt != null && rt.rect.width >= 0f && rt.rect.height >= 0f) OnPopulateMesh(vh);
            foreach (var m in GetComponents<IMeshModifier>()) m.ModifyMesh(vh);
        }

        // Called once a frame by the canvases, like Unity's rebuild before rendering.
        internal static void RebuildDirty()
        {
            var list = s_Dirty.ToArray();
            s_Dirty.Clear();
            foreach (var g in list)
            {
                if (g == null || !g.m_VertsDirty) continue;
                try { g.RebuildMesh(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    /// <summary>
    /// Holds nothing, so the masking support and maskable flag of Unity's class are absent.
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}
