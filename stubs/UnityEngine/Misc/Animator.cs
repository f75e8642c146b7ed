// Stand-in for UnityEngine.Animator (Unity engine): keeps the parameters and the state the code sets; nothing animates.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, object> m_Params;
        [NonSerialized] string m_State;

        Dictionary<string, object> Params { get { return m_Params ?? (m_Params = new Dictionary<string, object>()); } }

        public void SetTrigger(string name) { Params[name] = true; }
        public void SetBool(string name, bool value) { Params[name] = value; }
        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { m_State = stateName; }
    }
}
