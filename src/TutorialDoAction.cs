/*
 * Builds a tutorial step from optional delegates for enter, exit and update.
 */
using System;

public class TutorialDoAction :TutorialAction
{
    System.Action doEnter;
    System.Action doExit;
    System.Func<bool> doUpdate;

    public TutorialDoAction(System.Action doEnter=null,System.Action doExit = null, System.Func<bool> doUpdate = null)
    {
        this.doEnter = doEnter;
        this.doExit = doExit;
        this.doUpdate = doUpdate;
    }

    public override void OnEnter()
    {
        base.OnEnter();

        doEnter?.Invoke();
    }

    public override void OnExit()
    {
        base.OnExit();

        doExit?.Invoke();
    }

    public override bool OnUpdate()
    {
        // doUpdate is polled until it first returns true, after which the step stays complete.
        // With no doUpdate the step ends only through SetComplete.
        if(!isCompleted && null!= doUpdate)
        {
            if(doUpdate())
                isCompleted = true;
        }
        return base.OnUpdate();
    }
}
