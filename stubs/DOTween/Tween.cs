// Stand-in for DG.Tweening.Tween / Tweener (DOTween): the clock every tween runs on (delay, loops, callbacks).
namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo }
    public enum UpdateType { Normal }
    public enum RotateMode { FastBeyond360 }

    public abstract class Tween
    {
        internal object id, target;
        internal float duration, delayLeft;
        internal double elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool independentUpdate, autoKill = true, playing = true, active = true, started, complete;
        internal Sequence parent;
        internal TweenCallback onStart, onUpdate, onComplete;

        protected Tween() { DOTween.Register(this); }

        // A nested tween cannot loop forever (DOTween plays it once); neither can one that takes no time.
        int LoopCount { get { return loops < 0 && (parent != null || duration <= 0f) ? 1 : loops; } }
        internal double FullDuration { get { return LoopCount < 0 ? double.PositiveInfinity : (double)duration * LoopCount; } }

        internal virtual bool TargetGone() { return target is UnityEngine.Object o && o == null; }
        internal virtual void Startup() { }
        internal abstract void Render(int fromLoop, float fromPos, int toLoop, float toPos);

        internal virtual void Rewind()
        {
            elapsed = 0f;
            complete = false;
        }

        // One frame of a root tween: the delay runs out first, then the clock moves.
        internal void Step(float dt)
        {
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f) return;
                dt = -delayLeft;
                delayLeft = 0f;
            }
            else if (started && dt <= 0f) return;
            Goto(elapsed + dt);
        }

        // Moves the clock to 'to' (seconds since the start, all loops): values, then OnUpdate, then OnComplete.
        internal void Goto(double to)
        {
            if (complete) return;
            double full = FullDuration;
            if (to > full - 1e-6) to = full;
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
                if (!active) return;
            }
            Split(elapsed, out int fromLoop, out float fromPos);
            elapsed = to;
            Split(to, out int toLoop, out float toPos);
            Render(fromLoop, fromPos, toLoop, toPos);
            if (!active) return;
            onUpdate?.Invoke();
            if (to >= full && active && !complete)
            {
                complete = true;
                onComplete?.Invoke();
            }
        }

        void Split(double t, out int loop, out float pos)
        {
            loop = 0;
            pos = 0f;
            if (duration <= 0f) return;
            loop = (int)((t + 1e-6) / duration);
            pos = (float)(t - (double)loop * duration);
            if (pos < 0f) pos = 0f;
            int n = LoopCount;
            if (n >= 0 && loop >= n) { loop = n - 1; pos = duration; }
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void Apply(float easedTime);

        internal override void Render(int fromLoop, float fromPos, int toLoop, float toPos)
        {
            float f = duration <= 0f ? 1f : toPos / duration;
            if (loopType == LoopType.Yoyo && toLoop % 2 == 1) f = 1f - f;
            Apply(Easing.Evaluate(ease, f));
        }

        internal override void Rewind()
        {
            base.Rewind();
            if (started) Apply(Easing.Evaluate(ease, 0f));
        }
    }
}
