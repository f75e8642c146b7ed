// The tween clock shared by the DOTween and HOTween stand-ins (not a library type): delay, loops, the eased value and the callbacks.
namespace Tweening
{
    internal enum Moment { Start, Update, Complete }

    // Public only because the libraries' public tween classes derive from it; every member is internal.
    public abstract class TweenClock
    {
        internal object target;
        internal float duration, delayLeft;
        internal double elapsed;
        internal bool playing = true, active = true, started, complete;
        internal TweenClock parent;
        internal Timeline timeline;

        // Hooks for what each library keeps in its own types: loop settings, ease and callbacks (DOTween's OnStart is HOTween's OnPlay).
        internal abstract int Loops { get; }
        internal abstract bool Yoyo { get; }
        internal abstract float Eased(float t);
        internal abstract void Raise(Moment m);

        // A nested tween cannot loop forever (the libraries play it once); neither can one that takes no time.
        int LoopCount { get { return Loops < 0 && (parent != null || duration <= 0f) ? 1 : Loops; } }
        internal double FullDuration { get { return LoopCount < 0 ? double.PositiveInfinity : (double)duration * LoopCount; } }

        internal bool TargetGone() { return timeline != null ? timeline.TargetGone() : target is UnityEngine.Object o && o == null; }
        internal virtual void Startup() { }
        internal virtual void Apply(float easedTime) { }

        // A sequence moves its timeline; a value tween sets its eased values through Apply.
        void Render(int fromLoop, int toLoop, float toPos)
        {
            if (timeline != null) { timeline.Render(fromLoop, toLoop, toPos); return; }
            float f = duration <= 0f ? 1f : toPos / duration;
            if (Yoyo && toLoop % 2 == 1) f = 1f - f;
            Apply(Eased(f));
        }

        internal void Rewind()
        {
            elapsed = 0f;
            complete = false;
            if (timeline != null) timeline.Rewind();
            else if (started) Apply(Eased(0f));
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
                Raise(Moment.Start);
                if (!active) return;
            }
            Split(elapsed, out int fromLoop, out float _);
            elapsed = to;
            Split(to, out int toLoop, out float toPos);
            Render(fromLoop, toLoop, toPos);
            if (!active) return;
            Raise(Moment.Update);
            if (to >= full && active && !complete)
            {
                complete = true;
                Raise(Moment.Complete);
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
