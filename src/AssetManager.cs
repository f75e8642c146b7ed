/*
 * Keeps inspector-filled lists that map names or enum types to prefabs, sprites, textures,
 * materials, audio clips, star prefabs and bonus prefabs, and serves them through lookup methods.
 * Awake publishes the component through the static Instance and warms up every game object or star
 * entry flagged for caching by cloning it and destroying the clone. Each Get method scans its list
 * in order and returns the first entry whose key matches, or null when nothing matches, so with
 * duplicate keys the later entries are never reached. Instance stays null until an AssetManager
 * has run Awake, so callers must not use it earlier.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class AssetManager : MonoBehaviour
{
    #region Asset

    [System.Serializable]
    public class GameObjectAsset
    {
        public string name;
        public GameObject obj;
        public bool cache;
    }
    [System.Serializable]
    public class SpriteAsset
    {
        public string name;
        public Sprite obj;
    }
    [System.Serializable]
    public class Texture2DAsset
    {
        public string name;
        public Texture2D obj;
    }

    [System.Serializable]
    public class MaterialAsset
    {
        public string name;
        public Material obj;
    }

    [System.Serializable]
    public class AudioAsset
    {
        public string name;
        public AudioClip obj;
    }

    /// <summary>
    /// Star prefab entry keyed by Star.enType instead of a string; cache asks Awake to warm it up
    /// the same way as GameObjectAsset.cache.
    /// </summary>
    [System.Serializable]
    public class StarAsset
    {
        public Star.enType type;
        public GameObject obj;
        public bool cache;
    }

    [System.Serializable]
    public class BonusAsset
    {
        public BonusType type;
        public GameObject obj;
    }

    #endregion

    /// <summary>
    /// Set by the most recent Awake; if two AssetManagers wake, the later one replaces the earlier.
    /// </summary>
    static AssetManager _instance;

    public static AssetManager Instance
    {
        get
        {
            return _instance;
        }
    }

    [SerializeField]
    public List<GameObjectAsset> gameObjects;

    [SerializeField]
    public List<SpriteAsset> sprites;

    [SerializeField]
    public List<Texture2DAsset> textures;

    [SerializeField]
    public List<MaterialAsset> materials;

    [SerializeField]
    public List<StarAsset> stars;

    [SerializeField]
    public List<BonusAsset> bonuses;

    [SerializeField]
    public List<AudioAsset> audios;
    // Use this for initialization
    void Awake()
    {
        _instance = this;
        // Entries without cache set are left alone until some caller instantiates them.
        foreach (GameObjectAsset asset in gameObjects)
        {
            if (asset.cache)
                CacheGameObject(asset.obj);
        }
        foreach (StarAsset star in stars)
        {
            if (star.cache)
                CacheGameObject(star.obj);
        }
    }

    #region GameObject

    public GameObject GetGameObject(string name)
    {
        GameObject asset = FindGameObject(name);
        return asset;
    }

    GameObject FindGameObject(string name)
    {
        foreach (GameObjectAsset asset in gameObjects)
        {
            if (asset.name == name)
                return asset.obj;
        }
        return null;
    }

    /// <summary>
    /// Warm-up by name: a miss is logged as an error instead of throwing, and nothing else happens.
    /// </summary>
    public void CacheGameObject(string name)
    {
        GameObject asset = FindGameObject(name);
        if (asset != null)
        {
            CacheGameObject(asset);
        }
        else
            Debug.LogError("Cache: Object not found - " + name);
    }

    /// <summary>
    /// Instantiates one clone and hands it straight to Destroy, which Unity carries out after the
    /// current update loop, so the prefab has been instantiated once before gameplay needs it; a
    /// null prefab is ignored.
    /// </summary>
    void CacheGameObject(GameObject gameObject)
    {
        if (gameObject == null)
            return;
        GameObject instance = GameObject.Instantiate(gameObject) as GameObject;
        GameObject.Destroy(instance);
    }

    #endregion

    #region Sprite

    public Sprite GetSprite(string name)
    {
        foreach (SpriteAsset asset in sprites)
        {
            if (asset.name == name)
                return asset.obj;
        }
        return null;
    }

    #endregion

    #region Texture2D

    public Texture2D GetTexture2D(string name)
    {
        foreach (Texture2DAsset asset in textures)
        {
            if (asset.name == name)
                return asset.obj;
        }
        return null;
    }

    #endregion

    #region Material

    public Material GetMaterial(string name)
    {
        foreach (MaterialAsset asset in materials)
        {
            if (asset.name == name)
                return asset.obj;
        }
        return null;
    }

    #endregion

    #region Star

    public GameObject GetStarPrefab(Star.enType type)
    {
        GameObject asset = FindStar(type);
        return asset;
    }

    /// <summary>
    /// Linear search by star type; returns the first match or null.
    /// </summary>
    GameObject FindStar(Star.enType type)
    {
        foreach (StarAsset asset in stars)
        {
            if (asset.type == type)
                return asset.obj;
        }
        return null;
    }

    public void CacheStar(Star.enType type)
    {
        GameObject asset = FindStar(type);
        if (asset != null)
        {
            CacheGameObject(asset);
        }
        else
            Debug.LogError("Cache: Object not found - " + type);
    }

    #endregion

    #region Bonus

    public GameObject GetBonusPrefab(BonusType type)
    {
        foreach (BonusAsset asset in bonuses)
        {
            if (asset.type == type)
                return asset.obj;
        }
        return null;
    }


    #endregion

    #region AudioClip

    public AudioClip GetAudio(string name)
    {
        foreach (AudioAsset asset in audios)
        {
            if (asset.name == name)
                return asset.obj;
        }
        return null;
    }

    #endregion

    /// <summary>
    /// Writes the sprite, texture and material lists as pipe-separated lines to three text files
    /// under Application.persistentDataPath, overwriting existing files; every entry's obj must be
    /// set because its name is read.
    /// </summary>
    void DumpAsset()
    {

        StringBuilder content = new StringBuilder();
        foreach (SpriteAsset asset in sprites)
        {
            content.AppendLine(asset.name + "|" + asset.obj.name + "|" + asset.obj.texture);
        }
        File.WriteAllText(Application.persistentDataPath + "/Sprite.txt", content.ToString());
        // Clears the builder so each file holds only its own list.
        content.Length = 0;
        foreach (Texture2DAsset asset in textures)
        {
            content.AppendLine(asset.name + "|" + asset.obj.name);
        }
        File.WriteAllText(Application.persistentDataPath + "/Textue2d.txt", content.ToString());

        content.Length = 0;
        foreach (MaterialAsset asset in materials)
        {
            content.AppendLine(asset.name + "|" + asset.obj.name + "|" + asset.obj.shader);
        }
        File.WriteAllText(Application.persistentDataPath + "/Materials.txt", content.ToString());
    }
}
