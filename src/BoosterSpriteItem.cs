/*
 * Serializable pairing of a BoosterType with a Sprite; GetSprite scans a list in order and returns
 * the first match's sprite, or null when none matches.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BoosterSpriteItem
{
    public BoosterType type;
    public Sprite sprite;

    /// <summary>
    /// Gets the sprite.
    /// </summary>
    /// <returns>The sprite.</returns>
    /// <param name="items">Items.</param>
    /// <param name="type">Type.</param>
    public static Sprite GetSprite(List<BoosterSpriteItem> items, BoosterType type)
    {
        foreach (BoosterSpriteItem item in items)
        {
            if (item.type == type)
                return item.sprite;
        }

        return null;
    }

}
