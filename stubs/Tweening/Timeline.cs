// The sequence timeline shared by the DOTween and HOTween stand-ins (not a library type): nested tweens and intervals played one after another.
using System.Collections.Generic;

namespace Tweening
{
    internal sealed class Timeline
    {
        readonly TweenClock owner;
        readonly List<TweenClock> items = new List<TweenClock>();
        readonly List<float> starts = new List<float>();

        internal Timeline(TweenClock owner) { this.owner = owner; }

        // The nested tween's delay becomes time before it on the timeline.
        internal void Append(TweenClock t)
        {
            t.parent = owner;
            items.Add(t);
            starts.Add(owner.duration + t.delayLeft);
            owner.duration += t.delayLeft + (float)t.FullDuration;
            t.delayLeft = 0f;
        }

        internal bool TargetGone()
        {
            foreach (TweenClock t in items) if (t.TargetGone()) return true;
            return false;
        }

        // Each loop restarts: the nested tweens are first played to the end of the loop, then rewound in reverse order.
        internal void Render(int fromLoop, int toLoop, float toPos)
        {
            for (int k = fromLoop; k <= toLoop; k++)
            {
                if (k > fromLoop) Rewind();
                float at = k == toLoop ? toPos : owner.duration;
                for (int i = 0; i < items.Count; i++)
                {
                    if (at >= starts[i] && !items[i].complete) items[i].Goto(at - starts[i]);
                    if (!owner.active) return;
                }
            }
        }

        internal void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--) items[i].Rewind();
        }
    }
}
