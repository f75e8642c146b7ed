/*
 * A boss star that beeps while warning, then stops its inner core and, through the
 * StartExplodeAnim callback, releases a smoke burst with a screen shake and a sound. After that it
 * restores the core. SkillStar's timed cycle calls DoEnterWarn and DoEnterSkill, and the idle hook
 * is left to the base class.
 */
using DG.Tweening;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using GameLogic;

public class SmokeBoss : SkillStar
{
    private CSmokeStar cfg;
    private AudioClip soundBeep;
    private AudioClip soundExplode;

    private float lastBeepTime;
    private bool glowAnimBack;

    private float beepGlowRatio;
    private float beepTime;

    private GameObject objWarn;

    public override void SetCfg(CShapeObject cfg)
    {
        base.SetCfg(cfg);
        this.cfg = cfg as CSmokeStar;
        GameRes res = Singleton<GameLogicMgr>.Instance.res;
        soundBeep = res.GetAudio("boss_warn");
        soundExplode = res.GetAudio("boss_skill");
    }

    protected override void UpdateSkill(float delta)
    {
        base.UpdateSkill(delta);
        switch (state)
        {
            case enState.warn:
                // The spacing uses Time.time, so at most one beep plays per 0.1 seconds and at
                // most one per frame.
                if (Time.time - lastBeepTime > 0.1f)
                {
                    glowAnimBack = true;
                    lastBeepTime = Time.time;
                    _soundManager.Play(soundBeep);
                }
                break;
        }
    }

    protected override void DoEnterWarn()
    {
        base.DoEnterWarn();
        ShowBeepingFx(true);
    }

    protected override void DoEnterSkill()
    {
        base.DoEnterSkill();

        _SetInnerCoreSpeedFactor(0, 1, StartExplodeAnim);
    }

    private void StartExplodeAnim()
    {
        GameObject prefab = Singleton<GameLogicMgr>.Instance.res.GetPrefab("Boss_Smoke_FX_2");
        if (prefab != null)
        {
            GameObject instance = GameObject.Instantiate(prefab) as GameObject;
            Transform instanceTransform = instance.transform;
            // The burst is parented under the boundary shape's effect container, not under this
            // star, and the ParticleDestroyer runs it for a 4.3-second lifetime.
            instanceTransform.SetParent(_boundaryShape.fxContainer);
            Vector3 pos = position;
            // This moves the burst 10 units along z from the star's position.
            pos.z -= 10;
            instanceTransform.position = pos;
            ParticleDestroyer _ParticleDestroyer = ParticleDestroyer.Get(instance);
            _ParticleDestroyer.lifetime = 4.3f;
            _ParticleDestroyer.Run();
        }

        GameHelper.Game.Shake(0.125f, 0.75f);
        _soundManager.Play(soundExplode);

        Restar();
    }

    private void Restar()
    {
        // Hides the warning effect and sets the inner core factor back to 1, undoing the 0 that
        // was set on entering skill.
        ShowBeepingFx(false);
        _SetInnerCoreSpeedFactor(1, 1);
    }

    private void ShowBeepingFx(bool isOn)
    {
        GameRes res = Singleton<GameLogicMgr>.Instance.res;

        // The warning prefab is instantiated once and kept. If the prefab is missing, objWarn
        // stays null and the lookup repeats on the next call.
        if (objWarn == null)
        {
            GameObject warn = res.GetPrefab("Doom Star Beeping");
            if (warn != null)
            {
                objWarn = Instantiate(warn) as GameObject;
                Transform _transform = objWarn.transform;
                _transform.SetParent(transform);
                _transform.localPosition = Vector3.zero;
            }
        }

        Utility.CustomSetActive(objWarn, isOn);
    }
}
