// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, messages, lookup by name and tag.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_Active = true;
        internal bool m_IsAsset;
        internal bool m_DontDestroy;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_IsAsset = Engine.BuildingAsset > 0;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!m_IsAsset) Engine.AddRoot(this);
            if (components != null)
                foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        /// <summary>
        /// Any int is kept as the layer here, whereas Unity accepts only layers 0 to 31 and reports
        /// an error for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored and compared as a tag here, whereas Unity reports an error when a
        /// tag that is not defined in the project is set or compared.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public bool CompareTag(string t) { return m_Tag == t; }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_Active) return false;
                return true;
            }
        }
        /// <summary>
        /// Every scene object reports the active scene here, including objects marked with
        /// DontDestroyOnLoad, which Unity places in a scene of their own.
        /// </summary>
        public Scene scene { get { return m_IsAsset ? default(Scene) : SceneManager.GetActiveScene(); } }
        internal bool InScene { get { return !m_IsAsset && !m_Destroyed; } }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            if (!m_IsAsset && was != activeInHierarchy) Engine.HierarchyActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) { if (!(m_Transform is RectTransform)) m_Transform.ReplaceWith(new RectTransform()); return m_Transform; }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (!m_IsAsset && activeInHierarchy) Engine.Activate(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { var l = new List<T>(); Collect(typeof(T), l, false, true, false); return l.ToArray(); }
        public Component[] GetComponents(Type type) { var l = new List<Component>(); Collect(type, l, false, true, false); return l.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { var l = GetComponentsInChildren<T>(includeInactive); return l.Length > 0 ? l[0] : default(T); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { var l = new List<Component>(); Collect(type, l, true, includeInactive, false); return l.Count > 0 ? l[0] : null; }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Collect(typeof(T), l, true, includeInactive, false); return l.ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); Collect(typeof(T), result, true, includeInactive, false); }
        public T GetComponentInParent<T>() { var l = GetComponentsInParent<T>(); return l.Length > 0 ? l[0] : default(T); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { var l = new List<T>(); Collect(typeof(T), l, false, includeInactive, true); return l.ToArray(); }

        void Collect<T>(Type type, List<T> into, bool children, bool includeInactive, bool parents)
        {
            if (includeInactive || activeInHierarchy || (!children && !parents))
                foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) into.Add((T)(object)c);
            if (children) foreach (var ch in m_Transform.m_Children.ToArray()) ch.m_GameObject.Collect(type, into, true, includeInactive, false);
            if (parents && m_Transform.m_Parent != null) m_Transform.m_Parent.m_GameObject.Collect(type, into, false, includeInactive, true);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            foreach (var c in m_Components.ToArray())
            {
                if (c.m_Destroyed || !(c is MonoBehaviour)) continue;
                var m = Engine.FindMessage(c.GetType(), methodName, value);
                if (m == null) continue;
                found = true;
                Engine.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        /// <summary>
        /// The options argument is ignored and every call uses DontRequireReceiver, so a missing
        /// receiver is never reported, whereas Unity reports it under RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            foreach (var ch in m_Transform.m_Children.ToArray()) ch.m_GameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            foreach (var root in Engine.Roots())
            {
                if (!root.activeSelf) continue;
                if (name.Contains("/"))
                {
                    var path = name.TrimStart('/');
                    int slash = path.IndexOf('/');
                    if (root.name != path.Substring(0, slash)) continue;
                    var t = root.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                else
                {
                    var hit = FindActive(root.transform, name);
                    if (hit != null) return hit;
                }
            }
            return null;
        }
        static GameObject FindActive(Transform t, string name)
        {
            if (!t.m_GameObject.m_Active) return null;
            if (t.m_GameObject.name == name) return t.m_GameObject;
            foreach (var ch in t.m_Children) { var hit = FindActive(ch, name); if (hit != null) return hit; }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { var all = FindGameObjectsWithTag(tag); return all.Length > 0 ? all[0] : null; }
        /// <summary>
        /// Unity throws for a tag that is not defined in the project, while here the tag is only
        /// compared as a string.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var t in Engine.SceneObjects(typeof(Transform), false)) if (((Transform)t).gameObject.tag == tag) list.Add(((Transform)t).gameObject);
            return list.ToArray();
        }
    }
}
