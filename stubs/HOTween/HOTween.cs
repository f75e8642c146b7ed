// Stand-in for Holoville.HOTween.HOTween (HOTween): the static entry points, the list of running tweens and the overwrite manager.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public static class HOTween
    {
        public static UpdateType defUpdateType = UpdateType.Update;
        static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();
        static bool overwriteManager;
        static HOTweenComponent driver;

        /// <summary>
        /// All three arguments are ignored, and the driver object is always hidden and kept across
        /// scene loads; in HOTween they decide whether its instance survives scene changes, whether
        /// its name shows the tween count and whether the overwrite manager may be turned on.
        /// </summary>
        public static void Init(bool p_permanentInstance, bool p_renameInstanceToCountTweens, bool p_allowOverwriteManager) { EnsureDriver(); }

        // Turns the overwrite manager on (the flag only silences its warnings): a tween that starts takes its properties away from older tweens on the same target.
        public static void EnableOverwriteManager(bool p_logWarnings) { overwriteManager = true; }

        public static Tweener To(object p_target, float p_duration, TweenParms p_parms) { return new Tweener(p_target, p_duration, p_parms, false); }
        public static Tweener From(object p_target, float p_duration, TweenParms p_parms) { return new Tweener(p_target, p_duration, p_parms, true); }

        public static int Kill(int p_intId) { return Each(t => t.intId == p_intId, Drop); }
        public static int Kill(object p_target) { return Each(Matcher(p_target), Drop); }
        public static int Pause(int p_intId) { return Each(t => t.intId == p_intId, t => t.Pause()); }
        public static int Pause(object p_target) { return Each(Matcher(p_target), t => t.Pause()); }
        public static int Play(int p_intId) { return Each(t => t.intId == p_intId, t => t.Play()); }
        public static int Play(object p_target) { return Each(Matcher(p_target), t => t.Play()); }

        // A tween or sequence passed as the target stands for itself.
        static Predicate<ABSTweenComponent> Matcher(object p_target)
        {
            if (p_target is ABSTweenComponent tw) return t => t == tw;
            return t => ReferenceEquals(t.target, p_target);
        }

        static int Each(Predicate<ABSTweenComponent> match, Action<ABSTweenComponent> action)
        {
            List<ABSTweenComponent> found = tweens.FindAll(t => t.active && match(t));
            foreach (ABSTweenComponent t in found) action(t);
            return found.Count;
        }

        static void Drop(ABSTweenComponent t)
        {
            t.active = false;
            tweens.Remove(t);
        }

        internal static void Register(ABSTweenComponent t)
        {
            EnsureDriver();
            tweens.Add(t);
        }

        internal static void Unregister(ABSTweenComponent t) { tweens.Remove(t); }

        internal static void Overwrite(Tweener newer)
        {
            if (!overwriteManager) return;
            foreach (ABSTweenComponent t in tweens.ToArray())
            {
                if (t == newer || !(t is Tweener older) || !older.active || !older.started || !ReferenceEquals(older.target, newer.target)) continue;
                older.props.RemoveAll(p => newer.props.Exists(n => n.name == p.name));
                if (older.props.Count == 0) Drop(older);
            }
        }

        static void EnsureDriver()
        {
            if (driver != null) return;
            var go = new GameObject("HOTween");
            go.hideFlags = HideFlags.HideInHierarchy;
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<HOTweenComponent>();
        }

        // Called once a frame by the driver. A tween whose target was destroyed is dropped without callbacks.
        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (ABSTweenComponent t in tweens.ToArray())
            {
                if (!t.active || !t.playing || t.complete || t.parent != null) continue;
                if (t.TargetGone()) { Drop(t); continue; }
                try { t.Step(t.updateType == UpdateType.TimeScaleIndependentUpdate ? unscaledDeltaTime : deltaTime); }
                catch (Exception e) { Debug.LogException(e); }
                if (t.active && t.complete) Drop(t);
            }
        }
    }

    internal sealed class HOTweenComponent : MonoBehaviour
    {
        void Update() { HOTween.Update(Time.deltaTime, Time.unscaledDeltaTime); }
    }
}
