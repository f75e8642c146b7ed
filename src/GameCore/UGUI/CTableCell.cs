using UnityEngine;

namespace GameCore.UGUI
{
    /// <summary>
    /// A row of a CUITableView over the row's RectTransform. OnCreate runs once when the row is made,
    /// OnEnable when the table starts showing it, OnDisable when the table hides it.
    /// </summary>
    public class CTableCell
    {
        public RectTransform trans { get; private set; }

        public int index { get; internal set; }

        private bool shown;

        public void Create(int index, RectTransform rt)
        {
            this.index = index;
            this.trans = rt;
            OnCreate();
        }

        internal void SetShown(bool show)
        {
            Utility.CustomSetActive(trans.gameObject, show);
            if (shown == show)
            {
                return;
            }
            shown = show;
            if (show)
            {
                OnEnable();
            }
            else
            {
                OnDisable();
            }
        }

        protected virtual void OnCreate()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }
}
