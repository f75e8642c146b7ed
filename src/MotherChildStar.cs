/*
 * Child star spawned by a MotherStar; it moves like a normal star until called back. Once called
 * it waits out its own delay, detaches and flies to its mother with rising speed, a blur that
 * fades in and an active trail. Its status goes from Normal to WaitingForGoingBack to GoingBack.
 * The mother clears the link through MotherDestroyed or MotherDetached, and the child reports its
 * own game-triggered destruction through mother.ChildDestroyed.
 */
using UnityEngine;
using miraTo;
using PigeonCoopToolkit.Effects.Trails;

public class MotherChildStar : Star
{
	[Header("Linked Objects")]
	public GameObject        blur;
	public SmoothTrail       trail;
	
	public enum MotherChildStarStatus
	{
		Normal,
        WaitingForGoingBack,
		GoingBack
	}
	
    private MotherChildStarStatus _status;
    /// <summary>
    /// Acceleration of the return flight, added to _moveSpeed per second of flight.
    /// </summary>
    private float                 goBackSpeed   = 40;
    private Material              blurMaterial;
    private float                 blurAlpha;
    private float                 goBackDelay;

    public MotherChildStarStatus  status        { get { return _status; } }
    
    [System.NonSerialized]
    public MotherStar             mother;
    
	protected override void Awake()
	{
        base.Awake();

        blurMaterial = blur.GetComponent<Renderer>().material;
	}
 
    protected override void UpdateLogic(float delta)
	{
        // While going back, the base movement is skipped and the position is steered toward the
        // mother's world position on each update.
        if (_status == MotherChildStarStatus.GoingBack && mother != null) // if current status is going back
        {
            Vector3 pos   = transform.position;
            Vector3 goal  = mother.transform.position;
            float distance = Vector3.Distance(pos, goal);
            _moveSpeed += goBackSpeed * delta;
            float speed    = _moveSpeed * delta;
            if (distance > speed)
            {
                // t is the fraction of the remaining distance covered this update: 10 units away
                // with a step of 0.5 gives t = 0.05, moving the child 0.5 toward the goal; a step
                // at least as long as the distance snaps it onto the goal.
                float t = speed / distance;
                _position = new Vector3(
                    pos.x + (goal.x - pos.x) * t,
                    pos.y + (goal.y - pos.y) * t,
                    pos.z + (goal.z - pos.z) * t);

                Vector3 zero = goal - pos; // delta pos
                // The rotation follows the direction to the mother, offset by 180 degrees.
                _rotation = Quaternion.Euler(0, 0, iMath.Angle2D(1,0, zero.x, zero.y) - 180);

		        if (blurAlpha < 1)
		        {
				    // The blur fades in at 5 alpha per second, so it is fully opaque after 0.2 s
				    // of flight.
				    blurAlpha += 5 * delta;
                    if (blurAlpha > 1) blurAlpha = 1;

					blurMaterial.color = new Color(1, 1, 1, blurAlpha);
		        }
            }
            else _position = goal;
	    }
	    else
	    {
            base.UpdateLogic(delta);

		    if (isActiveAndEnabled && _status == MotherChildStarStatus.WaitingForGoingBack)
		    {
			    // The countdown only runs while the component is active and enabled; when it drops
			    // below zero the child switches to flying back, shows the blur at alpha 0, starts
			    // the trail and detaches.
			    goBackDelay -= delta;
				if (goBackDelay < 0)
				{
				    _status = MotherChildStarStatus.GoingBack;

                    blur.SetActive(true);
                    blurMaterial.color = new Color(1, 1, 1, 0);
                    
                    trail.Emit = true;
                    
				    Detach();
			    }
            }
	    }
	}
    
	public void GoBack(float delay)
	{
        // Repeated calls while waiting or already flying are ignored, so the first delay given is
        // kept.
        if (_status != MotherChildStarStatus.GoingBack && 
            _status != MotherChildStarStatus.WaitingForGoingBack)
        {
            _status = MotherChildStarStatus.WaitingForGoingBack;
            goBackDelay = delay;
        }
	}
	
	public void MotherDestroyed()
	{
        DetachFromMother();
	}
    
	public void MotherDetached()
	{
        DetachFromMother();
	}
    
    private void DetachFromMother()
    {
        mother = null;
        // A child already flying back has no target once the mother is gone, so it is destroyed;
        // one still waiting returns to normal movement.
        if (_status == MotherChildStarStatus.GoingBack)
        {
            Destroy();
        }
        else if (_status == MotherChildStarStatus.WaitingForGoingBack)
        {
            _status = MotherChildStarStatus.Normal;
        }
    }

    protected override void PrepareForDestroy(bool triggeredByGame)
    {
        // Only game-triggered destruction is reported, so the mother can drop this child from its
        // list.
        if (triggeredByGame)
        {
            if (mother != null)
            {
                mother.ChildDestroyed(this);
            }
            mother = null;
        }

        base.PrepareForDestroy(triggeredByGame);
    }

}
