/*
 * Blocks game interaction while the Game UI shows a prompt under "GameCtrl:Tutorial.Touch", and
 * completes when that UI calls OnTouchDown. Here it matches TutorialPointAction except for that
 * key, so any difference in which taps count lies in the UI handling it.
 */
using UnityEngine;
using GameLogic;
using DG.Tweening;
/// <summary>
/// 点击事件指定区域，以及屏蔽其他非指定区域
/// </summary>
public class TutorialTouchAction : TutorialAction 
{
    string msgKey;
    string tips;
    Vector3 postion;
    Vector2 size;
    bool isLocalPos;
    private int msgType;//0、单击事件，1、单击事件存在ui位置。

    string UIKEY = "GameCtrl:Tutorial.Touch";

    public TutorialTouchAction(string msgKey, string tips)
    {
        msgType = 0;
        this.msgKey = msgKey;
        this.tips = tips;
    }

    public TutorialTouchAction(string msgKey, Vector3 position, Vector2 size, bool isLocalPos, string tips)
    {
        msgType = 1;
        this.msgKey = msgKey;
        this.tips = tips;
        this.isLocalPos = isLocalPos;
        postion = position;
        this.size = size;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        GameLogic.Singleton<GameLogic.GameLogicMgr>.Instance.game.SetInteractionEnabled(false);
        var game = UIMgr.Get(UUID.Game);
        // The constructor used sets msgType: 1 adds position, size and isLocalPos to the call, and
        // 0 sends only key, tips and callback.
        switch (msgType)
        {
            case 0:
                game.Call(UIKEY, msgKey, tips, new System.Action(OnTouchDown));
                break;
            case 1:
                game.Call(UIKEY, msgKey, tips, new System.Action(OnTouchDown), postion, size, isLocalPos);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Restores the interaction disabled in OnEnter, then sends "Completed" with empty tips and no
    /// callback to the same UI key.
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();
        GameLogic.Singleton<GameLogic.GameLogicMgr>.Instance.game.SetInteractionEnabled(true);
        var game = UIMgr.Get(UUID.Game);
        game.Call(UIKEY, "Completed", "",null);
    }

    void OnTouchDown()
    {
        isCompleted = true;
    }
}
