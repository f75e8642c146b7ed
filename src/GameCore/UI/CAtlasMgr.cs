using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore
{
    /// <summary>
    /// Hands out the sprite atlases and greys widgets out.
    /// </summary>
    public class CAtlasMgr : CSingleton<CAtlasMgr>
    {
        private readonly Dictionary<enAtlas, CAtlasData> atlases = new Dictionary<enAtlas, CAtlasData>();
        private readonly Dictionary<Graphic, Material> greyed = new Dictionary<Graphic, Material>();
        private Material greyMaterial;

        public CAtlasData Get(enAtlas atlas)
        {
            CAtlasData data;
            if (!atlases.TryGetValue(atlas, out data))
            {
                data = new CAtlasData(atlas.ToString());
                atlases.Add(atlas, data);
            }
            return data;
        }

        public void SetSprite(Image image, enAtlas atlas, string spriteName, bool show = true, bool nativeSize = false)
        {
            Get(atlas).SetSprite(image, spriteName, show, nativeSize);
        }

        /// <summary>
        /// Draws every Graphic under go with the grey material, or gives each its own material back.
        /// Only the look changes; the caller decides whether the widget still reacts.
        /// </summary>
        public void SetGrey(GameObject go, bool grey)
        {
            if (greyMaterial == null)
            {
                greyMaterial = new Material(Shader.Find("UI/Grey"));
            }
            foreach (Graphic g in go.GetComponentsInChildren<Graphic>(true))
            {
                Material origin;
                bool isGrey = greyed.TryGetValue(g, out origin);
                if (grey && !isGrey)
                {
                    greyed.Add(g, g.material);
                    g.material = greyMaterial;
                }
                else if (!grey && isGrey)
                {
                    greyed.Remove(g);
                    g.material = origin;
                }
            }
        }
    }
}
