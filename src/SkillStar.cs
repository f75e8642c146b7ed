/*
 * Base class for boss stars that loop through idle, warn and skill phases on timers taken from a
 * CSkillStar config. On entry to each phase it calls a virtual hook. Subclasses call
 * base.UpdateSkill first, so they see the new state in the same frame.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class SkillStar : Star
{
    public enum enState
    {
        idle,
        warn,
        skill
    }

    [NonSerialized]
    public float idleTime;
    [NonSerialized]
    public float warnTime;
    [NonSerialized]
    public float skillTime;

    private float timeTick = 0;
    protected enState state = enState.idle;

    public override void SetCfg(CShapeObject _cfg)
    {
        base.SetCfg(_cfg);
        var cfg = _cfg as CSkillStar;
        this.idleTime = cfg.idleTime;
        this.warnTime = cfg.warnTime;
        this.skillTime = cfg.skillTime;
    }

    protected sealed override void UpdateLogic(float delta)
    {
        // Outside the Playing status the phase timer does not advance, so the whole cycle pauses.
        if (GameController.active.status != GameStatus.Playing)
            return;

        base.UpdateLogic(delta);
        UpdateSkill(delta);
    }

    protected virtual void UpdateSkill(float delta)
    {
        // At most one phase change happens per update, and the tick resets to 0, so any overshoot
        // is dropped. For example, with idleTime 2 and 0.5-second updates, the star moves to warn
        // on the fourth update.
        timeTick += delta;

        switch (state)
        {
            case enState.idle:
                if (timeTick >= idleTime)
                {
                    state = enState.warn;
                    timeTick = 0;
                    DoEnterWarn();
                }
                break;
            case enState.warn:
                if (timeTick >= warnTime)
                {
                    state = enState.skill;
                    timeTick = 0;
                    DoEnterSkill();
                }
                break;
            case enState.skill:
                if (timeTick >= skillTime)
                {
                    state = enState.idle;
                    timeTick = 0;
                    DoEnterIdle();
                }
                break;
        }
    }

    protected virtual void DoEnterIdle() { }
    protected virtual void DoEnterWarn() { }
    protected virtual void DoEnterSkill() { }
}
