/*
 * Runs a rectangular stick obstacle. Init builds a four-corner outline, and each logic update
 * moves the stick along a path or freely in five sub-steps with a collision check after each one.
 * Every position or angle change is copied into the ObstacleShape points. While moving, the stick
 * can also run an action mode: blinking the shape in and out, or lighting and putting out a fire
 * material and animation, which a dragon-breath event can pause for a while. Kick ends all of
 * this: it detaches the stick, disables the component and throws each part with a Rigidbody
 * impulse.
 */
using System;
using UnityEngine;

public class DeathStick:MoveableObject
{	
	// Life Circle

	public virtual void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float velocityAngle, float length, float rotationAngle, MoveableRotateType rotateType, float speed, PathData pathData = null)
	{
		this._moveSpeed = speed;

		// Corners go clockwise from the top-left of a rectangle centred on x = 0: x spans
		// ±length/2 and y runs from THICKNESS down to THICKNESS − HEIGHT; with length 2 that gives
		// (−1, 0.075), (1, 0.075), (1, −0.075), (−1, −0.075), all at z 0.0375.
		Vector3 point1 = new Vector3((float) (-length) * 0.5f, DeathStick.THICKNESS, 0.0375f);
		Vector3 point2 = new Vector3(point1.x + length, point1.y, point1.z);
		Vector3 point3 = new Vector3(point1.x + length, point1.y - DeathStick.HEIGHT, point1.z);
		Vector3 point4 = new Vector3(point1.x, point1.y - DeathStick.HEIGHT, point1.z);
		Vector3[] points = new Vector3[] { point1, point2, point3, point4 };

		// Init must run before any update, since movement, slicing and the invisible mode all go
		// through _shape.
		this._shape = this.GetComponent<ObstacleShape>();
		this._shape.Init(points, position, rotationAngle);

		this._parts = new GameObject[] { this._shape.shape.gameObject };
	}

	protected override void UpdateLogic(float delta)
	{
		if (this._isMoving)
		{
			// update position
			float unit = delta / 5f;

			// unit is one fifth of the frame; the path branch calls UpdatePositionByPath five
			// times so the steps add back up to delta, e.g. 0.02 s becomes five 0.004 s steps.
			if (this.path != null)
			{
				for (int i = 1; i <= 5; i++)				
					UpdatePositionByPath(unit, false);						
			}
			else
			{
				// free movement
				bool isCollideEdge;
				Vector3 previousPosition = this._position;
				// Each sub-step writes straight into _position and _velocity, so the next one
				// starts from the previous result; the literal 5 in unit must stay equal to
				// COLLIDE_ITERATION or the sub-steps stop summing to delta.
				for (int i = 1; i <= COLLIDE_ITERATION; i++)
				{
					GetFreeMovementPositionAndVelocity(unit, out this._position, out this._velocity, out isCollideEdge, i == COLLIDE_ITERATION);					
				}
					
				// Rotation is driven by the whole frame's displacement, measured from the position
				// saved before the sub-steps.
				this.UpdateFreeMovementRotation(delta, this._position - previousPosition);
			}

			// Action modes only advance while the stick is moving, so clearing _isMoving also
			// freezes their timers.
			this.UpdateObstacleActionMode(delta);
		}
	}

	protected override void UpdateFreeMovementRotation(float delta, Vector3 positionDiff, float speedFactor = 1)
	{		
		// The shape points are refreshed after the base call so they use the current _position and
		// _rotationAngle.
		base.UpdateFreeMovementRotation(delta, positionDiff, speedFactor);

		// update shape
		this._shape.UpdateShapePointsByPositionAndAngle(this._position, this._rotationAngle);
	}

	#region Free Movement

	public void GetFreeMovementPositionAndVelocity(float delta, out Vector3 newPosition, out Vector3 newVelocity, out bool isCollideEdge, bool applyCorrection)
	{		
		// Only x and y advance by velocity × delta; z is kept so the stick stays at its depth.
		Vector3 nowPosition = new Vector3(this._position.x + this._velocity.x * delta, this._position.y + this._velocity.y * delta, this._position.z);

		isCollideEdge = this.DSCollideWithShape(nowPosition, out newPosition, out newVelocity);
	}
		
	protected bool DSCollideWithShape(Vector3 position, out Vector3 newPosition, out Vector3 newVelocity)
	{				
		newPosition = position;

		Vector2 nudge = Vector2.zero;
		Vector2 intersectionVector = this.GetBoundaryShapeIntersectionVector(position, this._rotationAngle, out nudge);

		// A non-zero intersection vector counts as a hit: the position is pushed out by nudge and
		// the velocity is reflected using the perpendicular of that vector.
		if (intersectionVector.x != 0.0f || intersectionVector.y != 0.0f)
		{
			newPosition.x += nudge.x;
			newPosition.y += nudge.y;

			newVelocity = miraTo.iMath.ReflectVector(this._velocity, miraTo.iMath.GetVectorPerpendicular(intersectionVector));
			return true;
		}
		else
		{
			// With no hit the nudge is still added and the velocity is kept as it was.
			newPosition.x = position.x + nudge.x;
			newPosition.y = position.y + nudge.y;
			newVelocity = this._velocity;
			return false;
		}
	}

	protected Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle, out Vector2 nudge)
	{		
		Vector2 intersectionVector = Vector2.zero;
		nudge = Vector2.zero;

		miraTo.IntersectionPoint intersection;
		int shapePointIndex;
		this.GetShapeIntersection(this._screenBound, out intersection, out shapePointIndex);

		return intersectionVector;
	}

	private bool GetShapeIntersection(miraTo.ShapePoint[] points, out miraTo.IntersectionPoint intersection, out int shapePointIndex)
	{
		// Walks the polygon's edges as a closed loop: (i + 1) % length joins the last point back
		// to the first, so four points give edges 0–1, 1–2, 2–3 and 3–0.
		for (int i = 0, length = points.Length; i < length; i++)
		{
			miraTo.ShapePoint p1 = points[i];
			miraTo.ShapePoint p2 = points[(i + 1) % length];

			Vector2 point1 = new Vector2(p1.x, p1.y);
			Vector2 point2 = new Vector2(p2.x, p2.y);

			miraTo.IntersectionPoint p;
			if (this._shape.GetSegmentIntersectionPoint(point1, point2, out p))
			{
				// Stops at the first edge that meets the shape and reports the index of that
				// edge's starting point.
				shapePointIndex = i;
				intersection = p;
				return true;
			}
		}

		// An empty array skips the loop and ends here, with index −1 and a zero intersection.
		shapePointIndex = -1;
		intersection = miraTo.IntersectionPoint.zero;
		return false;
	}
  
	public bool IsCollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint)
	{
		miraTo.IntersectionPoint intersection;
		// On a hit, the shape's intersection point is passed through
		// ConvertLocalPointToWorldPoint. On a miss collidePoint is zero, so callers must check the
		// return value rather than the point.
		if (this._shape.GetSegmentIntersectionPoint(point1, point2, out intersection))
		{            
			collidePoint = this.ConvertLocalPointToWorldPoint(new Vector2(intersection.x, intersection.y));
			return true;
		}
		else
		{
			collidePoint = Vector3.zero;
			return false;
		}
	}

	#endregion

	// change transform

	protected override void UpdatePositionAndRotation(Vector3 newPosition, float angle)
	{
		base.UpdatePositionAndRotation(newPosition, angle);
		// Every transform change made through this override is copied into the shape's points, so
		// later intersection and slicing use the new pose.
		this._shape.UpdateShapePointsByPositionAndAngle(newPosition, angle);
	}

	// slice

	public virtual bool Slice(Vector2 point1, Vector2 point2, miraTo.ShapePoint[] shapePoints, bool isRemovedShapePoints, out RemovedObstacle removedObstacle)
	{
		bool ret = this._shape.Slice(point1, point2, shapePoints, isRemovedShapePoints, out removedObstacle);
		if(ret)
		{            
			// On an invisible stick the cut-off piece is hidden at once. UpdateSizes runs only
			// after a successful slice.
			if(removedObstacle != null && _isInvisible)				
				removedObstacle.shape.SetActive(false);

			this.UpdateSizes();
		}
		return ret;
	}

	#region Obstacle Action Mode

	public void SetObstacleSettings(LevelObjectActionSettings settings)
	{		
		LevelObjectActionSettings.ActionMode actionMode = settings.actionMode;
		// Only Fire and Invisible are handled; any other mode leaves the current action mode and
		// its timers untouched.
		if (actionMode != LevelObjectActionSettings.ActionMode.Fire)
		{
			if(actionMode == LevelObjectActionSettings.ActionMode.Invisible)
				this.SetInvisibleMode(settings.modeInterval, settings.modeDelay, settings.isModeOn);
		}
		else
			this.SetFireModeEnabled(settings.modeInterval, settings.modeDelay, settings.isModeOn);
	}

	void UpdateObstacleActionMode(float delta)
	{
		if (this._actionMode == LevelObjectActionSettings.ActionMode.Fire)
			this.UpdateFireMode(delta);
		else if (this._actionMode == LevelObjectActionSettings.ActionMode.Invisible)
			this.UpdateInvisibleMode(delta);
	}

	#region Invisiblity

	void SetInvisibleMode(float interval, float delay, bool isOn)
	{
		this._actionMode = LevelObjectActionSettings.ActionMode.Invisible;
		this._actionModeInterval = interval;
		this._actionModeDelay = delay;

		// Clears any pending change left from an earlier toggle.
		this._actionModeChangeStatus = ActionModeChangeStatus.None;
	
		this.SetInvisible(isOn);
	}
		
	void SetInvisible(bool invisible)
	{
		// Acts only on a real change, so repeated calls with the same value do nothing; hiding
		// deactivates the shape's GameObject.
		if (this._isInvisible != invisible)
		{			
			this._isInvisible = invisible;			

			// Change shape visibility
			this._shape.shape.gameObject.SetActive(!invisible);
		}
	}

	void UpdateInvisibleMode(float delta)
	{
		// An interval of zero or less turns the cycle off. The delay counts down first; after
		// that, time accumulates and the state flips every interval, e.g. delay 1 and interval 2
		// give the first flip about three seconds in.
		if (this._actionModeInterval > 0)
		{
			if (this._actionModeDelay > 0)
			{
				this._actionModeDelay -= delta;
			}
			else
			{
				this._actionModeTime += delta;
				if (this._actionModeTime >= this._actionModeInterval)
				{
					if (this._isInvisible)
					{
						// Visibility changes at once through SetInvisible; the status and its
						// countdown (0.5 s when showing, 0.75 s when hiding) only decide when
						// _isInvisible is written again below.
						this._actionModeChangeStatus = ActionModeChangeStatus.WillOff;
						this._actionModeStatusChangeTime = 0.5f;
						this.SetInvisible(false);
					}
					else
					{
						this._actionModeChangeStatus = ActionModeChangeStatus.WillOn;
						this._actionModeStatusChangeTime = 0.75f;
						this.SetInvisible(true);
					}
						
					// Time restarts at zero rather than subtracting the interval, so any overshoot
					// in that frame is dropped.
					this._actionModeTime = 0.0f;
				}
			}

			if (this._actionModeChangeStatus != ActionModeChangeStatus.None)
			{
				this._actionModeStatusChangeTime -= delta;
				if (this._actionModeStatusChangeTime < 0.0f)
				{
					// When the countdown passes zero the flag is taken from the pending status:
					// WillOn means invisible, WillOff visible.
					this._isInvisible = this._actionModeChangeStatus == ActionModeChangeStatus.WillOn;
					this._actionModeChangeStatus = ActionModeChangeStatus.None;
				}
			}
		}
	}

	#endregion

	#region Fire

	void SetFireModeEnabled(float interval, float delay, bool isOn)
	{
		this._actionMode = LevelObjectActionSettings.ActionMode.Fire;
		this._actionModeInterval = interval;
		this._actionModeDelay = delay;
		this._isBurning = isOn;
		this._actionModeTime = 0.0f;
		this._actionModeChangeStatus = ActionModeChangeStatus.None;

		// Without both assets only the mode fields above are set and a warning is logged; no
		// material or animation is created.
		if(this.fireMaterial != null && this.fireAnimPrefab != null)
		{
			if(this.fireMaterial != null && this.fireAnimPrefab != null)
			{				
				// effect
				int topIndex = 1;
				var types = this._shape.meshCreator.materialTypes;
				// Picks the last material slot tagged Top; if none is tagged, slot 1 is used.
				for(int i = 0; i<types.Count; i++)
				{
					if(types[i] == MeshCreator.MCMaterialType.Top)
						topIndex = i;
				}
			
				// Unity's materials getter returns a copy of the array, so the slot is changed on
				// that copy and the array is assigned back.
				var materials = this._shape.meshRenderer.materials;
				materials[topIndex] = fireMaterial;
				this._shape.meshRenderer.materials = materials;

				// Reads back the renderer's own instance, so later colour and blend changes apply
				// to this stick and not to the shared fireMaterial asset.
				this.fireMaterialInstance = this._shape.meshRenderer.materials[topIndex];
				this.fireMaterialInstance.SetFloat("_Blend", UnityEngine.Random.Range(0.0f, 1.0f));

				var fire = Transform.Instantiate(this.fireAnimPrefab).transform;
				fire.parent = this.transform;
				fire.localPosition = Vector3.zero;
				fire.localRotation = Quaternion.identity;
				this.fireAnim = fire.GetComponent<FireObstacleAnimation>();
				this.fireAnim.Init(this._shape, new Vector3(0, 0, 0.1f));

				// Shows or hides the fire at once to match the starting state, which also
				// announces it through EventManager.
				if(isOn)
					this.ShowFire();				
				else
					this.HideFire();

			}
		}
		else
			Debug.LogWarning("Fire Material and Fire Animastion is not setted!");
	}

	void OnFireEnabled()
	{
		this._isBurning = true;
	}

	void ShowFire(float time = 0.0f)
	{
		this.fireAnim.Play();
			
		this.SetTextureFireAmount(1.0f, time);

		// Every show or hide raises ObjectActionFireStatusChanged when the fade starts, not when
		// it ends.
		EventManager.ObjectActionFireStatusChanged(this, true);
	}

	void HideFire(float time = 0.0f)
	{
		this.fireAnim.Stop(time);
		
		this.SetTextureFireAmount(0.0f, time);

		EventManager.ObjectActionFireStatusChanged(this, false);
	}	

	void SetTextureFireAmount(float amount, float time)
	{		
		// A positive time tweens the _fireAmount field with HOTween, which finds the field by
		// name, so renaming it breaks the fade; OnUpdate pushes each step to the material. Zero or
		// less applies the amount at once.
		if (time > 0.0f)
		{
			var parms = new Holoville.HOTween.TweenParms();
			parms.Prop("_fireAmount", amount);
			parms.OnUpdate(this.UpdateTextureFireAmount);
			Holoville.HOTween.HOTween.To(this, time, parms);
		}
		else
			this.SetTextureFireAmount(amount);		
	}

	void SetTextureFireAmount(float amount)
	{
		this._fireAmount = amount;		
		// amount blends the colour from white to the fire yellow and sets _Blend to the same
		// value; at 0.5 the colour is about (0.967, 0.918, 0.637).
		this.fireMaterialInstance.SetColor("_Color", Color.Lerp(this.defaultColor, this.fireColor, amount));
		this.fireMaterialInstance.SetFloat("_Blend", amount);	
	}

	void UpdateTextureFireAmount()
	{
		this.SetTextureFireAmount(this._fireAmount);
	}

	void UpdateFireMode(float delta)
	{
		// While a dragon-breath break runs, the normal on/off cycle is paused. When the break
		// ends, the fire is relit over 1 s only if the stick was burning when the breath hit.
		if (this._isDragonBreathActive)
		{
			this._dragonBreathBreakTime -= delta;
			if (this._dragonBreathBreakTime <= 0.0f)
			{
				this._dragonBreathBreakTime = 0.0f;
				this._isDragonBreathActive = false;
				if (this._isBurningWhenDragonBreathActived)
				{
					this._isBurning = true;
					this.ShowFire(1f);
				}
			}						
		}
		else
		{
			if (this._actionModeInterval > 0)
			{
				if (this._actionModeDelay > 0)
				{
					this._actionModeDelay -= delta;
				}
				else
				{
					this._actionModeTime += delta;
					if (this._actionModeTime >= this._actionModeInterval)
					{
						// Fades take 1 s, but _isBurning lags behind them: it stays true for 0.5 s
						// after a hide starts and becomes true 0.75 s after a show starts, through
						// the pending status below.
						if (this._isBurning)
						{
							this._actionModeChangeStatus = ActionModeChangeStatus.WillOff;
							this._actionModeStatusChangeTime = 0.5f;
							this.HideFire(1f);
						}
						else
						{
							this._actionModeChangeStatus = ActionModeChangeStatus.WillOn;
							this._actionModeStatusChangeTime = 0.75f;
							this.ShowFire(1f);
						}

						this._actionModeTime = 0.0f;
					}
				}

				if (this._actionModeChangeStatus != ActionModeChangeStatus.None)
				{
					this._actionModeStatusChangeTime -= delta;
					if (this._actionModeStatusChangeTime < 0.0f)
					{
						this._isBurning = this._actionModeChangeStatus == ActionModeChangeStatus.WillOn;
						this._actionModeChangeStatus = ActionModeChangeStatus.None;
					}
				}
			}
		}
	}

	#endregion

	void StopActions()
	{
		// With mode None, UpdateObstacleActionMode runs neither cycle.
		this._actionMode = LevelObjectActionSettings.ActionMode.None;
	}

	#endregion

	// Handles the kick of the stick.
	
	public virtual void Kick(Vector3 force, Vector3 torque)
	{
		// The status guard makes a second kick do nothing.
		if (this._status != DeathStickStatus.Kicked)
		{
			this._status = DeathStickStatus.Kicked;
			this.Detach();

			// Disabling the component triggers OnDisable, which unsubscribes from the
			// dragon-breath event.
			this.enabled = false;
			
			// detach parts
			GameObject part = null;
			GameObject obstaclePart = null;
			for(int i = 0; i < this.parts.Length; i++)
			{
				part = this.parts[i];

				Vector3 partForce;
				Vector3 partTorque;

				// Index 0 is replaced by the stick's own GameObject and gets the exact force;
				// every later part is thrown with force and torque scaled by a random factor from
				// 1 to 1.25.
				if(i>0)
				{
					obstaclePart = part;
					partForce = force * UnityEngine.Random.Range(1.0f, 1.25f);
					partTorque = torque * UnityEngine.Random.Range(1.0f, 1.25f);
				}
				else
				{
					obstaclePart = this.gameObject;
					partForce = force;
					partTorque = torque;
				}

				// Each piece is unparented before its Rigidbody gets an impulse, and each gets a
				// Remover whose model is the shape's model.
				obstaclePart.transform.parent = null;
				Rigidbody rigidBodyComponent = obstaclePart.GetComponent<Rigidbody>();
				if(rigidBodyComponent == null)
					rigidBodyComponent = obstaclePart.AddComponent<Rigidbody>();
				rigidBodyComponent.AddForce(partForce, ForceMode.Impulse);
				rigidBodyComponent.AddTorque(partTorque, ForceMode.Impulse);
				obstaclePart.AddComponent<Remover>().model = this._shape.shape;
			}
		}
	}
		
	public void Detach()
	{
		// Movement and action modes stop before the stick controller is told to drop this stick.
		this._isMoving = false;
		this.StopActions();
		this._gameController.stickCtrl.DetachObject(this);
	}

	// Event Handler

	void OnDragonBreathPowerUpUsed(miraTo.Direction windDirection)
	{
		// Only a stick in fire mode reacts.
		if (this._actionMode == LevelObjectActionSettings.ActionMode.Fire)
		{
			this._isDragonBreathActive = true;
			this._dragonBreathBreakTime = BoosterController.dragonBreathObstacleFireBreakTime;
			this._actionModeTime = 0.0f;
			// if the stick is on fire, fire will dissapeared after a while
			this._isBurningWhenDragonBreathActived = this._isBurning;
			// Burning ends at once and any pending change is dropped, so UpdateFireMode spends the
			// break counting down and decides on relighting from the saved state.
			this._isBurning = false;
			this._actionModeChangeStatus = ActionModeChangeStatus.None;
			// fire animation
			this.fireAnim.Dissipate(windDirection);

			// The texture fades out over 2 s while the animation dissipates using the wind
			// direction.
			this.SetTextureFireAmount(0, 2f);
			EventManager.ObjectActionFireStatusChanged(this, false);
		}
	}

	#region Unity Function

	void OnEnable()
	{		
		// The subscription follows the enabled state; OnDestroy unsubscribes too, and removing a
		// handler that is not subscribed with -= does nothing.
		this.RegisterEvents();
	}

	void OnDisable()		
	{
		this.UnregisterEvents();
	}

	override protected void OnDestroy()		
	{
		this.UnregisterEvents();		
	}

	#endregion

	void RegisterEvents()
	{
		EventManager.OnDragonBreathPowerUpUsed += this.OnDragonBreathPowerUpUsed;
	}

	void UnregisterEvents()
	{
		EventManager.OnDragonBreathPowerUpUsed -= this.OnDragonBreathPowerUpUsed;
	}
		
	#region Constants

	protected const int COLLIDE_ITERATION = 5;  

	/// <summary>
	/// THICKNESS is half of HEIGHT, so the outline's top edge is at +0.075 and its bottom edge at
	/// −0.075, centred on the stick's y.
	/// </summary>
	protected const float HEIGHT = 0.15f;  
	protected const float THICKNESS = 0.075f;  
	#endregion


	float l = 0;

	#region Enum and Constants

	/// <summary>
	/// Marks a toggle whose flag (_isInvisible or _isBurning) is written only when
	/// _actionModeStatusChangeTime runs out.
	/// </summary>
	enum ActionModeChangeStatus
	{
		None,		
		WillOn,
		WillOff
 	}

	public enum DeathStickStatus
	{
		Normal,
		Kicked
	}

	#endregion

	#region Properties	

	public DeathStickStatus status
	{
		get
		{
			return this._status;
		}
	}

	public bool isBurning
	{
		get
		{
			return this._isBurning;
		}
	}

	public bool isInvisible
	{
		get
		{
			return this._isInvisible;
		}
	}

	public float shapeAreaPercentage
	{
		get
		{
			return this._shape.areaPercentage;
		}
	}

	public bool isDebugMode
    { 
		set
		{
        }
    }

	#endregion

	#region Fields

	private DeathStickStatus _status;
	private ObstacleShape _shape;

	// Bound Collision
	private miraTo.ShapePoint[] _screenBound;

	// Action Mode
	private LevelObjectActionSettings.ActionMode _actionMode;
	private ActionModeChangeStatus _actionModeChangeStatus;
	private float _actionModeStatusChangeTime;
	private float _actionModeInterval;
	private float _actionModeDelay;
	private float _actionModeTime;
	
	private bool _isInvisible;
	private bool _isBurning;
	private bool _isDragonBreathActive;
	/// <summary>
	/// Burning state saved when the dragon breath hit; it decides whether the fire is relit after
	/// the break.
	/// </summary>
	private bool _isBurningWhenDragonBreathActived;
	private float _dragonBreathBreakTime;	

	#region Texture Controlling - Fire

	/// <summary>
	/// Tweened by name from SetTextureFireAmount and read back on each tween update.
	/// </summary>
	[NonSerialized] public float _fireAmount = 0.0f;
	private Material fireMaterialInstance;
	private FireObstacleAnimation fireAnim;

	[Header("Fire Settings")]
	public Material fireMaterial;
	public GameObject fireAnimPrefab;

	private Color defaultColor = Color.white;
	private Color fireColor = new Color(0.9333f, 0.835f, 0.274f);	
	#endregion


	int lastCollidedPointIndex = -1;

	#endregion
}
