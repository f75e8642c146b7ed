using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore
{
    /// <summary>
    /// One sprite atlas: its sprites by name, each loaded once from the atlas's folder and kept.
    /// </summary>
    public class CAtlasData
    {
        private readonly string path;
        private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public CAtlasData(string atlasName)
        {
            path = "assets/bundle/sprites/" + atlasName.ToLowerInvariant() + "/";
        }

        public Sprite GetSprite(string spriteName)
        {
            Sprite sprite;
            if (!sprites.TryGetValue(spriteName, out sprite) || sprite == null)
            {
                sprite = ABSystem.game.LoadImme(AbTag.Global, enResType.Sprite, path + spriteName + ".png").resSprite;
                sprites[spriteName] = sprite;
            }
            return sprite;
        }

        /// <summary>
        /// Guess from the callers: show enables the Image, nativeSize sizes it to the sprite.
        /// </summary>
        public void SetSprite(Image image, string spriteName, bool show = true, bool nativeSize = false)
        {
            image.sprite = GetSprite(spriteName);
            if (show)
            {
                image.enabled = true;
            }
            if (nativeSize)
            {
                image.SetNativeSize();
            }
        }
    }
}
