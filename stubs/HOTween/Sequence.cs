// Stand-in for Holoville.HOTween.Sequence (HOTween): tweens and intervals played one after another (on the shared Tweening.Timeline); created paused until Play().
using Holoville.HOTween.Core;
using Tweening;

namespace Holoville.HOTween
{
    public class Sequence : ABSTweenComponent
    {
        public Sequence() : this(new SequenceParms()) { }

        public Sequence(SequenceParms parms)
        {
            timeline = new Timeline(this);
            playing = false;
            parms.ApplyTo(this);
        }

        public float Append(ABSTweenComponent twMember)
        {
            HOTween.Unregister(twMember);
            timeline.Append(twMember);
            return duration;
        }

        public float AppendInterval(float p_duration) { duration += p_duration; return duration; }
    }
}
