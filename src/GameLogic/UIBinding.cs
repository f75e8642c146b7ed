/*
 * Indexes a UI hierarchy by node name. Children whose trimmed name starts with '@' are stored
 * under their full name, and those starting with '#' register their Text component with the rest
 * of the name as a text key. The scan runs once, on the first lookup after Init. Later misses fall
 * back to Transform.Find under the root and cache any hit. ForEachLabel hands the registered
 * labels to a caller, and UIController uses it to set localized text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GameLogic {
    public class UIBinding {
        private Dictionary<string, Transform> m_uiNodeDict = new Dictionary<string, Transform>();
        private Dictionary<Text, string> m_labels = new Dictionary<Text, string>();
        private bool m_scanned;

        public Transform transform {
            get { return m_rootTrans; }
        }

        public Transform m_rootTrans;
        public void Init(Transform t) {
            m_rootTrans = t;
            m_uiNodeDict.Clear();
            m_labels.Clear();
            m_scanned = false;
        }

        public void ScanRecursively(Transform parent) {
            int childCount = parent.childCount;

            for (int i = 0; i < childCount; i++) {
                Transform child = parent.GetChild(i);
                string name = child.name.Trim();
                // '@' names must be unique across the whole tree, because a repeat makes
                // Dictionary.Add throw; the '@' stays in the key, so callers look up "@Name".
                if (name[0] == '@') {
                    m_uiNodeDict.Add(name, child);
                }
                else if (name[0] == '#') { // change lanaguage use
                    // The key drops the '#', so "#title" is stored as "title" for its Text
                    // component.
                    m_labels.Add(child.GetComponent<Text>(), name.Substring(1));
                }
                ScanRecursively(child);
            }
        }
        /// <summary>
        /// Returns null when neither the scan nor Find locates the name.
        /// </summary>
        public Transform Get(string name, bool ignoreNull = false) {
            return this[name, ignoreNull];
        }
        public T Get<T>(string name, bool ignoreNull = false) where T:Component {
            T r = default(T);
            Transform t = this[name, ignoreNull];
            if(t != null) {
                r = t.GetComponent<T>();
            }
            return r;
        }

        public Transform this[string name, bool ignoreNull = false] {
            get {
                // The scan runs lazily on the first lookup after Init.
                if (!m_scanned) {
                    ScanRecursively(m_rootTrans);
                    m_scanned = true;
                }
                Transform nodeTransform;
                if (m_uiNodeDict.TryGetValue(name, out nodeTransform)) {
                    return nodeTransform;
                }
                // Find takes a path relative to the root, so "Panel/Button" also works, and any
                // hit is cached under that path.
                nodeTransform = m_rootTrans.Find(name);
                if (nodeTransform != null) {
                    m_uiNodeDict.Add(name, nodeTransform);
                }
                return nodeTransform;
            }
        }

        public void ForEachLabel(Action<Text, string> callback) {
            foreach(var lbl in m_labels) {
                callback(lbl.Key, lbl.Value);
            }
        }
    }
}
