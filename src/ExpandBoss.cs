/*
 * A boss star that beeps while warning, then grows in three blinking steps and shrinks back when
 * it returns to idle. SkillStar's timed cycle calls the DoEnter overrides, and UpdateSkill adds
 * the beep on top of that cycle. Entering skill stops the inner core and hands over
 * StartExplodeAnim as a callback, and that method starts the DoAnim coroutine. The explode and
 * idle paths both cancel that coroutine and any DOTween tweens tagged with this object before they
 * start their own animation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using GameLogic;

public class ExpandBoss : SkillStar
{
    private AudioClip soundBeep;
    private AudioClip soundExplode;
    private GameObject objWarn;
    private float lastBeepTime;
    private CExpandStar cfg;
    private float oRadius;
    private Transform root;

    public override void SetCfg(CShapeObject cfg)
    {
        base.SetCfg(cfg);
        this.cfg = cfg as CExpandStar;
        GameRes res = Singleton<GameLogicMgr>.Instance.res;
        soundBeep = res.GetAudio("boss_warn");
        soundExplode = res.GetAudio("fx_mario_big");
        // Root is the child that is hidden and shown to make the star blink, and DoAnim expects it
        // to exist.
        root = transform.Find("Root");
    }

    protected override void UpdateSkill(float delta)
    {
        base.UpdateSkill(delta);
        switch (state)
        {
            case enState.warn:
                // The spacing is measured with Time.time rather than delta, so a beep plays at
                // most once every 0.1 seconds and at most once per frame.
                if (Time.time - lastBeepTime > 0.1f)
                {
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

        // StartExplodeAnim is passed in as a callback rather than called here.
        _SetInnerCoreSpeedFactor(0, 1, StartExplodeAnim);
    }

    protected override void DoEnterIdle()
    {
        base.DoEnterIdle();
        // Kills tweens with this id and stops a grow still running, so the shrink to 1 does not
        // fight another scale change.
        DOTween.Kill(this);
        StopCoroutine("DoAnim");
        if (root != null)
            Utility.CustomSetActive(root.gameObject, true);
        transform.DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.OutCubic).SetId(this).Play();
    }

    private void StartExplodeAnim()
    {
        GameHelper.Game.Shake(0.125f, 0.75f);
        _soundManager.Play(soundExplode);

        oRadius = hitRadius;

        DOTween.Kill(this);
        StopCoroutine("DoAnim");
        // Stopping the coroutine first keeps only one DoAnim running if the skill phase is entered
        // again before the last run has ended.
        StartCoroutine("DoAnim");

        _SetInnerCoreSpeedFactor(1, 1);
        ShowBeepingFx(false);
    }

    IEnumerator DoAnim()
    {
        // This is the size of each of three equal scale steps: with cfg.scale 4, s is 1, so the
        // scale goes to 2, 3 and 4 over about 0.9 seconds, and z stays at 1.
        float s = (cfg.scale - 1) / 3;
        for (int i = 1; i <= 3; i++)
        {
            Utility.CustomSetActive(root.gameObject, false);
            yield return new WaitForSeconds(0.15f);
            transform.localScale = new Vector3(1 + s * i, 1 + s * i, 1);
            Utility.CustomSetActive(root.gameObject, true);
            yield return new WaitForSeconds(0.15f);
        }

        Utility.CustomSetActive(root.gameObject, true);
    }

    private void ShowBeepingFx(bool isOn)
    {
        if (objWarn == null)
        {
            GameObject warn = Singleton<GameLogicMgr>.Instance.res.GetPrefab("Doom Star Beeping");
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
