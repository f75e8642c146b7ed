// Stand-in for DG.Tweening.TweenExtensions (DOTween): control calls on a tween.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && !t.complete) t.playing = true;
            return t;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.active) return;
            if (complete && !double.IsPositiveInfinity(t.FullDuration))
            {
                t.delayLeft = 0f;
                t.Goto(t.FullDuration);
            }
            t.active = false;
            DOTween.Unregister(t);
        }

        public static bool IsPlaying(this Tween t) { return t.active && t.playing && !t.complete; }
    }
}
