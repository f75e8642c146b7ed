/*
 * Static easing curves that map normalized progress t, normally 0 to 1, to eased progress, giving
 * 0 at t=0 and 1 at t=1 for most curves. Each family has In, Out and InOut forms. Out forms shift
 * t by -1 so that the curve ends flat. InOut forms double t, build the first half from the in
 * shape and the second from the out shape, and scale each to half the range. Back and Elastic take
 * tuning values for which 0 selects a default. The functions are pure and share only the 2π
 * constant.
 */
using UnityEngine;

namespace miraTo.Tweens
{
    /// <summary>
    /// Tween easing functions.
    /// </summary>
    public static class TweenEase
    {
        #region Constants

        /// <summary>
        /// One full turn in radians, used by the Elastic period math.
        /// </summary>
        private const float PI_X2 = 2 * Mathf.PI;

        #endregion

        /// <summary>
        /// Linear ease.
        /// </summary>
        public static float Linear(float t)
        {
            return t;
        }

		#region Sine

		/// <summary>
		/// Sine ease in.
		/// </summary>
		public static float SineEaseIn(float t)
        {
            // Quarter cosine wave from 0 to 1 that starts with zero slope.
            return -Mathf.Cos(t * Mathf.PI * 0.5f) + 1f;
        }

        /// <summary>
        /// Sine ease out.
        /// </summary>
        public static float SineEaseOut(float t)
        {
            return Mathf.Sin(t * Mathf.PI * 0.5f);
        }

        /// <summary>
        /// Sine ease in and out.
        /// </summary>
        public static float SineEaseInOut(float t)
        {
            // Half cosine wave from 0 to 1; t=0.5 gives 0.5.
            return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
        }

        #endregion

        #region Back

        /// <summary>
        /// Back ease in.
        /// </summary>
        public static float BackEaseIn(float t, float custom1, float custom2)
        {
            // custom1 is the overshoot, and 0 selects 1.70158. The value at t=1 is (s + custom2) -
            // s = custom2, so the default of 1 ends the curve at 1.
            var s = custom1;
            if (s == 0f) s = 1.70158f;
            if (custom2 == 0f) custom2 = 1f;
            return t * t * ((s + custom2) * t - s);
        }

        /// <summary>
        /// Back ease out.
        /// </summary>
        public static float BackEaseOut(float t, float custom1)
        {
            var s = custom1;
            if (s == 0f) s = 1.70158f;
            // Shifting t to t-1 makes the curve pass above 1 and settle on exactly 1 at t=1.
            --t;
            return t * t * ((s + 1) * t + s) + 1f;
        }

        /// <summary>
        /// Back ease in and out.
        /// </summary>
        public static float BackEaseInOut(float t, float custom1)
        {
            float s = custom1;
            if (s == 0f) s = 1.70158f;
            // The 1.525 factor enlarges the overshoot for the halved curves. The second half
            // shifts doubled t into -1..0 and adds 2 before halving, so t=1 lands on 1.
            s *= 1.525f;
            t *= 2f;
            if (t < 1f)
            {
                return 0.5f * (t * t * ((s + 1f) * t - s));
            }
            t -= 2f;
            return 0.5f * (t * t * ((s + 1f) * t + s) + 2);
        }

        #endregion

        #region Bounce

        /// <summary>
        /// Bounce ease in.
        /// </summary>
        public static float BounceEaseIn(float t)
        {
            // Mirrors the out curve: BounceEaseIn(t) = 1 - BounceEaseOut(1 - t).
            return 1f - BounceEaseOut(1f - t);
        }

        /// <summary>
        /// Bounce ease out.
        /// </summary>
        public static float BounceEaseOut(float t)
        {
            // Splits t at 1/2.75, 2/2.75 and 2.5/2.75 into four parabolas of the same curvature
            // 7.5625, which is 2.75 squared, so the first reaches 1 at t=1/2.75. The later ones
            // are centred in their intervals with low points 0.75, 0.9375 and 0.984375. For t=0.5:
            // 0.5 - 0.5455 = -0.0455, and 7.5625 * 0.00207 + 0.75 ≈ 0.766.
            const float d1 = 1 / 2.75f;
            const float d2 = 2 / 2.75f;
            const float d3 = 1.5f / 2.75f;
            const float d4 = 2.5f / 2.75f;
            const float d5 = 2.25f / 2.75f;
            const float d6 = 2.625f / 2.75f;
            const float s1 = 7.5625f;
            const float n1 = 0.75f;
            const float n2 = 0.9375f;
            const float n3 = 0.984375f;

            if (t < d1)
            {
                return s1 * t * t;
            }
            if (t < d2)
            {
                t -= d3;
                return s1 * t * t + n1;
            }
            if (t < d4)
            {
                t -= d5;
                return s1 * t * t + n2;
            }
            t -= d6;
            return s1 * t * t + n3;
        }

        /// <summary>
        /// Bounce ease in and out.
        /// </summary>
        public static float BounceEaseInOut(float t)
        {
            // Each half runs a full bounce over doubled t, so the halves cover 0..0.5 and 0.5..1.
            if (t < 0.5f)
            {
                t *= 2f;
                return BounceEaseIn(t) * 0.5f;
            }
            t = t * 2f - 1f;
            return BounceEaseOut(t) * 0.5f + 0.5f;
        }

        #endregion

        #region Circ

        /// <summary>
        /// Circular ease in.
        /// </summary>
        public static float CircEaseIn(float t)
        {
            // Quarter circle that holds only for t in 0..1; outside that range the square root
            // argument is negative and Mathf.Sqrt returns NaN.
            return -(Mathf.Sqrt(1f - t * t) - 1f);
        }

        /// <summary>
        /// Circular ease out.
        /// </summary>
        public static float CircEaseOut(float t)
        {
            // The compound assignment shifts t to t-1 before squaring, so t=0 gives 0 and t=1
            // gives 1.
            return Mathf.Sqrt(1f - (t -= 1f) * t);
        }

        /// <summary>
        /// Circular ease in and out.
        /// </summary>
        public static float CircEaseInOut(float t)
        {
            t *= 2f;
            if (t < 1f)
            {
                return -0.5f * (Mathf.Sqrt(1f - t * t) - 1f);
            }
            t -= 2f;
            return 0.5f * (Mathf.Sqrt(1f - t * t) + 1f);
        }

        #endregion

        #region Cubic

        /// <summary>
        /// Cubic ease in.
        /// </summary>
        public static float CubicEaseIn(float t)
        {
            return t * t * t;
        }

        /// <summary>
        /// Cubic ease out.
        /// </summary>
        public static float CubicEaseOut(float t)
        {
            // (t-1)^3 + 1; t=0.5 gives -0.125 + 1 = 0.875.
            return (t -= 1f) * t * t + 1f;
        }

        /// <summary>
        /// Cubic ease in and out.
        /// </summary>
        public static float CubicEaseInOut(float t)
        {
            // Meets at t=0.5 with value 0.5; the second half shifts doubled t into -1..0 and adds
            // 2 before halving.
            t *= 2f;
            if (t < 1f)
            {
                return 0.5f * t * t * t;
            }
            t -= 2f;
            return 0.5f * (t * t * t + 2f);
        }

        #endregion

        #region Elastic

        /// <summary>
        /// Elastic ease in.
        /// </summary>
        public static float ElasticEaseIn(float t, float custom1, float custom2)
        {
            // custom1 is the amplitude and custom2 the period. A period of 0 becomes 0.3. An
            // amplitude below 1, including 0, becomes 1 with phase shift p/4; otherwise the phase
            // comes from asin(1/a). The endpoints are returned exactly.
            var a = custom1;
            var p = custom2;
            if (t == 0f)
            {
                return 0f;
            }
            if (t == 1f)
            {
                return 1f;
            }
            var s = 0f;
            if (p == 0f) p = 0.3f;
            if (a == 0f || a < 1)
            {
                a = 1f;
                s = p / 4;
            }
            else
            {
                s = p / PI_X2 * Mathf.Asin(1f / a);
            }
            // t is shifted to t-1 inside the exponent, and that shifted value also drives the
            // sine, so the envelope grows from about 0.001 to 1 while the wave repeats every p.
            return -(a * Mathf.Pow(2f, 10f * (t -= 1f)) * Mathf.Sin((t - s) * PI_X2 / p));
        }

        /// <summary>
        /// Elastic ease out.
        /// </summary>
        public static float ElasticEaseOut(float t, float custom1, float custom2)
        {
            var a = custom1;
            var p = custom2;
            if (t == 0f)
            {
                return 0f;
            }
            if (t == 1f)
            {
                return 1f;
            }
            if (p == 0f) p = 0.3f;
            var s = 0f;
            if (a == 0f || a < 1)
            {
                a = 1f;
                s = p / 4;
            }
            else
            {
                s = p / PI_X2 * Mathf.Asin(1f / a);
            }
            // A decaying envelope 2^(-10t) around the target, offset by 1. With the defaults a=1,
            // p=0.3 and s=0.075, t=0.5 gives 0.03125 * sin(8.901) + 1 = 0.03125 * 0.5 + 1 ≈ 1.016.
            return a * Mathf.Pow(2, -10f * t) * Mathf.Sin((t - s) * PI_X2 / p) + 1f;
        }

        /// <summary>
        /// Elastic ease in and out.
        /// </summary>
        public static float ElasticEaseInOut(float t, float custom1, float custom2)
        {
            var a = custom1;
            var p = custom2;
            if (t == 0f)
            {
                return 0f;
            }
            if (t == 1f)
            {
                return 1f;
            }
            var s = 0f;
            t *= 2f;
            // The default period is 0.45, larger than the single-curve 0.3 because the wave runs
            // over doubled t.
            if (p == 0f) p = 0.3f * 1.5f;
            if (a == 0f || a < 1)
            {
                a = 1f;
                s = p / 4;
            }
            else
            {
                s = p / PI_X2 * Mathf.Asin(1f / a);
            }
            // The first half is the in oscillation on doubled t scaled by -0.5; the second is the
            // out oscillation scaled by 0.5 and lifted to end at 1.
            if (t < 1f)
            {
                t -= 1f;
                return -0.5f * (a * Mathf.Pow(2f, 10f * t) * Mathf.Sin((t - s) * PI_X2 / p));
            }
            t -= 1f;
            return a * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - s) * PI_X2 / p) * 0.5f + 1f;
        }

        #endregion

        #region Expo

        /// <summary>
        /// Exponential ease in.
        /// </summary>
        public static float ExpoEaseIn(float t)
        {
            // Gives exactly 0 at t=0. Elsewhere 2^(10(t-1)) is lowered by 0.001, so t=1 gives
            // 0.999.
            return t == 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f)) - 0.001f;
        }

        /// <summary>
        /// Exponential ease out.
        /// </summary>
        public static float ExpoEaseOut(float t)
        {
            // Gives exactly 1 at t=1, because 1 - 2^(-10t) only approaches it; t=0.99 gives about
            // 0.999.
            return (t == 1f) ? 1f : -Mathf.Pow(2f, -10f * t) + 1f;
        }

        /// <summary>
        /// Exponential ease in and out.
        /// </summary>
        public static float ExpoEaseInOut(float t)
        {
            if (t == 0f)
            {
                return 0f;
            }
            if (t == 1f)
            {
                return 1f;
            }
            // Each half applies the 2^(±10(t-1)) curve to doubled t and halves it; t=0.5 reaches
            // the second branch and gives exactly 0.5.
            t *= 2f;
            if (t < 1f)
            {
                return 0.5f * Mathf.Pow(2f, 10f * (t - 1f));
            }
            return 0.5f * (-Mathf.Pow(2f, -10f * (t - 1f)) + 2f);
        }

        #endregion

        #region Quad

        /// <summary>
        /// Quadratic ease in.
        /// </summary>
        public static float QuadEaseIn(float t)
        {
            return t * t;
        }

        /// <summary>
        /// Quadratic ease out.
        /// </summary>
        public static float QuadEaseOut(float t)
        {
            // -t(t-2) equals 1-(1-t)^2, so the slope falls from 2 to 0; t=0.5 gives 0.75.
            return -t * (t - 2f);
        }

        /// <summary>
        /// Quadratic ease in and out.
        /// </summary>
        public static float QuadEaseInOut(float t)
        {
            // The second half shifts doubled t down by 1 and uses the out parabola: t=0.75 becomes
            // 0.5, and -0.5 * (0.5 * -1.5 - 1) = 0.875.
            t *= 2f;
            if (t < 1f)
            {
                return 0.5f * t * t;
            }
            --t;
            return -0.5f * (t * (t - 2f) - 1);
        }

        #endregion

        #region Quart

        /// <summary>
        /// Quarter ease in.
        /// </summary>
        public static float QuartEaseIn(float t)
        {
            return t * t * t * t;
        }

        /// <summary>
        /// Quarter ease out.
        /// </summary>
        public static float QuartEaseOut(float t)
        {
            // Shifting t by -1 makes the quartic end flat at 1; t=0.5 gives 1 - 0.0625 = 0.9375.
            return -((t -= 1) * t * t * t - 1);
        }

        /// <summary>
        /// Quarter ease in and out.
        /// </summary>
        public static float QuartEaseInOut(float t)
        {
            // The second half shifts doubled t into -1..0; the even power stays positive there, so
            // it uses -0.5 * (t^4 - 2) to rise from 0.5 to 1.
            t *= 2;
            if (t < 1)
            {
                return 0.5f * t * t * t * t;
            }
            t -= 2;
            return -0.5f * (t * t * t * t - 2);
        }

        #endregion

        #region Quint

        /// <summary>
        /// Quintuple ease in.
        /// </summary>
        public static float QuintEaseIn(float t)
        {
            return t * t * t * t * t;
        }

        /// <summary>
        /// Quintuple ease out.
        /// </summary>
        public static float QuintEaseOut(float t)
        {
            // (t-1)^5 + 1; the odd power keeps the sign, so t=0 gives -1 + 1 = 0.
            return (t -= 1) * t * t * t * t + 1;
        }

        /// <summary>
        /// Quintuple ease in and out.
        /// </summary>
        public static float QuintEaseInOut(float t)
        {
            // The second half maps doubled t into -1..0: t=0.75 gives (-0.5)^5 = -0.03125, then
            // 0.5 * 1.96875 ≈ 0.984.
            t *= 2;
            if (t < 1)
            {
                return 0.5f * t * t * t * t * t;
            }
            t -= 2;
            return 0.5f * (t * t * t * t * t + 2);
        }

        #endregion
    }
}
