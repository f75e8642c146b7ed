/*
 * Loading state whose entry only runs the base class's empty hook.
 */
using GameCore;
using GameCore.UI;
using UnityEngine;

namespace GameLogic
{
    public class LoadingState : GameStateBase
    {
        public override void OnStateEnter()
        {
            base.OnStateEnter();
        }
    }
}
