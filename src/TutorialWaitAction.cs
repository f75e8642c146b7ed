/*
 * Wait step that blocks game interaction from OnEnter to OnExit and completes after the given
 * duration. The countdown uses scaled frame time, or unscaled time if requested, so it can also
 * run while the time scale is 0.
 */
using UnityEngine;



/// <summary>
/// 等待引导
/// </summary>
public class TutorialWaitAction : TutorialAction
{
    float _duration;
    float _tick;
    bool _unscaledDeltaTime;

    /// <summary>
    /// 等待
    /// </summary>
    /// <param name="duration">等待时长</param>
    public TutorialWaitAction(float duration, bool unscaledDeltaTime = false)
    {
        _duration = duration;
        _unscaledDeltaTime = unscaledDeltaTime;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        _tick = _duration;
        GameLogic.Singleton<GameLogic.GameLogicMgr>.Instance.game.SetInteractionEnabled(false);
    }
    public override void OnExit()
    {
        base.OnExit();
        GameLogic.Singleton<GameLogic.GameLogicMgr>.Instance.game.SetInteractionEnabled(true);
    }

    public override bool OnUpdate()
    {
        if (_unscaledDeltaTime)
        {
            _tick -= Time.unscaledDeltaTime;
        }
        else
        {
            _tick -= Time.deltaTime;
        }
        
        // With duration 1 and 0.4 s frames the tick goes 0.6, 0.2, -0.2, so the third update
        // completes. A zero duration completes on the first update.
        isCompleted = _tick <= 0;
        return base.OnUpdate();
    }
}
