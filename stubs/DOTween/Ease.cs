// Stand-in for DG.Tweening.Ease (DOTween): the eases the game names, with the standard easing curves.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Only these eight eases exist, numbered from Linear = 0. DOTween's Ease begins with Unset = 0
    /// and Linear = 1, so casting an int gives a different ease here.
    /// </summary>
    public enum Ease { Linear, OutQuad, OutCubic, InOutCubic, InOutSine, InOutExpo, OutBack, OutBounce }

    internal static class Easing
    {
        const float Pi = (float)Math.PI, BackOvershoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Pow(-2f * t + 2f, 3f) / 2f;
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Pi * t) - 1f);
                case Ease.InOutExpo:
                    if (t <= 0f) return 0f;
                    if (t >= 1f) return 1f;
                    return t < 0.5f ? Pow(2f, 20f * t - 10f) / 2f : (2f - Pow(2f, -20f * t + 10f)) / 2f;
                case Ease.OutBack: t -= 1f; return t * t * ((BackOvershoot + 1f) * t + BackOvershoot) + 1f;
                case Ease.OutBounce: return Bounce(t);
                default: return t;
            }
        }

        static float Pow(float a, float b) { return (float)Math.Pow(a, b); }

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
