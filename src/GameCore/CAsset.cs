/*
 * Pairs a loaded object with two sets of holders: tag names and owner objects. Retain adds an
 * owner. Each Release removes a holder and then asks the controller to unload, and the controller
 * drops the cache entry once both sets are empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
    /// <summary>
    /// A loaded asset, kept while its tags or owners hold it.
    /// </summary>
    public class CAsset
    {
        public readonly string name;
        public readonly enResType type;
        public readonly Object resObject;
        internal readonly HashSet<string> tags = new HashSet<string>();
        internal readonly HashSet<object> owners = new HashSet<object>();
        private readonly AbController ctrl;

        internal CAsset(AbController ctrl, string name, enResType type, Object obj)
        {
            this.ctrl = ctrl;
            this.name = name;
            this.type = type;
            resObject = obj;
        }

        /// <summary>
        /// Each typed accessor returns null when the object is of another type.
        /// </summary>
        public GameObject resPrefab { get { return resObject as GameObject; } }
        public AudioClip resAudioClip { get { return resObject as AudioClip; } }
        public TextAsset resTextAsset { get { return resObject as TextAsset; } }
        public Material resMaterial { get { return resObject as Material; } }
        public Sprite resSprite { get { return resObject as Sprite; } }
        public Texture2D resTexture2D { get { return resObject as Texture2D; } }

        public GameObject Instantiate()
        {
            // For an asset that is not a GameObject, resPrefab is null, and Unity's Instantiate
            // throws.
            return Object.Instantiate(resPrefab);
        }

        public void Retain(object owner)
        {
            // The owners are kept in a set, so retaining twice with the same owner counts once,
            // and a single Release lets it go.
            owners.Add(owner);
        }

        public void Release(object owner)
        {
            owners.Remove(owner);
            ctrl.Unload(this);
        }

        /// <summary>
        /// This overload removes the name from both owners and tags, so it also releases a tag hold
        /// of that name.
        /// </summary>
        public void Release(string owner, bool immediate)
        {
            owners.Remove(owner);
            tags.Remove(owner);
            ctrl.Unload(this);
        }
    }
}
