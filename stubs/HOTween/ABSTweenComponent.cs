// Stand-in for Holoville.HOTween.Core.ABSTweenComponent (HOTween): the clock shared by Tweener and Sequence (delay, loops, callbacks, play/pause).
namespace Holoville.HOTween.Core
{
    public abstract class ABSTweenComponent
    {
        public int loops = 1;
        public LoopType loopType;
        public int intId = -1;
        internal object target;
        internal float duration, delayLeft;
        internal double elapsed;
        internal EaseType ease = EaseType.EaseOutQuad;
        internal UpdateType updateType = HOTween.defUpdateType;
        internal bool playing = true, active = true, started, complete;
        internal Sequence parent;
        internal TweenDelegate.TweenCallback onUpdate, onComplete, onPlay;

        protected ABSTweenComponent() { HOTween.Register(this); }

        public void Play()
        {
            if (!active || complete || playing) return;
            playing = true;
            if (started) onPlay?.Invoke();
        }

        public void Pause() { playing = false; }

        // A nested tween, or one that takes no time, cannot loop forever.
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
                onPlay?.Invoke();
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
}
