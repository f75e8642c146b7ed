/*
 * Star that gives birth to up to three MotherChildStar children over time and later calls them
 * back into itself. A small state machine, driven from UpdateLogic and from animation events, has
 * four states. Normal spaces out timed births, and WaitingForCall counts down 15 to 25 s once no
 * slot remains. StartCalling plays the call-start animation, and in Calling the children fly back
 * and are retrieved on contact; the call-end animation then returns the star to Normal. AddChild,
 * RemoveChild and the child callbacks keep the childeren list and availableChildSlot in step, and
 * tutorials or Detach pause all of this through isActionsEnable.
 */
using UnityEngine;
using System.Collections.Generic;
using miraTo;

public class MotherStar : Star
{
    private enum MotherStarStatus
    {
        Normal,
        WaitingForCall,
        StartCalling,
        Calling
    }
    
	[Header("Mother Star Sounds")]
    [SerializeField] private AudioClip soundBirth;
    [SerializeField] private AudioClip soundChildBack;
    [SerializeField] private AudioClip soundChildCall;

    public  Transform ringContainer;
	private MotherStarStatus       status;
    private float                  nextBornTime;
    private float                  elapsedBornTime;
    private float                  childerenCallTime;
    /// <summary>
    /// Slots still free for births. Born decrements it, and only GetBackChild increments it, so a
    /// child destroyed by the game does not give its slot back.
    /// </summary>
    private int                    availableChildSlot = 3;
    private const int              maxChildCount = 3;
    private List<MotherChildStar>  childeren;
    private Animator               anim;
    private bool                   isActionsEnable = true;

	protected override void Awake()
	{
        base.Awake();
        
        childeren = new List<MotherChildStar>(maxChildCount);
        anim = GetComponent<Animator>();
        
        // The first birth comes 10 to 18 s after the star wakes.
        SetNextBornTime(10, 18);
	}

	protected override void UpdateLogic(float delta)
	{
        base.UpdateLogic(delta);

        // No births or calls run while frozen, during a tutorial or after Detach.
        if (_coreStatus != Star.StarStatus.Frozen && isActionsEnable)
        {
            switch (status)
            {
                case MotherStarStatus.Normal:
                    if (availableChildSlot > 0 && childeren.Count < maxChildCount)
                    {
                        elapsedBornTime += delta;
                        if (elapsedBornTime >= nextBornTime)
                        {
                            Born();

                            // Children follow each other 0.5 to 0.75 s apart until the slots run
                            // out, after which the star waits 15 to 25 s before calling them.
                            if (availableChildSlot > 0)
                            {
                                SetNextBornTime(0.5f, 0.75f);
                            }
                            else
                            {
                                status           = MotherStarStatus.WaitingForCall;
                                childerenCallTime = UnityEngine.Random.Range(15.0f, 25.0f);
                            }
                        }
                    }
                    break;
                case MotherStarStatus.WaitingForCall:
                {
                    childerenCallTime -= delta;
                    if (childerenCallTime < 0)
                    {
                        StartChilderenCall();
                    }
                    break;
                }
                case MotherStarStatus.Calling:
                {
                    for (int i = 0; i < childeren.Count; ++i)
                    {
                        MotherChildStar child = childeren[i];
                        // A child is retrieved once it is flying back and the mother's position is
                        // within the child's radius of it.
                        if (child.status == MotherChildStar.MotherChildStarStatus.GoingBack && 
                            Vector3.Distance(_position, child.position) < child.radius)
                        {
                            GetBackChild(child);
                        }
                    }
                    
                    break;
                }
            }
        }
	}

    private void Born()
    {
        // born a star which is star dinary config except its type/position
        CStar cfg         = new CStar();
        cfg.CopyFrom(starCfg);
        cfg.type          = Star.enType.MotherChild;
        cfg.bornPosition  = _position;
        cfg.moveAngleType = MoveAngleType.Fixed;
        // The child starts moving opposite to the mother's velocity: a velocity of (0, 1), at 90
        // degrees, gives a heading of -90.
        cfg.moveAngle     = Mathf.Atan2(_velocity.y, _velocity.x) * Mathf.Rad2Deg - 180;

        MotherChildStar child = _gameController.starCtrl.AddStar(cfg) as MotherChildStar;
        AddChild(child);

        --availableChildSlot;
        
        // Layer -1 with normalized time 0 restarts the Born animation from its start, even if it
        // is already playing.
        anim.Play("Born", -1, 0);

        _soundManager.Play(soundBirth, 1);
    }

    private void StartChilderenCall()
    {
        // Guarded so a call that is already starting or in progress is not restarted.
        if (status != MotherStarStatus.StartCalling && status != MotherStarStatus.Calling)
        {
            status = MotherStarStatus.StartCalling;
            ringContainer.gameObject.SetActive(true);

            anim.Play("Child Call Start");
            
            _soundManager.Play(soundChildCall, 1);
        }
    }
    
    private void StopChilderenCall()
    {
        anim.Play("Child Call End");
    }
    
    // called by animation event
    private void PlayRingAnimation()
    {
        // Plays every InnerRingAnimation directly under ringContainer; each child transform there
        // is expected to carry one.
        foreach (Transform t in ringContainer)
        {
            t.GetComponent<InnerRingAnimation>().Play();
        }
    }
    
    private void StopRingAnimation()
    {
        foreach (Transform t in ringContainer)
        {
            t.GetComponent<InnerRingAnimation>().Stop(false);
        }
    }
    
    // called by animation event
    private void OnChilderenCallStartAnimDidFinish()
    {
        // If no child is left when the start animation ends, nothing is called and the status
        // stays StartCalling.
        if (childeren.Count > 0)
        {
            CallAllChilderen();
        }
    }
    
    // called by animation event
    private void OnChilderenCallStopAnimDidFinish()
    {
        // Runs when the call-end animation finishes: the rings are hidden, the last-child flag is
        // reset, and a new birth is scheduled 10 to 18 s ahead if any slot is free.
        status = MotherStarStatus.Normal;
        ringContainer.gameObject.SetActive(false);
        anim.SetBool("isLastChildBack", false);

        if (availableChildSlot > 0)
        {
            SetNextBornTime(10, 18);
        }
    }

    private void CallAllChilderen()
    {
        status = MotherStarStatus.Calling;

        float delay = 0;
        // Children leave in list order 0.5 s apart: with three children the delays are 0, 0.5 and
        // 1.0 s.
        foreach (var child in childeren)
        {
            child.GoBack(delay);
            delay += 0.5f;
        }
    }
    
    private void GetBackChild(MotherChildStar child)
    {
        ++availableChildSlot;
        RemoveChild(child);
        // The child is unlinked first, so the controller removes a star that no longer points back
        // to this mother.
        _gameController.starCtrl.RemoveStar(child);
        
        anim.Play("Child Back", -1, 0);
        if (childeren.Count == 0)
        {
            // Tells the animator that the retrieved child was the last one in the list.
            anim.SetBool("isLastChildBack", true);
        }

        _soundManager.Play(soundChildBack, 1);
    }
    
    private void AddChild(MotherChildStar child)
    {
        child.mother = this;
        childeren.Add(child);
    }
    
    private void RemoveChild(MotherChildStar child)
    {
        child.mother = null;
        childeren.Remove(child);
    }

    private void SetNextBornTime(float min, float max)
    {
        nextBornTime   = UnityEngine.Random.Range(min, max);
        elapsedBornTime = 0;
    }

    public void ChildDestroyed(MotherChildStar child)
    {
        RemoveChild(child);
        
        // When the last child dies while the star is waiting, it goes back to Normal; if the last
        // one dies while a call is starting or running, the NoChilderen trigger is fired instead.
        if (childeren.Count == 0 && status == MotherStarStatus.WaitingForCall)
        {
            status = MotherStarStatus.Normal;
        }
        else if (childeren.Count == 0)
        {
            if (status == MotherStarStatus.StartCalling || status == MotherStarStatus.Calling)
            {
                anim.SetTrigger("NoChilderen");
            }
        }
    }
    
    public override void Detach()
    {
        base.Detach();
        
        isActionsEnable = false;
        // Each child clears its mother before any Destroy it performs, so its PrepareForDestroy
        // has no mother to report to and this list is not changed during the loop.
        foreach (MotherChildStar child in childeren)
        {
            child.MotherDetached();
        }
    }
    
    private void OnTutorialStart(string tutorialName)
    {
        isActionsEnable = false;
    }
    
    private void OnTutorialComplete(string tutorialName)
    {
        isActionsEnable = true;
    }
    
    protected override void PrepareForDestroy(bool triggeredByGame)
    {
        // Only game-triggered destruction is passed on to the children.
        if (triggeredByGame)
        {
            foreach (MotherChildStar child in childeren)
            {
                child.MotherDestroyed();
            }
        }

        base.PrepareForDestroy(triggeredByGame);
    }

	#region Event

    void OnEnable()
    {
        // These subscriptions last while the star is enabled. UnregisterEvents runs from both
        // OnDisable and OnDestroy, and removing a handler that is not subscribed does nothing.
        EventManager.OnTutorialStart    += OnTutorialStart;
        EventManager.OnTutorialComplete += OnTutorialComplete;
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    protected override void OnDestroy()
    {
        UnregisterEvents();
    }

    void UnregisterEvents()
    {
        EventManager.OnTutorialStart    -= OnTutorialStart;
        EventManager.OnTutorialComplete -= OnTutorialComplete;
    }

	#endregion
}
