/*
 * Boss star that beeps and shows a warning effect while in its warn state. Entering its skill
 * state ramps the inner core and hands over StartExplodeAnim as the callback. That callback calls
 * the game shake, plays the skill sound, hides the warning and switches movement speed to
 * cfg.speedScale. Re-entering idle puts the multiplier back to 1.
 */
using UnityEngine;
using GameLogic;
using miraTo;

public class AccleBoss : SkillStar
{
    private AudioClip soundBeep;
    private AudioClip soundExplode;

    private float         lastBeepTime;

    private CAccelerateStar cfg;
    
    private GameObject objWarn;

    public override void SetCfg(CShapeObject cfg)
    {
        base.SetCfg(cfg);

        this.cfg = cfg as CAccelerateStar;

        var res      = Singleton<GameLogicMgr>.Instance.res;
        soundBeep    = res.GetAudio("boss_warn");
        soundExplode = res.GetAudio("boss_skill");
    }

    protected override void UpdateSkill(float delta)
    {
        base.UpdateSkill(delta);

        switch (state)
        {
            case SkillStar.enState.warn:
                // Limits the beep to one per more than 0.1 s of game time, so a warn state lasting
                // 1 s plays about ten beeps.
                if (Time.time - lastBeepTime > 0.1f)
                {
                    lastBeepTime = Time.time;
                    _soundManager.Play(soundBeep, 1);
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

        // StartExplodeAnim is passed as the callback, so the shake, sound and speed change happen
        // there rather than here.
        _SetInnerCoreSpeedFactor(0, 1, StartExplodeAnim);
    }

    protected override void DoEnterIdle()
    {
        base.DoEnterIdle();

        SetMovementSpeedMultiplier(1);// normal, not boss
    }

    private void StartExplodeAnim()
    {
        GameHelper.Game.Shake(0.125f, 0.75f, true);

        _soundManager.Play(soundExplode, 1);

        _SetInnerCoreSpeedFactor(1, 1);

        ShowBeepingFx(false);

        SetMovementSpeedMultiplier(cfg.speedScale);
    }
    
    private void ShowBeepingFx(bool isOn)
    {
        // The warning object is created once, lazily, and reused; it is parented to this star at
        // its local origin so it follows it.
        if (objWarn == null)
        {
            var prefab = Singleton<GameLogicMgr>.Instance.res.GetPrefab("Doom Star Beeping");
            if (prefab != null)
            {
                objWarn = UnityEngine.Object.Instantiate(prefab);
                var trans = objWarn.transform;
                trans.SetParent(this.transform);
                trans.localPosition = Vector3.zero;
            }
        }

        Utility.CustomSetActive(objWarn, isOn);
    }
}
