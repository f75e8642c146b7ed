/*
 * Fades the tutorial UI's mask image from alpha 0 to 0.7372549 over the given duration with
 * DOTween. The step is done only when the tween completes, and OnExit leaves the mask shown.
 */
using UnityEngine.UI;
using GameLogic;
using DG.Tweening;

/// <summary>
/// 遮罩淡入，淡入结束后完成
/// </summary>
public class TutorialFadeInAction : TutorialAction
{
    float m_duration;

    Image imgMask;

    public TutorialFadeInAction(float duration)
    {
        m_duration = duration;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        imgMask = UIMgr.Get(UUID.Tutorial).Call<Image>("getFadeMask");
        Utility.CustomSetActive(imgMask.gameObject, true);
        var color = imgMask.color;
        color.a = 0;
        imgMask.color = color;
        imgMask.DOFade(0.7372549f, m_duration).OnComplete(()=> { isCompleted = true; });
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public override bool OnUpdate()
    {
        return base.OnUpdate();
    }
}
