/*
 * A star type that adds no behaviour of its own: Awake and UpdateLogic only call the base Star
 * versions.
 */
using UnityEngine;
using GameLogic;
using Holoville.HOTween;
public class GhostStar : Star
{
    #region Unity lifecycle

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void UpdateLogic(float delta)
    {
        base.UpdateLogic(delta);

    }
    #endregion
}
