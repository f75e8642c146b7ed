// Stand-in for UnityEngine.Material, Shader and ShaderVariantCollection (Unity engine): named placeholders; a material keeps its properties by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

        Shader() { }

        /// <summary>
        /// Never gives null here: an unknown name makes a new shader under that name, and later
        /// calls with the same name get that same instance, whereas Unity returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!s_Found.TryGetValue(name, out s)) s_Found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class ShaderVariantCollection : Object
    {
        public void WarmUp() { }
    }

    public class Material : Object
    {
        // Property tables are replaced, never changed in place, so a shallow copy (Instantiate) keeps its own values.
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Shader m_Shader;
        int m_RenderQueue = -1;
        internal Renderer m_Owner;

        Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader) { m_Shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            m_Colors = source.m_Colors; m_Floats = source.m_Floats; m_Vectors = source.m_Vectors; m_Textures = source.m_Textures;
            m_Shader = source.m_Shader; m_RenderQueue = source.m_RenderQueue; name = source.name;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        /// <summary>
        /// An unset or negative queue reads as 2000 here, whatever the shader; in Unity it reads as
        /// the shader's own render queue.
        /// </summary>
        public int renderQueue { get { return m_RenderQueue < 0 ? 2000 : m_RenderQueue; } set { m_RenderQueue = value; } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { Vector4 st = MainST(); return new Vector2(st.z, st.w); } set { Vector4 st = MainST(); SetVector("_MainTex_ST", new Vector4(st.x, st.y, value.x, value.y)); } }
        public Vector2 mainTextureScale { get { Vector4 st = MainST(); return new Vector2(st.x, st.y); } set { Vector4 st = MainST(); SetVector("_MainTex_ST", new Vector4(value.x, value.y, st.z, st.w)); } }
        Vector4 MainST() { Vector4 v; return m_Vectors.TryGetValue("_MainTex_ST", out v) ? v : new Vector4(1f, 1f, 0f, 0f); }

        static Dictionary<string, T> With<T>(Dictionary<string, T> d, string key, T value)
        {
            var copy = new Dictionary<string, T>(d);
            copy[key] = value;
            return copy;
        }

        public void SetColor(string name, Color value) { m_Colors = With(m_Colors, name, value); }
        public Color GetColor(string name)
        {
            Color c;
            if (m_Colors.TryGetValue(name, out c)) return c;
            return name == "_Color" ? Color.white : name == "_TintColor" ? new Color(0.5f, 0.5f, 0.5f, 0.5f) : Color.clear;
        }
        public void SetFloat(string name, float value) { m_Floats = With(m_Floats, name, value); }
        public float GetFloat(string name) { float f; return m_Floats.TryGetValue(name, out f) ? f : 0f; }
        public void SetVector(string name, Vector4 value) { m_Vectors = With(m_Vectors, name, value); }
        public Vector4 GetVector(string name) { Vector4 v; return m_Vectors.TryGetValue(name, out v) ? v : Vector4.zero; }
        public void SetTexture(string name, Texture value) { m_Textures = With(m_Textures, name, value); }
        public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }

        /// <summary>
        /// _Color and _MainTex count as present on every material here, even when never set; in
        /// Unity the answer depends on the shader's properties.
        /// </summary>
        public bool HasProperty(string name)
        {
            return m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name) || m_Vectors.ContainsKey(name) || m_Textures.ContainsKey(name)
                || name == "_Color" || name == "_MainTex";
        }

        /// <summary>
        /// Always returns true and activates nothing; Unity's SetPass readies the shader pass for
        /// rendering and can return false when that pass should not be drawn.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }
}
