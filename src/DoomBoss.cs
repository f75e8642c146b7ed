/*
 * Boss star that beeps and shows a warning effect while warning, then turns itself into an
 * explosion from the inner-core callback of its skill state. That callback places a star explosion
 * effect at its own position, spawns two child stars from cfg.childCfg and destroys itself. It
 * then calls the game shake, plays the skill sound and detaches.
 */
using UnityEngine;
using GameLogic;
using miraTo;

public class DoomBoss : SkillStar
{
    private AudioClip soundBeep;
    private AudioClip soundExplode;

    private float         lastBeepTime;

    private CDoomStar cfg;
    private GameObject objWarn;

    public override void SetCfg(CShapeObject cfg)
    {
        base.SetCfg(cfg);

        this.cfg       = cfg as CDoomStar;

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
                // At most one beep per 0.1 s of game time while warning.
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

        // StartExplodeAnim is passed as the callback, so the whole explosion happens there rather
        // than here.
        _SetInnerCoreSpeedFactor(0, 1, StartExplodeAnim);
    }

    private void StartExplodeAnim()
    {
        var prefab = Singleton<GameLogicMgr>.Instance.res.GetPrefab("Star Explosion");
        if (prefab != null)
        {
            var myTrans = UnityEngine.Object.Instantiate(prefab).transform;
            // The effect goes under the boundary shape's fx container instead of under this star,
            // so it is not tied to the star being removed.
            myTrans.parent              = _boundaryShape.fxContainer;
            myTrans.localPosition       = position;
            myTrans.localRotation       = Quaternion.Euler(0, 0, Random.Range(0.0f, 360.0f));
        }

        // BurnStars ends by calling Destroy on this star, so the shake, sound and Detach below run
        // after that call.
        BurnStars();

        GameHelper.Game.Shake(0.125f, 0.75f, true);

        _soundManager.Play(soundExplode, 1);

        Detach();
    }

    public void BurnStars()
    {
        Vector2 pos = gameObject.transform.localPosition;
        // Two children leave 120 degrees apart from a shared random base: a base of 300 gives
        // headings 300 and 420.
        float baseAngle = Random.Range(0.0f, 360.0f);

        var childCfg = cfg.childCfg;
        for (int i = 0; i < 2; ++i)
        {
            childCfg.bornPosition = pos;
            childCfg.moveAngleType = MoveAngleType.Fixed;
            childCfg.moveAngle = baseAngle + i *120;

            _gameController.starCtrl.AddStar(childCfg);
        }

        Destroy();
    }

    private void ShowBeepingFx(bool isOn)
    {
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
