// Stand-in for UnityEngine.UI.Image and RawImage (Unity UI): hold their sprite, fill amount and texture.
namespace UnityEngine.UI
{
    /// <summary>
    /// With no OnPopulateMesh of its own, an image gets Graphic's plain quad whatever its sprite or
    /// fillAmount, where Unity builds the mesh from both.
    /// </summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { value = Mathf.Clamp01(value); if (m_FillAmount == value) return; m_FillAmount = value; SetVerticesDirty(); }
        }

        // Sprite pixels per canvas unit, as in Unity: the sprite's pixelsPerUnit over the canvas's reference value.
        float pixelsPerUnit
        {
            get
            {
                float reference = 100f;
                var c = canvas;
                if (c != null) reference = c.referencePixelsPerUnit;
                return m_Sprite == null ? 1f : m_Sprite.pixelsPerUnit / reference;
            }
        }

        public void SetNativeSize()
        {
            if (m_Sprite == null) return;
            float ppu = pixelsPerUnit;
            var rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(m_Sprite.rect.width / ppu, m_Sprite.rect.height / ppu);
            SetAllDirty();
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { if (m_Texture == value) return; m_Texture = value; SetAllDirty(); }
        }
    }
}
