// Stand-in for DG.Tweening.Tween / Tweener (DOTween): DOTween's settings and callbacks on the shared tween clock (Tweening.TweenClock).
using Tweening;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo }
    public enum UpdateType { Normal }
    /// <summary>
    /// Only FastBeyond360 exists, as value 0, whereas DOTween's RotateMode puts Fast, its default,
    /// at 0.
    /// </summary>
    public enum RotateMode { FastBeyond360 }

    public abstract class Tween : TweenClock
    {
        internal object id;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool independentUpdate, autoKill = true;
        internal TweenCallback onStart, onUpdate, onComplete;

        protected Tween() { DOTween.Register(this); }

        internal override int Loops { get { return loops; } }
        internal override bool Yoyo { get { return loopType == LoopType.Yoyo; } }
        internal override float Eased(float t) { return Easing.Evaluate(ease, t); }
        internal override void Raise(Moment m) { (m == Moment.Start ? onStart : m == Moment.Update ? onUpdate : onComplete)?.Invoke(); }
    }

    public abstract class Tweener : Tween { }
}
