using System;
using System.Collections.Generic;

namespace GameCore
{
    /// <summary>
    /// A loaded asset bundle, kept while a tag holds it. Without bundle files, a bundle is ready as soon as it is asked for.
    /// </summary>
    public class CBundle
    {
        private static readonly Dictionary<string, CBundle> bundles = new Dictionary<string, CBundle>();
        private readonly HashSet<string> tags = new HashSet<string>();

        public AbResItem item { get; private set; }

        public static CBundle Get(AbController ctrl, AbResItem item, bool async)
        {
            CBundle bundle;
            if (!bundles.TryGetValue(item.abName, out bundle))
            {
                bundle = new CBundle();
                bundle.item = item;
                bundles[item.abName] = bundle;
            }
            return bundle;
        }

        public void Retain(string tag)
        {
            tags.Add(tag);
        }

        public void AddCall(Action<CBundle> onReady)
        {
            onReady(this);
        }

        public float Progress(bool withDependencies)
        {
            return 1f;
        }
    }
}
