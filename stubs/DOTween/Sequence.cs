// Stand-in for DG.Tweening.Sequence (DOTween): tweens and intervals played one after another (on the shared Tweening.Timeline).
using Tweening;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        internal Sequence() { timeline = new Timeline(this); }

        public Sequence Append(Tween t)
        {
            DOTween.Unregister(t);
            timeline.Append(t);
            return this;
        }

        public Sequence AppendInterval(float interval) { duration += interval; return this; }
    }
}
