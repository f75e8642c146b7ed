/*
 * Keeps a cache of loaded assets keyed by their normalized name. On a miss, or when the cached
 * object is null, LoadImme loads the object through the editor AssetDatabase. LoadAsync wraps
 * LoadImme and hands the asset to a callback. Tags added here and owners added through
 * CAsset.Retain keep an entry alive. ClearAssetTag and CAsset.Release both end in Unload, which
 * drops the entry once it has no tags and no owners left.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace GameCore
{
    /// <summary>
    /// Loads assets by name and keeps them while a tag or an owner holds them. Asset bundles are off, so each asset
    /// is loaded by its path; an async load hands its asset over on the next frame.
    /// </summary>
    public class AbController
    {
        public readonly string name;
        public readonly string rootPath;
        public AbResConfig resConfig;

        private readonly Dictionary<string, CAsset> assets = new Dictionary<string, CAsset>();

        public AbController(string name)
        {
            this.name = name;
            rootPath = name + "/";
        }

        public CAsset LoadImme(string tag, enResType type, string assetName, bool normalize = false)
        {
            // Backslashes become forward slashes and the name is lower-cased, so "UI\Main.prefab"
            // and "ui/main.prefab" share one cache entry.
            string key = AbUtility.NormalizerAbName(assetName);
            CAsset asset;
            // A cached entry whose object is null is loaded again. The new CAsset replaces the old
            // entry, and the old entry's tags and owners do not carry over.
            if (!assets.TryGetValue(key, out asset) || asset.resObject == null)
            {
                // The path handed to LoadObject is assetName as given, not the normalized key.
                asset = new CAsset(this, key, type, LoadObject(type, assetName));
                assets[key] = asset;
                // A missing asset is still cached, with a null object. Because of the check above,
                // every later load tries again and warns again.
                if (asset.resObject == null)
                {
                    Debug.LogWarning("asset not found: " + assetName);
                }
            }
            // A null tag adds no hold, so such an asset stays cached only until the next Unload
            // check.
            if (tag != null)
            {
                asset.tags.Add(tag);
            }
            return asset;
        }

        public CAsset LoadAsync(string tag, enResType type, string assetName, Action<CAsset> onLoaded, bool normalize = false)
        {
            CAsset asset = LoadImme(tag, type, assetName, normalize);
            if (onLoaded != null)
            {
                // The caller's context is captured here. When one exists, the callback is posted
                // to run later on it. When none exists, the callback runs before LoadAsync
                // returns.
                SynchronizationContext mainThread = SynchronizationContext.Current;
                if (mainThread != null)
                {
                    mainThread.Post(_ => onLoaded(asset), null);
                }
                else
                {
                    onLoaded(asset);
                }
            }
            return asset;
        }

        public void ClearAssetTag(string tag)
        {
            // The values are copied because Unload removes entries from the dictionary during this
            // loop.
            foreach (CAsset asset in new List<CAsset>(assets.Values))
            {
                asset.tags.Remove(tag);
                // Every cached asset is checked, not only those that carried this tag. Any entry
                // with no tags and no owners is dropped as well.
                Unload(asset);
            }
        }

        internal void Unload(CAsset asset)
        {
            // Only the cache entry is removed; the Unity object itself is not destroyed here.
            if (asset.tags.Count == 0 && asset.owners.Count == 0)
            {
                assets.Remove(asset.name);
            }
        }

        private static UnityEngine.Object LoadObject(enResType type, string path)
        {
            Type t;
            switch (type)
            {
                case enResType.UI:
                case enResType.Prefab:
                case enResType.GameObject:
                    t = typeof(GameObject);
                    break;
                case enResType.Audio:
                    t = typeof(AudioClip);
                    break;
                case enResType.Text:
                case enResType.ConfigByte:
                    t = typeof(TextAsset);
                    break;
                case enResType.SHADERVARIANT:
                    t = typeof(ShaderVariantCollection);
                    break;
                case enResType.Material:
                    t = typeof(Material);
                    break;
                case enResType.Sprite:
                    t = typeof(Sprite);
                    break;
                default:
                    t = typeof(Texture2D);
                    break;
            }
            // LoadAssetAtPath returns null when nothing of type t is found at the path.
            return UnityEditor.AssetDatabase.LoadAssetAtPath(path, t);
        }
    }
}
