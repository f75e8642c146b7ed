// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity engine): calls go to stand-ins of the device's Java side registered by class name; unregistered classes do nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        static readonly Dictionary<string, Func<string, object[], object>> s_Handlers = new Dictionary<string, Func<string, object[], object>>();

        readonly string m_ClassName;

        internal AndroidJavaObject(string className) { m_ClassName = className; }

        // The handler gets the method name and its arguments (null for a field read) and returns the result;
        // an AndroidJavaObject it returns answers through the handler registered for its own class name.
        public static void Register(string className, Func<string, object[], object> handler)
        {
            lock (s_Handlers) s_Handlers[className] = handler;
        }

        public void Call(string methodName, params object[] args) { Send(methodName, args ?? new object[0]); }
        public T Call<T>(string methodName, params object[] args) { return Result<T>(Send(methodName, args ?? new object[0]), methodName); }
        public void CallStatic(string methodName, params object[] args) { Send(methodName, args ?? new object[0]); }
        public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(Send(methodName, args ?? new object[0]), methodName); }
        public T GetStatic<T>(string fieldName) { return Result<T>(Send(fieldName, null), fieldName); }

        object Send(string member, object[] args)
        {
            Func<string, object[], object> handler;
            lock (s_Handlers) s_Handlers.TryGetValue(m_ClassName, out handler);
            return handler?.Invoke(member, args);
        }

        // An object-typed answer is never null, as on a device: without one, an inert object stands in.
        T Result<T>(object value, string member)
        {
            if (value is T t) return t;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(m_ClassName + "." + member);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
