// Stand-in for Unity's prefab assets (Unity engine): a .prefab here is JSON in its plainest working form:
// { "name": "Root", "active": true, "tag": "...", "layer": 0,
//   "components": [ { "type": "Namespace.Type", "fields": { "field": value } } ],
//   "children": [ { ...node... } ] }
// Field values: numbers, strings, booleans; arrays for vectors and colours ([x, y], [x, y, z], [r, g, b, a]) and for lists;
// { "ref": "Path/To/Node" } for a GameObject in the same prefab ("" is its root), with "type": "Name" for a component on it;
// { "asset": "assets/..." } for another asset by path; an object for a [Serializable] class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static GameObject Load(string file)
        {
            var json = JObject.Parse(File.ReadAllText(file));
            var fields = new List<KeyValuePair<Component, JObject>>();
            GameObject root;
            Engine.BuildingAsset++;
            try
            {
                root = Build(json, null, fields);
                foreach (var pair in fields)
                    foreach (var prop in pair.Value.Properties())
                        SetMember(pair.Key, prop.Name, prop.Value, root);
            }
            finally { Engine.BuildingAsset--; }
            return root;
        }

        static GameObject Build(JObject node, Transform parent, List<KeyValuePair<Component, JObject>> fields)
        {
            var go = new GameObject((string)node["name"] ?? "GameObject");
            if (node["active"] != null) go.m_Active = (bool)node["active"];
            if (node["tag"] != null) go.tag = (string)node["tag"];
            if (node["layer"] != null) go.layer = (int)node["layer"];
            if (parent != null) { go.transform.m_Parent = parent; parent.m_Children.Add(go.transform); }
            var comps = node["components"] as JArray;
            if (comps != null)
                foreach (JObject c in comps)
                {
                    var type = FindType((string)c["type"]);
                    if (type == null) { Debug.LogError("Prefab component type not found: " + c["type"]); continue; }
                    Component comp = type == typeof(Transform) ? go.transform : go.AddComponent(type);
                    if (c["fields"] is JObject) fields.Add(new KeyValuePair<Component, JObject>(comp, (JObject)c["fields"]));
                }
            var children = node["children"] as JArray;
            if (children != null)
                foreach (JObject ch in children) Build(ch, go.transform, fields);
            return go;
        }

        internal static Type FindType(string name)
        {
            Type t;
            if (name == null) return null;
            if (s_Types.TryGetValue(name, out t)) return t;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = asm.GetType(name);
                if (t != null) break;
            }
            if (t == null)
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (var c in types)
                        if (c != null && c.Name == name && typeof(Component).IsAssignableFrom(c)) { t = c; break; }
                    if (t != null) break;
                }
            s_Types[name] = t;
            return t;
        }

        static void SetMember(object target, string name, JToken value, GameObject root)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // Any instance field or writable property is set, private or not, whereas Unity's
            // serializer fills only public or [SerializeField] fields.
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                var f = t.GetField(name, flags);
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
                var p = t.GetProperty(name, flags);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, root)); return; }
            }
            // A name that matches nothing is reported as an error here, whereas Unity silently
            // drops serialized data for fields it cannot find.
            Debug.LogError("Prefab field not found: " + target.GetType().Name + "." + name);
        }

        static float F(JToken a, int i) { return i < ((JArray)a).Count ? (float)a[i] : 0f; }

        static object Convert(JToken v, Type type, GameObject root)
        {
            if (v == null || v.Type == JTokenType.Null) return null;
            var obj = v as JObject;
            if (obj != null && obj["ref"] != null)
            {
                var t = root.transform.Find((string)obj["ref"]);
                if (t == null) { Debug.LogError("Prefab ref not found: " + obj["ref"]); return null; }
                if (type == typeof(GameObject)) return t.gameObject;
                var ctype = obj["type"] != null ? FindType((string)obj["type"]) : type;
                return t.gameObject.GetComponent(ctype);
            }
            if (obj != null && obj["asset"] != null) return AssetStore.Load((string)obj["asset"], type, false);
            if (type == typeof(Vector2)) return new Vector2(F(v, 0), F(v, 1));
            if (type == typeof(Vector3)) return new Vector3(F(v, 0), F(v, 1), F(v, 2));
            if (type == typeof(Vector4)) return new Vector4(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
            if (type == typeof(Quaternion)) return ((JArray)v).Count == 3 ? Quaternion.Euler(F(v, 0), F(v, 1), F(v, 2)) : new Quaternion(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
            if (type == typeof(Color)) return new Color(F(v, 0), F(v, 1), F(v, 2), ((JArray)v).Count > 3 ? F(v, 3) : 1f);
            if (type == typeof(Color32)) return (Color32)new Color(F(v, 0), F(v, 1), F(v, 2), ((JArray)v).Count > 3 ? F(v, 3) : 1f);
            if (type == typeof(Rect)) return new Rect(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
            if (type.IsEnum) return v.Type == JTokenType.String ? Enum.Parse(type, (string)v) : Enum.ToObject(type, (int)v);
            if (type.IsArray)
            {
                var et = type.GetElementType();
                var arr = Array.CreateInstance(et, ((JArray)v).Count);
                for (int i = 0; i < arr.Length; i++) arr.SetValue(Convert(v[i], et, root), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in (JArray)v) list.Add(Convert(e, type.GetGenericArguments()[0], root));
                return list;
            }
            if (obj != null && !typeof(Object).IsAssignableFrom(type))
            {
                var inst = Activator.CreateInstance(type, true);
                foreach (var prop in obj.Properties()) SetMember(inst, prop.Name, prop.Value, root);
                return inst;
            }
            return v.ToObject(type);
        }
    }
}
