/*
 * Runs a tutorial as a queue of TutorialAction steps, one at a time. OnEnter instantiates every
 * name in uiAssets under the active game's effects container, LoadAsset adds more later, and
 * OnExit destroys them all. OnUpdate advances through the queue each frame but never calls OnExit
 * itself. OnExit fires the OnComplete callback unless Abort ran.
 */
using System.Collections.Generic;
using GameLogic;
using miraTo;
using UnityEngine;
using GameCore;

public class TutorialData 
{
    public TutorialAction curAction;
    private System.Action _onCompleted;

    public Queue<TutorialAction> actions = new Queue<TutorialAction>();

    public List<string> uiAssets = new List<string>();

    List<GameObject> objAssets = new List<GameObject>();

    bool isAbort = false;
    /// <summary>
    /// 满足开启引导的条件
    /// </summary>
    /// <returns></returns>
    public bool SuitableCondition()
    {


        return true;
    }
    /// <summary>
    /// 引导开始
    /// </summary>
    public void OnEnter()
    {
        foreach (var item in uiAssets)
        {
            var go = CreateAsset(item);
            objAssets.Add(go);
        }
    }

    public void LoadAsset(string assetName)
    {
        var go = CreateAsset(assetName);
        objAssets.Add(go);
    }

    public static GameObject CreateAsset(string assetName)
    {
        var game = Singleton<GameLogicMgr>.Instance.game;

        var go = ABSystem.game.LoadImme(AbTag.Game, enResType.GameObject, assetName, true).Instantiate();
        go.transform.SetParent(game.active.fxContainer, false);

        return go;
    }

    /// <summary>
    /// 引导中止
    /// </summary>
    public void Abort()
    {
        if (curAction != null)
        {
            curAction.Abort();
            curAction = null;
        }
        // Set before OnExit so the completion callback is skipped.
        isAbort = true;
        OnExit();
    }
    /// <summary>
    /// 引导结束
    /// </summary>
    public void OnExit()
    {
        foreach (var item in objAssets)
        {
            UnityEngine.Object.Destroy(item);
        }
        objAssets.Clear();
        if (!isAbort)
        {
            // Cleared before the call, so the callback runs at most once even if OnExit is reached
            // again.
            var cb = _onCompleted;
            _onCompleted = null;
            if(null!=cb)
                cb();
        }
    }
    /// <summary>
    /// 引导更新
    /// </summary>
    /// <returns></returns>
    public bool OnUpdate()
    {
        // Trace with queue [A, B]: the first call enters A. When A.OnUpdate returns false, A exits
        // and B enters in the same call. When B finishes, that call still returns true, and only
        // the next call returns false.
        NextAction();
        if (curAction == null)
        {
            return false;
        }
        if (!curAction.OnUpdate()) 
        { 
            curAction.OnExit();
            curAction = null;
            NextAction();
        }

        return true;
    }

    void NextAction()
    {
        if (curAction != null  || actions.Count == 0) 
        {
            return; 
        }
        
        curAction = actions.Dequeue();
        curAction.OnEnter();
    }

    /// <summary>
    /// 是否正确的切割
    /// </summary>
    /// <param name="slicePoint1"></param>
    /// <param name="slicePoint2"></param>
    /// <returns></returns>
    public bool IsCorrectSlice(IntersectionPoint slicePoint1, IntersectionPoint slicePoint2)
    {
        if (curAction == null) { return true; }

        return curAction.IsCorrectSlice(slicePoint1,slicePoint2);
    }

    public void OnComplete(System.Action callback)
    {
        _onCompleted = callback;
    }
}
