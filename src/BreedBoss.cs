/*
 * Boss star with the same warn beeping and warning effect as the other skill bosses, but its
 * skill, run from the inner-core callback, spawns a child star from the boss's position. Each
 * child is built from cfg.childCfg and handed to a coroutine that this boss owns. After
 * cfg.childLifetime seconds the coroutine detaches the child, places an explosion effect at its
 * position and destroys it.
 */
using UnityEngine;
using System.Collections;
using GameLogic;
using miraTo;

public class BreedBoss : SkillStar
{
    private AudioClip soundBeep;
    private AudioClip soundExplode;

    private float           lastBeepTime;
    private GameObject objWarn;

    private CBreedStar      cfg;

    public override void SetCfg(CShapeObject cfg)
    {
        base.SetCfg(cfg);

        this.cfg       = cfg as CBreedStar;

        var res         = Singleton<GameLogicMgr>.Instance.res;
        soundBeep  = res.GetAudio("boss_warn");
        soundExplode  = res.GetAudio("boss_skill");
    }

    protected override void UpdateSkill(float delta)
    {
        base.UpdateSkill(delta);

        switch (state)
        {
            case SkillStar.enState.warn:
                // At most one beep per 0.1 s while warning.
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

        // The explosion and the spawning of children run in StartExplodeAnim, which is passed as
        // the callback here.
        _SetInnerCoreSpeedFactor(0, 1, StartExplodeAnim);
    }

    private void StartExplodeAnim()
    {
        GameHelper.Game.Shake(0.125f, 0.75f, true);

        _soundManager.Play(soundExplode, 1);

        // Children are spawned at the moment of the explosion, before the core speed is restored
        // and the warning effect hidden.
        BurnStars();

        _SetInnerCoreSpeedFactor(1, 1);

        ShowBeepingFx(false);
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

    public void BurnStars()
    {
        Vector2 pos = gameObject.transform.localPosition;
        // The loop runs for i = 0 only, so the child's fixed heading is baseAngle itself; for
        // example 75 degrees if Random.Range returns 75.
        float baseAngle = Random.Range(0.0f, 360.0f);

        var childCfg = cfg.childCfg;
        for (int i = 0; i < 1; ++i)
        {
            // The fields of cfg.childCfg are set before each AddStar call, so the new star starts
            // at this boss's position with this burst's heading.
            childCfg.bornPosition = pos;
            childCfg.moveAngleType = MoveAngleType.Fixed;
            childCfg.moveAngle = baseAngle + i *120;

            var star = _gameController.starCtrl.AddStar(childCfg);

            // The coroutine runs on this boss, so its timer depends on this component staying
            // active; Unity stops a component's coroutines when its game object is deactivated or
            // destroyed.
            StartCoroutine(DelayDestroyChild(star, cfg.childLifetime));
        }
    }


    public IEnumerator DelayDestroyChild(Star child, float delay)
    {
        yield return new WaitForSeconds(delay);

        // The child is detached before the explosion effect is placed at its last position and
        // before it is destroyed.
        child.Detach();

        var prefab = Singleton<GameLogicMgr>.Instance.res.GetPrefab("Star Explosion");
        if (prefab != null)
        {
            var myTrans = UnityEngine.Object.Instantiate(prefab).transform;
            myTrans.parent              = _boundaryShape.fxContainer;
            myTrans.localPosition       = child.position;
            myTrans.localRotation       = Quaternion.Euler(0, 0, Random.Range(0.0f, 360.0f));
        }

        child.Destroy();
    }
}
