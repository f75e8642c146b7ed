/*
 * Keeps states by name and switches between them. The new state becomes current before the old
 * one's OnStateLeave runs, so leave code already sees the new state as current; then the new
 * state's OnStateEnter runs.
 */
using System.Collections.Generic;

namespace GameLogic
{
    /// <summary>
    /// The game's state machine: states registered by name; going to one leaves the current one.
    /// </summary>
    public class GameStateMgr : Singleton<GameStateMgr>
    {
        private readonly Dictionary<string, IState> states = new Dictionary<string, IState>();

        public IState current { get; private set; }

        public void RegisterState(IState state)
        {
            // A later state with the same name replaces the earlier one.
            states[state.name] = state;
        }

        public void GotoState(string name)
        {
            IState next;
            if (!states.TryGetValue(name, out next))
            {
                UnityEngine.Debug.LogError("GameStateMgr: no state " + name);
                return;
            }
            IState prev = current;
            current = next;
            if (prev != null)
            {
                prev.OnStateLeave();
            }
            next.OnStateEnter();
        }
    }
}
