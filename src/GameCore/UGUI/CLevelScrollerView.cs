using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.UGUI
{
    /// <summary>
    /// The level scroller: a ScrollRect that reports each new content position to its logic and
    /// lets the logic set how tall the scrollable content is.
    /// </summary>
    public class CLevelScrollerView : ScrollRect
    {
        [NonSerialized]
        public CLevelScrollerLogic logic;

        public event Action<Vector2> onSetContentAnchoredPosition;

        [NonSerialized]
        Vector2 lastContentPosition;

        public void SetHeight(float height)
        {
            content.sizeDelta = new Vector2(content.sizeDelta.x, height);
        }

        // Unity's ScrollRect moves its content through SetContentAnchoredPosition; here the move is
        // noticed once a frame and reported the same way.
        void LateUpdate()
        {
            if (content == null || content.anchoredPosition == lastContentPosition)
            {
                return;
            }
            lastContentPosition = content.anchoredPosition;
            if (onSetContentAnchoredPosition != null)
            {
                onSetContentAnchoredPosition(lastContentPosition);
            }
        }
    }
}
