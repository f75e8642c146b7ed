// Stand-in for UnityEngine.UI.ScrollRect and GridLayoutGroup (Unity UI): content and viewport references, the normalized scroll position moving the content for real, the grid's settings (no automatic layout pass).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }

        RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        // The content's bounds in the view's local space.
        void ContentBounds(out Vector3 min, out Vector3 max)
        {
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            var view = viewRect;
            foreach (var c in corners)
            {
                var p = view.InverseTransformPoint(c);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null) return 0f;
            Vector3 cmin, cmax;
            ContentBounds(out cmin, out cmax);
            Rect view = viewRect.rect;
            float hidden = (cmax[axis] - cmin[axis]) - view.size[axis];
            if (hidden <= 0f) return view.min[axis] > cmin[axis] ? 1f : 0f;
            return (view.min[axis] - cmin[axis]) / hidden;
        }

        // Moves the content so that 0 shows its bottom (left) edge and 1 its top (right) edge.
        void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            Vector3 cmin, cmax;
            ContentBounds(out cmin, out cmax);
            Rect view = viewRect.rect;
            float hidden = (cmax[axis] - cmin[axis]) - view.size[axis];
            float delta = (view.min[axis] - value * hidden) - cmin[axis];
            // As in Unity, a move of 0.01 or less is skipped; Unity also zeroes the scroll
            // velocity on that axis and refreshes its bounds, and this stub does neither.
            if (Mathf.Abs(delta) <= 0.01f) return;
            var step = Vector3.zero;
            step[axis] = delta;
            var v = viewRect;
            m_Content.position += v.TransformPoint(step) - v.TransformPoint(Vector3.zero);
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Spacing = Vector2.zero;
        [SerializeField] private int m_ConstraintCount = 2;

        /// <summary>
        /// Read-only here; Unity's GridLayoutGroup also has setters, which mark the layout for
        /// rebuild.
        /// </summary>
        public Vector2 cellSize { get { return m_CellSize; } }
        public Vector2 spacing { get { return m_Spacing; } }
        public int constraintCount { get { return m_ConstraintCount; } }
    }
}
