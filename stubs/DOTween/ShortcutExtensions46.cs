// Stand-in for DG.Tweening.ShortcutExtensions46 (DOTween's uGUI shortcuts): tweens on RectTransform, Graphic, CanvasGroup and Slider.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions46
    {
        /// <summary>
        /// snapping is ignored here; in DOTween, true rounds the tweened position to whole numbers.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping)
        {
            return ShortcutExtensions.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Vector2.LerpUnclamped);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.Make(target, () => target.anchoredPosition.y, y => { Vector2 p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration, ShortcutExtensions.LerpFloat);
        }

        // Random offsets around the start, 'vibrato' of them a second, shrinking linearly to nothing at the end.
        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength, int vibrato = 10)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var offsets = new Vector2[n + 1];
            for (int i = 1; i < n; i++)
            {
                double a = shakeRandom.NextDouble() * Math.PI * 2;
                float s = strength * (1f - (float)i / n);
                offsets[i] = new Vector2((float)Math.Cos(a) * s, (float)Math.Sin(a) * s);
            }
            Func<Vector2, Vector2, float, Vector2> shake = (start, end, t) =>
            {
                float x = Mathf.Clamp01(t) * n;
                int i = Math.Min((int)x, n - 1);
                return start + Vector2.LerpUnclamped(offsets[i], offsets[i + 1], x - i);
            };
            return ShortcutExtensions.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, Vector2.zero, duration, shake).SetEase(Ease.Linear);
        }

        /// <summary>
        /// The seed is fixed at 1, so every run shakes through the same offsets. DOTween draws its
        /// shake directions from Unity's random generator.
        /// </summary>
        static readonly System.Random shakeRandom = new System.Random(1);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.Make(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration, ShortcutExtensions.LerpFloat);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.Make(target, () => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.Make(target, () => target.alpha, a => target.alpha = a, endValue, duration, ShortcutExtensions.LerpFloat);
        }

        /// <summary>
        /// snapping is ignored here as well; in DOTween, true rounds the slider value to whole
        /// numbers.
        /// </summary>
        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping)
        {
            return ShortcutExtensions.Make(target, () => target.value, v => target.value = v, endValue, duration, ShortcutExtensions.LerpFloat);
        }
    }
}
