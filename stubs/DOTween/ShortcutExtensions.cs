// Stand-in for DG.Tweening.ShortcutExtensions (DOTween): tweens on Transform, Material and AudioSource, and DOKill on a component.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, LerpFloat);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, LerpFloat);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped);
        }

        // FastBeyond360: the Euler angles move from the current ones to endValue literally, so 0 -> 360 is a full turn.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            // mode is ignored, and RotateMode has only FastBeyond360 in this stub; DOTween also
            // offers Fast, LocalAxisAdd and WorldAxisAdd.
            return Make(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, Vector3.LerpUnclamped);
        }

        // Blendable tweens add only the change since their last step, so several may move the same transform.
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            Vector3 done = Vector3.zero;
            return Make(target, () => done, v => { target.localPosition += v - done; done = v; }, byValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOBlendableScaleBy(this Transform target, Vector3 byValue, float duration)
        {
            Vector3 done = Vector3.zero;
            return Make(target, () => done, v => { target.localScale += v - done; done = v; }, byValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        {
            return Make(target, () => target.GetColor(property), c => target.SetColor(property, c), endValue, duration, Color.LerpUnclamped);
        }

        public static Tweener DOPitch(this AudioSource target, float endValue, float duration)
        {
            return Make(target, () => target.pitch, p => target.pitch = p, endValue, duration, LerpFloat);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        internal static float LerpFloat(float a, float b, float t) { return a + (b - a) * t; }

        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            return new TweenerCore<T, T, NoOptions>(target, getter, setter, endValue, duration, lerp);
        }
    }
}
