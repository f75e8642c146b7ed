// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and Sprite (Unity engine): blank placeholders that hold their size.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public abstract class Texture : Object
    {
        internal int m_Width, m_Height, m_MipCount = 1;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public int mipmapCount { get { return m_MipCount; } }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        // An art file loads as a blank 100 x 100 texture.
        Texture2D() : this(100, 100) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width; m_Height = height; format = textureFormat;
            if (mipChain) { int s = Mathf.Max(width, height); while (s > 1) { s >>= 1; m_MipCount++; } }
        }

        public TextureFormat format { get; private set; }
        /// <summary>
        /// Nothing is copied here; Unity reads the given rect of the active render target into this
        /// texture's pixels.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
        /// <summary>
        /// An empty body, so no pixel data is uploaded; Unity's Apply sends pending SetPixels and
        /// ReadPixels changes to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_Pool = new List<RenderTexture>();

        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }

        public int depth { get; set; }
        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            foreach (var rt in s_Pool)
                if (rt.width == width && rt.height == height && rt.depth == depthBuffer) { s_Pool.Remove(rt); return rt; }
            return new RenderTexture(width, height, depthBuffer) { name = "TempBuffer" };
        }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null && !s_Pool.Contains(temp)) s_Pool.Add(temp); }
    }

    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit;

        // An art file loaded as a sprite is a blank 100 x 100 pixel sprite, pivot in the middle.
        Sprite() : this(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100f) { }
        Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            m_Texture = texture; m_Rect = rect; m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height); m_PixelsPerUnit = pixelsPerUnit;
        }

        // pivot is given relative to the rect (0..1), as Unity takes it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite(texture, rect, pivot, pixelsPerUnit);
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
        public Vector2 pivot { get { return m_Pivot; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

        // Local bounds in world units, offset by the pivot.
        public Bounds bounds
        {
            get
            {
                Vector2 size = m_Rect.size / m_PixelsPerUnit;
                Vector2 center = (m_Rect.size * 0.5f - m_Pivot) / m_PixelsPerUnit;
                return new Bounds(center, new Vector3(size.x, size.y, 0f));
            }
        }
    }
}
