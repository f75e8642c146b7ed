using UnityEngine;

namespace GameCore
{
    /// <summary>
    /// A MonoBehaviour singleton: the instance in the scene, or a new GameObject holding one.
    /// </summary>
    public class CMonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<T>();
                    if (s_instance == null)
                    {
                        s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return s_instance;
            }
        }

        protected virtual void Awake()
        {
            s_instance = this as T;
        }
    }
}
