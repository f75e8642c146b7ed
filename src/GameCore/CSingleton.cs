/*
 * Holds one instance per type T in a static field. It is created lazily by Instance or eagerly by
 * CreateInstance, and Init runs once right after creation. DestroyInstance clears the field, then
 * runs UnInit; a later Instance call creates a fresh instance.
 */
using System;

namespace GameCore
{
    /// <summary>
    /// A plain-class singleton: created on first use of Instance (or by CreateInstance), Init on creation, UnInit on destroy.
    /// </summary>
    public class CSingleton<T> where T : CSingleton<T>, new()
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    CreateInstance();
                }
                return s_instance;
            }
        }

        public static void CreateInstance()
        {
            if (s_instance != null)
            {
                return;
            }
            s_instance = new T();
            // The field is set before Init runs, so Init can use Instance and get this same object
            // without creating another.
            s_instance.Init();
        }

        public static void DestroyInstance()
        {
            if (s_instance == null)
            {
                return;
            }
            T inst = s_instance;
            // The field is cleared before UnInit runs, so HasInstance is already false during
            // UnInit.
            s_instance = null;
            inst.UnInit();
        }

        public static bool HasInstance()
        {
            return s_instance != null;
        }

        protected virtual void Init()
        {
        }

        protected virtual void UnInit()
        {
        }
    }
}
