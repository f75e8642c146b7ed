using System;
using UnityEngine;

namespace GameLogic
{
    /// <summary>
    /// C# actions handed to Java as callback objects.
    /// </summary>
    public static class JAction
    {
        /// <summary>
        /// A Java callback with two arguments; whatever method Java calls on it runs the action.
        /// </summary>
        public class Two<T1, T2> : AndroidJavaProxy
        {
            private Action<T1, T2> action;

            public Two(Action<T1, T2> action) : base("com.game.google.JAction$Two")
            {
                this.action = action;
            }

            public override AndroidJavaObject Invoke(string methodName, object[] args)
            {
                action((T1)args[0], (T2)args[1]);
                return null;
            }
        }
    }
}
