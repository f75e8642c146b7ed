// Stand-in for Holoville.HOTween.EaseType, LoopType and UpdateType (HOTween): the eases the game names, with the standard easing curves.
using System;

namespace Holoville.HOTween
{
    /// <summary>
    /// HOTween also has EaseInOutQuad, the other cubic eases, elastic, bounce and more; this enum
    /// keeps eight.
    /// </summary>
    public enum EaseType { Linear, EaseInSine, EaseOutSine, EaseInOutSine, EaseInQuad, EaseOutQuad, EaseInCubic, EaseOutBack }
    public enum LoopType { Restart, Yoyo }
    public enum UpdateType { Update, TimeScaleIndependentUpdate }

    internal static class Easing
    {
        const float HalfPi = (float)(Math.PI / 2), BackOvershoot = 1.70158f;

        public static float Evaluate(EaseType ease, float t)
        {
            switch (ease)
            {
                case EaseType.EaseInSine: return 1f - (float)Math.Cos(t * HalfPi);
                case EaseType.EaseOutSine: return (float)Math.Sin(t * HalfPi);
                case EaseType.EaseInOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case EaseType.EaseInQuad: return t * t;
                case EaseType.EaseOutQuad: return -t * (t - 2f);
                case EaseType.EaseInCubic: return t * t * t;
                case EaseType.EaseOutBack: t -= 1f; return t * t * ((BackOvershoot + 1f) * t + BackOvershoot) + 1f;
                default: return t;
            }
        }
    }
}
