using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.UGUI
{
    /// <summary>
    /// A vertical list on a scroll view's content. SetItemCount makes rows through onCreateItem (the
    /// caller clones its template under this transform), stacks the shown rows from the top, fills each
    /// through onInitItem, hides the rows past the count, sizes the content and scrolls to the top.
    /// </summary>
    public class CUITableView : MonoBehaviour
    {
        public delegate CTableCell OnCreateItem(int index);

        public delegate void OnInitItem(CTableCell cell, int index, int cellNum);

        [NonSerialized]
        public OnCreateItem onCreateItem;

        [NonSerialized]
        public OnInitItem onInitItem;

        [SerializeField]
        private float m_spacing;

        private readonly List<CTableCell> cells = new List<CTableCell>();

        public void SetItemCount(int count)
        {
            for (int i = cells.Count; i < count; i++)
            {
                cells.Add(onCreateItem(i));
            }
            float y = 0f;
            for (int i = 0; i < cells.Count; i++)
            {
                CTableCell cell = cells[i];
                bool show = i < count;
                cell.SetShown(show);
                if (!show)
                {
                    continue;
                }
                cell.index = i;
                RectTransform rt = cell.trans;
                float height = rt.rect.height;
                rt.anchorMin = new Vector2(rt.anchorMin.x, 1f);
                rt.anchorMax = new Vector2(rt.anchorMax.x, 1f);
                rt.pivot = new Vector2(rt.pivot.x, 1f);
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -y);
                y += height + m_spacing;
                if (onInitItem != null)
                {
                    onInitItem(cell, i, count);
                }
            }
            RectTransform content = transform as RectTransform;
            if (content != null)
            {
                content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, count > 0 ? y - m_spacing : 0f);
            }
            ScrollRect scroll = GetComponentInParent<ScrollRect>();
            if (scroll != null && scroll.content == content)
            {
                scroll.verticalNormalizedPosition = 1f;
            }
        }
    }
}
