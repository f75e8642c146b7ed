/*
 * Tutorial step finished by a tap. OnEnter turns off game interaction and calls the Game UI under
 * "GameCtrl:Tutorial.Point" with msgKey, tips and OnTouchDown as the callback. The step completes
 * when that UI invokes the callback. OnExit turns interaction back on and sends "Completed" to the
 * same key.
 */
using UnityEngine;
using GameLogic;
using DG.Tweening;

/// <summary>
/// 全屏点击指定区域，触屏有效
/// </summary>
public class TutorialPointAction : TutorialAction
{
    string msgKey;
    string tips;
    Vector3 postion;
    Vector2 size;
    bool isLocalPos;
    private int msgType;//0、单击事件，1、单击事件存在ui位置。

    string UIKEY = "GameCtrl:Tutorial.Point";

    public TutorialPointAction(string msgKey, string tips)
    {
        msgType = 0;
        this.msgKey = msgKey;
        this.tips = tips;
    }

    public TutorialPointAction(string msgKey,Vector3 position,Vector2 size,bool isLocalPos,string tips)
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
        // msgType is fixed by the constructor. 0 sends only key, tips and callback; 1 also passes
        // position, size and whether the position is local.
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

    public override void OnExit()
    {
        base.OnExit();
        GameLogic.Singleton<GameLogic.GameLogicMgr>.Instance.game.SetInteractionEnabled(true);
        var game = UIMgr.Get(UUID.Game);
        game.Call(UIKEY, "Completed", "", null);
    }

    void OnTouchDown()
    {
        isCompleted = true;
    }
}
