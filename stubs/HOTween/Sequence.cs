// Stand-in for Holoville.HOTween.Sequence (HOTween): tweens and intervals played one after another; created paused until Play().
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public class Sequence : ABSTweenComponent
    {
        readonly List<ABSTweenComponent> items = new List<ABSTweenComponent>();
        readonly List<float> starts = new List<float>();

        public Sequence() : this(new SequenceParms()) { }

        public Sequence(SequenceParms parms)
        {
            playing = false;
            parms.ApplyTo(this);
        }

        public float Append(ABSTweenComponent twMember)
        {
            HOTween.Unregister(twMember);
            twMember.parent = this;
            items.Add(twMember);
            starts.Add(duration + twMember.delayLeft);
            duration += twMember.delayLeft + (float)twMember.FullDuration;
            twMember.delayLeft = 0f;
            return duration;
        }

        public float AppendInterval(float p_duration)
        {
            duration += p_duration;
            return duration;
        }

        internal override bool TargetGone()
        {
            foreach (ABSTweenComponent t in items) if (t.TargetGone()) return true;
            return false;
        }

        // Each loop restarts: the nested tweens are first played to the end of the loop, then rewound in reverse order.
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
