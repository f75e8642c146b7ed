// Stand-in for the Unity player loop (Unity engine): lifecycle calls in Unity's order, coroutines, Invoke, destroys, posted work.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    internal static class Engine
    {
        internal sealed class Invocation
        {
            public readonly string method; public float next; public readonly float rate;
            public Invocation(string m, float n, float r) { method = m; next = n; rate = r; }
        }

        sealed class Messages
        {
            /// <summary>
            /// These are the only messages looked up, so the loop never calls FixedUpdate, OnGUI or
            /// physics messages the way Unity does.
            /// </summary>
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause, OnApplicationFocus;
        }

        internal static int BuildingAsset;
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<Component> s_Live = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly HashSet<MonoBehaviour> s_Invokers = new HashSet<MonoBehaviour>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> s_TimedDestroy = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
        static readonly Dictionary<string, MethodInfo> s_Named = new Dictionary<string, MethodInfo>();
        internal static readonly List<Action> s_BeforeFrame = new List<Action>();
        internal static MainThreadContext Context;
        internal static Thread MainThread;

        internal static void AddRoot(GameObject go) { if (!s_Roots.Contains(go)) s_Roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }
        internal static IEnumerable<GameObject> Roots() { foreach (var r in s_Roots.ToArray()) if (!r.m_Destroyed) yield return r; }

        internal static IEnumerable<Object> SceneObjects(Type type, bool includeInactive)
        {
            foreach (var root in Roots())
                foreach (var o in Walk(root.transform, type, includeInactive)) yield return o;
        }
        static IEnumerable<Object> Walk(Transform t, Type type, bool includeInactive)
        {
            var go = t.m_GameObject;
            if (!includeInactive && !go.m_Active) yield break;
            if (type.IsInstanceOfType(go)) yield return go;
            foreach (var c in go.m_Components.ToArray())
                if (!c.m_Destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour) || ((Behaviour)c).enabled)) yield return c;
            foreach (var ch in t.m_Children.ToArray())
                foreach (var o in Walk(ch, type, includeInactive)) yield return o;
        }

        static Messages MessagesOf(Type type)
        {
            Messages m;
            if (s_Messages.TryGetValue(type, out m)) return m;
            m = new Messages();
            foreach (var f in typeof(Messages).GetFields())
            {
                Type[] args = f.Name == "OnApplicationPause" || f.Name == "OnApplicationFocus" ? new[] { typeof(bool) } : Type.EmptyTypes;
                f.SetValue(m, Lookup(type, f.Name, args));
            }
            s_Messages[type] = m;
            return m;
        }
        static MethodInfo Lookup(Type type, string name, Type[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                var mi = t.GetMethod(name, flags, null, args, null);
                if (mi != null) return mi;
            }
            return null;
        }
        internal static MethodInfo FindMessage(Type type, string name, object arg)
        {
            string key = type.FullName + ":" + name + ":" + (arg == null ? "" : arg.GetType().FullName);
            MethodInfo mi;
            if (s_Named.TryGetValue(key, out mi)) return mi;
            mi = Lookup(type, name, Type.EmptyTypes);
            if (arg != null)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
                {
                    foreach (var cand in t.GetMethods(flags))
                    {
                        var ps = cand.GetParameters();
                        if (cand.Name == name && ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(arg)) { mi = cand; t = null; break; }
                    }
                    if (t == null) break;
                }
            }
            else if (mi == null)
            {
                for (var t = type; t != null && mi == null && t != typeof(Component); t = t.BaseType)
                    foreach (var cand in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (cand.Name == name && cand.GetParameters().Length == 1) { mi = cand; break; }
            }
            s_Named[key] = mi;
            return mi;
        }

        internal static object Call(Object target, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        // --- lifecycle ---
        internal static void Activate(Component c)
        {
            if (c.m_Destroyed || c.m_GameObject.m_IsAsset) return;
            var m = MessagesOf(c.GetType());
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (!s_Live.Contains(c)) s_Live.Add(c);
                Call(c, m.Awake);
                if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            }
            var b = c as Behaviour;
            if ((b == null || b.enabled) && !c.m_Enabled)
            {
                c.m_Enabled = true;
                Call(c, m.OnEnable);
            }
        }
        static void Deactivate(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null) foreach (var co in mb.m_Coroutines.ToArray()) co.Stop();
            if (!c.m_Enabled) return;
            c.m_Enabled = false;
            Call(c, MessagesOf(c.GetType()).OnDisable);
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabled) Activate(b);
            else if (b.m_Enabled) { b.m_Enabled = false; Call(b, MessagesOf(b.GetType()).OnDisable); }
        }
        internal static void HierarchyActivationChanged(GameObject go, bool nowActive)
        {
            if (nowActive && !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
                if (nowActive) Activate(c); else Deactivate(c);
            foreach (var ch in go.transform.m_Children.ToArray())
                if (ch.m_GameObject.m_Active) HierarchyActivationChanged(ch.m_GameObject, nowActive);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (t > 0f) s_TimedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            else if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (var ch in go.transform.m_Children.ToArray()) DestroyNow(ch.m_GameObject);
                if (!go.m_IsAsset && go.activeInHierarchy) foreach (var c in go.m_Components.ToArray()) Deactivate(c);
                foreach (var c in go.m_Components.ToArray()) DestroyComponent(c, false);
                var p = go.transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.transform); else RemoveRoot(go);
                go.m_Destroyed = true;
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
                if (!comp.m_GameObject.m_IsAsset) Deactivate(comp);
                DestroyComponent(comp, true);
                return;
            }
            obj.m_Destroyed = true;
        }
        static void DestroyComponent(Component c, bool detach)
        {
            var mb = c as MonoBehaviour;
            if (mb != null) { foreach (var co in mb.m_Coroutines.ToArray()) co.Stop(); mb.m_Invokes.Clear(); }
            if (c.m_Awoken) Call(c, MessagesOf(c.GetType()).OnDestroy);
            c.m_Destroyed = true;
            s_Live.Remove(c);
            if (detach) c.m_GameObject.m_Components.Remove(c);
        }

        internal static void AddCoroutine(Coroutine co) { s_Coroutines.Add(co); }
        internal static void AddInvoker(MonoBehaviour mb) { s_Invokers.Add(mb); }

        static bool Runs(Component c)
        {
            if (c.m_Destroyed || !c.m_Enabled) return false;
            return c.m_GameObject.activeInHierarchy;
        }

        internal static void RunFrame()
        {
            Time.Advance();
            Input.NextFrame();
            foreach (var a in s_BeforeFrame.ToArray()) a();
            foreach (var c in s_Live.ToArray())
            {
                if (!Runs(c) || c.m_Started) continue;
                c.m_Started = true;
                var m = MessagesOf(c.GetType());
                var r = Call(c, m.Start) as IEnumerator;
                if (r != null && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine(r);
            }
            foreach (var c in s_Live.ToArray())
                if (c.m_Started && Runs(c)) Call(c, MessagesOf(c.GetType()).Update);
            Context.RunPosted();
            RunInvokes();
            StepCoroutines(false);
            foreach (var c in s_Live.ToArray())
                if (c.m_Started && Runs(c)) Call(c, MessagesOf(c.GetType()).LateUpdate);
            // There is no rendering step here, so WaitForEndOfFrame coroutines resume right after
            // LateUpdate. Unity resumes them after cameras and GUI have rendered.
            StepCoroutines(true);
            for (int i = s_TimedDestroy.Count - 1; i >= 0; i--)
                if (s_TimedDestroy[i].Key <= Time.time) { Destroy(s_TimedDestroy[i].Value, 0f); s_TimedDestroy.RemoveAt(i); }
            // Pending destroys run after end-of-frame coroutines here. In Unity they are done
            // before rendering, which comes before WaitForEndOfFrame.
            while (s_PendingDestroy.Count > 0)
            {
                var list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        static void RunInvokes()
        {
            foreach (var mb in new List<MonoBehaviour>(s_Invokers))
            {
                if (mb.m_Destroyed) { s_Invokers.Remove(mb); continue; }
                foreach (var inv in mb.m_Invokes.ToArray())
                {
                    if (inv.next > Time.time) continue;
                    if (inv.rate > 0f) inv.next += inv.rate; else mb.m_Invokes.Remove(inv);
                    if (inv.rate <= 0f || mb.isActiveAndEnabled) Call(mb, FindMessage(mb.GetType(), inv.method, null));
                }
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray())
                if (!co.m_Done && co.Ready(endOfFrame)) co.Step();
            s_Coroutines.RemoveAll(co => co.m_Done);
        }

        internal static void Broadcast(string message, object arg)
        {
            foreach (var c in s_Live.ToArray())
            {
                if (c.m_Destroyed || !c.m_Awoken) continue;
                var m = MessagesOf(c.GetType());
                var mi = message == "OnApplicationQuit" ? m.OnApplicationQuit : message == "OnApplicationPause" ? m.OnApplicationPause : m.OnApplicationFocus;
                if (mi != null) Call(c, mi, mi.GetParameters().Length == 0 ? null : new[] { arg });
            }
        }

        internal static void DestroySceneObjects()
        {
            foreach (var r in Roots()) if (!r.m_DontDestroy) DestroyNow(r);
        }
    }

    internal sealed class MainThreadContext : SynchronizationContext
    {
        readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> m_Queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();
        public override void Post(SendOrPostCallback d, object state) { m_Queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state)); }
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Engine.MainThread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }
        public override SynchronizationContext CreateCopy() { return this; }
        internal void RunPosted()
        {
            int n = m_Queue.Count;
            KeyValuePair<SendOrPostCallback, object> item;
            while (n-- > 0 && m_Queue.TryDequeue(out item))
            {
                try { item.Key(item.Value); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
