// Stand-in for Unity's asset loading (Unity engine): AssetDatabase.LoadAssetAtPath finds a path under dataPath whatever its case;
// .prefab is read as JSON (PrefabLoader), data files give a TextAsset, art is a blank placeholder named after its file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type) { return AssetStore.Load("Assets/Resources/" + path, type, true); }
        /// <summary>
        /// This does nothing here, while Unity frees the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }

    internal static class AssetStore
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_Data = { ".bytes", ".txt", ".xml", ".json" };
        static readonly Dictionary<string, string> s_Art = new Dictionary<string, string>
        {
            { ".png", "Texture2D" }, { ".jpg", "Texture2D" }, { ".tga", "Texture2D" }, { ".psd", "Texture2D" },
            { ".wav", "AudioClip" }, { ".ogg", "AudioClip" }, { ".mp3", "AudioClip" }, { ".mat", "Material" }, { ".shader", "Shader" },
            { ".shadervariants", "ShaderVariantCollection" }, { ".anim", "AnimationClip" }, { ".controller", "RuntimeAnimatorController" },
            { ".ttf", "Font" }, { ".spriteatlas", "U2D.SpriteAtlas" },
        };

        // Resolves a path under dataPath segment by segment, ignoring case.
        internal static string Resolve(string path, bool guessExtension)
        {
            string dir = Application.dataPath;
            var parts = path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                bool last = i == parts.Length - 1;
                string hit = null;
                if (Directory.Exists(dir))
                    foreach (var e in Directory.EnumerateFileSystemEntries(dir))
                    {
                        var n = Path.GetFileName(e);
                        if (string.Equals(n, parts[i], StringComparison.OrdinalIgnoreCase) ||
                            (last && guessExtension && string.Equals(Path.GetFileNameWithoutExtension(n), parts[i], StringComparison.OrdinalIgnoreCase)))
                        { hit = e; break; }
                    }
                if (hit == null) return null;
                dir = hit;
            }
            return File.Exists(dir) ? dir : null;
        }

        internal static Object Load(string path, Type type, bool guessExtension)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string ext = Path.GetExtension(path).ToLowerInvariant();
            string art;
            // Art is never looked up on disk. Any path with one of these extensions gives a
            // placeholder, even when no such file exists, where Unity would give null.
            if (s_Art.TryGetValue(ext, out art))
                return Cached(path.ToLowerInvariant() + "|" + type.FullName, () => Placeholder(type, art, Path.GetFileNameWithoutExtension(path)));
            if (ext == ".unity") return null;
            string file = Resolve(path, guessExtension);
            if (file == null) return null;
            // Only prefabs and data files load from a resolved file. A Resources path to art given
            // without its extension, such as icon for icon.png, resolves to the file but then
            // gives null, where Unity loads the asset.
            ext = Path.GetExtension(file).ToLowerInvariant();
            Object asset;
            if (ext == ".prefab") asset = Cached(file, () => PrefabLoader.Load(file));
            else if (Array.IndexOf(s_Data, ext) >= 0) asset = Cached(file, () => new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) });
            else return null;
            var go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        static Object Cached(string key, Func<Object> make)
        {
            Object o;
            if (!s_Cache.TryGetValue(key, out o) || o == null) s_Cache[key] = o = make();
            return o;
        }

        /// <summary>
        /// A placeholder holds none of the file's content and carries only the file's name, unlike
        /// the asset Unity loads.
        /// </summary>
        static Object Placeholder(Type asked, string artType, string name)
        {
            Type t = asked;
            if (t == typeof(Object) || t.IsAbstract) t = typeof(Object).Assembly.GetType("UnityEngine." + artType) ?? t;
            if (t.IsAbstract || !typeof(Object).IsAssignableFrom(t)) return null;
            Object o = null;
            var ctor = t.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) o = (Object)ctor.Invoke(null);
            else
            {
                foreach (var c in t.GetConstructors())
                {
                    var ps = c.GetParameters();
                    var args = new object[ps.Length];
                    for (int i = 0; i < ps.Length; i++) args[i] = ps[i].ParameterType == typeof(int) ? (object)1 : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
                    try { o = (Object)c.Invoke(args); break; } catch { }
                }
            }
            if (o != null) o.name = name;
            return o;
        }
    }
}

namespace UnityEditor
{
    public static class AssetDatabase
    {
        public static T LoadAssetAtPath<T>(string assetPath) where T : UnityEngine.Object { return (T)UnityEngine.AssetStore.Load(assetPath, typeof(T), false); }
        public static UnityEngine.Object LoadAssetAtPath(string assetPath, Type type) { return UnityEngine.AssetStore.Load(assetPath, type, false); }
    }
}
