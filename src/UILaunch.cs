/*
 * Runs the launch screen: after the hotfix manager signals start, bundles load, the result goes to
 * the hotfix manager, and a full progress-bar tween then starts the main logic.
 */
using DG.Tweening;
using GameCore;
using GameLogic;
using UnityEngine;
using UnityEngine.UI;

public class UILaunch : CMonoSingleton<UILaunch>
{
    public Text txtProgress;

    public Slider sldProgress;

    void Awake()
    {
        sldProgress.value = 0;
        txtProgress.text = "0%";

        HotfixMgr.CreateInstance();
        HotfixMgr.Instance.onStart += OnStart;
    }


    void OnStart()
    {
        ABSystemBase.Instance.Init();
        ABSystem.game.Init(OnBundleLoaded);
    }

    void OnBundleLoaded(bool bSuc)
    {
        HotfixMgr.Instance.Load(bSuc);

        // Tweens the slider from its current value to 1 over 0.75 s, showing e.g. 0.456 as "46%",
        // then calls Main.Instance.Start.
        TweenSettingsExtensions.OnComplete<Tweener>(TweenSettingsExtensions.OnUpdate<Tweener>(ShortcutExtensions46.DOValue(sldProgress, 1, 0.75f, false), () =>
        {
            txtProgress.text = $"{sldProgress.value * 100:F0}%";

        }), GameLogic.Main.Instance.Start);
    }


}
