/*
 * Looks up UI child transforms by name under a root set through Init, caching each result in a
 * dictionary. The first lookup scans the whole hierarchy and caches every node whose name starts
 * with '@'. Names not found there are resolved with Transform.Find relative to the root and cached
 * on success. Get and Get<T> both go through the indexer, and Get<T> returns the named node's
 * component, or null when the node is missing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
    public class UIConfig
    {
        public Transform m_rootTrans;

        private Dictionary<string, Transform> m_uiNodeDict = new Dictionary<string, Transform>();

        public Transform transform
        {
            get
            {
                return m_rootTrans;
            }
        }
        public void Init(Transform t)
        {
            m_rootTrans = t;
        }

        /// <summary>
        /// Depth-first walk that registers '@'-prefixed nodes. Two such nodes sharing a name make
        /// Dictionary.Add throw.
        /// </summary>
        public void ScanRecursively(Transform parent)
        {
            if (parent.name[0] == '@')
                m_uiNodeDict.Add(parent.name, parent);
            int count = parent.childCount;
            for (int i = 0; i < count; i++)
            {
                Transform subChild = parent.GetChild(i);
                ScanRecursively(subChild);
            }
        }

        /// <summary>
        /// 根据名字获取控件
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ignoreNull"></param>
        /// <returns></returns>
        public Transform Get(string name, bool ignoreNull = false)
        {
            return this[name, ignoreNull];
        }
        /// <summary>
        /// 根据名字获取控件上的组件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <param name="ignoreNull"></param>
        /// <returns></returns>
        public T Get<T>(string name, bool ignoreNull = false) where T : Component
        {
            T rtn = null;
            Transform t = this[name, ignoreNull];
            if (t != null)
                rtn = t.GetComponent<T>();
            return rtn;
        }

        public Transform this[string name, bool ignoreNull = false]
        {
            get
            {
                // The scan runs lazily only while the cache is empty. With no '@' nodes and no
                // successful Find yet, every lookup rescans the hierarchy.
                if (m_uiNodeDict.Count == 0)
                    ScanRecursively(m_rootTrans);
                Transform temp;
                if (m_uiNodeDict.TryGetValue(name, out temp))
                    return temp;

                // Fallback for names outside the '@' cache. Find takes a path relative to the
                // root, such as a direct child name or "a/b". A hit is cached; on a miss,
                // ignoreNull is passed as the Debugger.Assert condition and temp, which is null,
                // is returned.
                temp = m_rootTrans.Find(name);
                if (temp != null)
                    m_uiNodeDict.Add(name, temp);
                else
                    Debugger.Assert(ignoreNull, "UI组件名称:{0}不存在", name);
                return temp;
            }
        }
    }
}
