using UnityEngine;

namespace GameLogic
{
    /// <summary>
    /// Calls a static method of a Java class of the Android plug-ins.
    /// </summary>
    public static class AndroidHelper
    {
        public static void CallStaticMethod(string javaClass, string method, params object[] args)
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            new AndroidJavaClass(javaClass).CallStatic(method, args);
#endif
        }
    }
}
