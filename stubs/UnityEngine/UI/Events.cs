// Stand-in for UnityEngine.Events.UnityEvent (Unity engine): runtime listeners (the UnityAction delegates are in Core/UnityAction.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only listeners added at run time are kept and called; Unity also invokes the persistent
        /// listeners set up in the Inspector.
        /// </summary>
        [NonSerialized] private List<Delegate> m_Calls;

        protected void AddCall(Delegate call)
        {
            if (m_Calls == null) m_Calls = new List<Delegate>();
            m_Calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            if (m_Calls != null) m_Calls.RemoveAll(d => d.Equals(call));
        }

        public void RemoveAllListeners()
        {
            m_Calls?.Clear();
        }

        // A snapshot, so listeners added or removed while invoking take effect on the next Invoke.
        protected Delegate[] Calls()
        {
            return m_Calls == null ? Array.Empty<Delegate>() : m_Calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (var d in Calls()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var d in Calls()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
