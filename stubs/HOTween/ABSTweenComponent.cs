// Stand-in for Holoville.HOTween.Core.ABSTweenComponent (HOTween): HOTween's settings, callbacks and play/pause on the shared tween clock (Tweening.TweenClock).
using Tweening;

namespace Holoville.HOTween.Core
{
    public abstract class ABSTweenComponent : TweenClock
    {
        public int loops = 1;
        public LoopType loopType;
        public int intId = -1;
        internal EaseType ease = EaseType.EaseOutQuad;
        internal UpdateType updateType = HOTween.defUpdateType;
        internal TweenDelegate.TweenCallback onUpdate, onComplete, onPlay;

        protected ABSTweenComponent() { HOTween.Register(this); }

        public void Play()
        {
            if (!active || complete || playing) return;
            playing = true;
            if (started) onPlay?.Invoke();
        }

        public void Pause() { playing = false; }

        internal override int Loops { get { return loops; } }
        internal override bool Yoyo { get { return loopType == LoopType.Yoyo; } }
        internal override float Eased(float t) { return Easing.Evaluate(ease, t); }
        internal override void Raise(Moment m) { (m == Moment.Start ? onPlay : m == Moment.Update ? onUpdate : onComplete)?.Invoke(); }
    }
}
