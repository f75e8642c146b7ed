/*
 * Stacks the viewport children named P0, P1 and so on from the bottom up, and moves each of them
 * as the scroll content moves, while the content height grows one section at a time. The
 * constructor links itself to the CLevelScrollerView on the given transform, builds the items,
 * sets the height to the first section and only then subscribes to content-position changes, which
 * it forwards to every item. LoadNextSection extends the height to include one more item, until
 * the last item is reached.
 */
using GameCore.UGUI;
using pb2;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CLevelScrollerLogic
{
    public class Item
    {
        public int index { get; private set; }
        public RectTransform trans { get; private set; }
        public Vector2 size { get; private set; }

        public float maxOffset;
        public float minOffset;

        public Vector2 position;

        /// <param name="idx">索引</param>
        /// <param name="screenHeight">屏幕高度</param>
        /// <param name="y">默认高度</param>
        public Item(int idx, RectTransform t, float screenHeight,float y)
        {
            this.index = idx;
            this.trans = t;
            this.trans.anchorMin = new Vector2(0, 0);
            this.trans.anchorMax = new Vector2(1, 0);
            this.size = this.trans.rect.size;
            this.maxOffset = y;
            // Lower limit for the item's y: the smaller of its stacked offset and screenHeight
            // minus its height, never above 0. Example: screenHeight 1920, height 2500, y 1000
            // gives min(1000, -580) = -580; height 1000 at y 0 gives min(0, 920) = 0.
            this.minOffset = Math.Min(y, screenHeight - this.size.y);
            if(this.minOffset > 0)
            {
                this.minOffset = 0;
            }
        }

		public void ResetPosition()
		{
			trans.anchoredPosition = new Vector2(0, maxOffset);
		}

        /// <summary>
        /// Follows the content offset from the item's stacked position, but the item stops at
        /// minOffset instead of moving further down.
        /// </summary>
        public void OnScroll(Vector2 delta)
        {
            Vector2 curPos = new Vector2(0, maxOffset + delta.y);
            if(curPos.y < minOffset)
            {
                curPos.y = minOffset;
            }
            this.trans.anchoredPosition = curPos;
        }
    }

    public int curSection = 0;

    public List<Item> items = new List<Item>();

    CLevelScrollerView view;

    public CLevelScrollerLogic(float screenHeight, RectTransform lvScrollTrans)
    {
        view = lvScrollTrans.GetComponent<CLevelScrollerView>();
        view.logic = this;
        Init(screenHeight,view);
        view.onSetContentAnchoredPosition += OnSetContentAnchoredPosition;
    }

    void Init(float screenHeight, CLevelScrollerView view)
    {
        var viewPort = view.viewport;
        Item item;
        float lastOffset = 0;
		for (int i = 0,len = viewPort.childCount; i < len; ++i)
        {
            // Children are found by name, so a missing P index is skipped, and later items keep
            // their own index i; each item is stacked on the summed heights of all items found
            // before it.
            var child = viewPort.Find("P" + i);
            if (child == null) continue;
            item = new Item(i, child as RectTransform, screenHeight,lastOffset);
            lastOffset += item.size.y;
            this.items.Add(item);
        }
        curSection = 0;
		lastOffset = 0;
		// The first section's height is items[0] alone, so at least one P child must exist.
		for (int i = 0; i <= curSection; ++i)
		{
			lastOffset += items[i].size.y;
		}
        this.view.SetHeight(lastOffset);
		for (int i = 0; i < items.Count; ++i)
		{
			items[i].ResetPosition();
        }
	}

    public void OnSetContentAnchoredPosition(Vector2 position)
    {
		for (int i = 0; i < items.Count; ++i)
        {
            items[i].OnScroll(position);
        }
    }

    public void LoadNextSection()
    {
        if (curSection >= items.Count - 1) return;
        curSection++;
		float lastOffset = 0;
		for (int i = 0; i <= curSection; ++i)
		{
			lastOffset += items[i].size.y;
		}
        view.SetHeight(lastOffset);
    }
}
