// Stand-in for UnityEngine.AndroidJavaProxy (Unity engine): a C# object that Java stand-ins call back; by default the call goes to the C# method of the same name.
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m.Invoke(this, args) as AndroidJavaObject;
        }
    }
}
