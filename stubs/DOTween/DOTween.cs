// Stand-in for DG.Tweening.DOTween (DOTween): the static entry points and the list of running tweens.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent driver;

        /// <summary>
        /// Both arguments are ignored and nothing is returned. DOTween's Init applies recycling and
        /// safe mode from any non-null argument and returns its init settings object.
        /// </summary>
        public static void Init(bool? recycleAllByDefault, bool? useSafeMode) { EnsureDriver(); }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Sequence Sequence() { return new Sequence(); }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in Matching(targetOrId)) { t.Kill(complete); n++; }
            return n;
        }

        public static int Pause(object targetOrId)
        {
            int n = 0;
            foreach (Tween t in Matching(targetOrId)) if (t.playing) { t.playing = false; n++; }
            return n;
        }

        public static int Play(object targetOrId)
        {
            int n = 0;
            foreach (Tween t in Matching(targetOrId)) if (!t.playing && !t.complete) { t.playing = true; n++; }
            return n;
        }

        public static bool IsTweening(object targetOrId) { return Matching(targetOrId).Count > 0; }

        static List<Tween> Matching(object targetOrId)
        {
            var found = new List<Tween>();
            foreach (Tween t in tweens) if (t.active && (Same(t.id, targetOrId) || Same(t.target, targetOrId))) found.Add(t);
            return found;
        }

        // Unity objects match by reference only (two destroyed objects compare equal under Unity's ==).
        static bool Same(object a, object b)
        {
            if (a == null || b == null) return false;
            return a is UnityEngine.Object || b is UnityEngine.Object ? ReferenceEquals(a, b) : a.Equals(b);
        }

        internal static void Register(Tween t)
        {
            EnsureDriver();
            tweens.Add(t);
        }

        internal static void Unregister(Tween t) { tweens.Remove(t); }

        static void EnsureDriver()
        {
            if (driver != null) return;
            var go = new GameObject("[DOTween]");
            go.hideFlags = HideFlags.HideInHierarchy;
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<DOTweenComponent>();
        }

        // Called once a frame by the driver. A tween whose target was destroyed is dropped without callbacks.
        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.playing || t.complete || t.parent != null) continue;
                if (t.TargetGone()) { t.active = false; tweens.Remove(t); continue; }
                try { t.Step(t.independentUpdate ? unscaledDeltaTime : deltaTime); }
                catch (Exception e) { Debug.LogException(e); }
                if (t.active && t.complete && t.autoKill) { t.active = false; tweens.Remove(t); }
            }
        }
    }

    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime); }
    }
}
