// Stand-in for DG.Tweening.Sequence (DOTween): tweens and intervals played one after another.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        readonly List<float> starts = new List<float>();

        internal Sequence() { }

        public Sequence Append(Tween t)
        {
            DOTween.Unregister(t);
            t.parent = this;
            items.Add(t);
            starts.Add(duration);
            duration += t.delayLeft + (float)t.FullDuration;
            starts[starts.Count - 1] += t.delayLeft;
            t.delayLeft = 0f;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        internal override bool TargetGone()
        {
            foreach (Tween t in items) if (t.TargetGone()) return true;
            return false;
        }

        // Loops restart: the nested tweens are first played to the end of the loop, then rewound in reverse order.
        internal override void Render(int fromLoop, float fromPos, int toLoop, float toPos)
        {
            for (int k = fromLoop; k <= toLoop; k++)
            {
                if (k > fromLoop) for (int i = items.Count - 1; i >= 0; i--) items[i].Rewind();
                float at = k == toLoop ? toPos : duration;
                for (int i = 0; i < items.Count; i++)
                {
                    if (at >= starts[i] && !items[i].complete) items[i].Goto(at - starts[i]);
                    if (!active) return;
                }
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            for (int i = items.Count - 1; i >= 0; i--) items[i].Rewind();
        }
    }
}
