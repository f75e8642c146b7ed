/*
 * Drives a sliceable obstacle in the game world: it is set up from a mesh or explicit points,
 * moved along a path or freely, and, when on a path, kept from pushing through stars that move
 * freely. Each logic tick first moves the obstacle and then advances its timed action mode, which
 * switches it visible or invisible, or burning or not. Slicing, kicking and thunderbolt
 * destruction change the shared ObstacleShape, and every path that ends the obstacle's active life
 * goes through Detach. Tweens run the create, blink, color and fire effects, and the dragon breath
 * event pauses fire mode for a set time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameLogic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using miraTo;
using UnityEngine;

public class BaseObstacle : MoveableObject
{
	public enum ObstacleStatus
	{
		Normal,
		Kicked
	}

	private enum ActionModeChangeStatus
	{
		None,
		WillOn,
		WillOff
	}

	/// <summary>
	/// Number of substeps a path update is split into; the path update loops write the same 5 as a
	/// literal.
	/// </summary>
	protected const int COLLIDE_ITERATION = 5;

	/// <summary>
	/// Becomes Kicked at most once, so a second Kick does nothing.
	/// </summary>
	protected BaseObstacle.ObstacleStatus _status;

	protected ObstacleShape _shape;

	private Material shapeMaterial;

	private bool isBlinking;

	private float _glow;

	/// <summary>
	/// Target color of the blink; SetGlow blends the current color toward it.
	/// </summary>
	private Color glowColor = new Color(0.52f, 0.945f, 0.094f);

	private ObstacleShape.enType _type;

	[Header("General Settings")]
	public bool obstacleForObject = true;

	public bool obstacleForBlade = true;

	private Color _color = Color.white;

	private LevelObjectActionSettings.ActionMode _actionMode;

	private BaseObstacle.ActionModeChangeStatus _actionModeChangeStatus;

	/// <summary>
	/// Seconds left before a scheduled WillOn or WillOff settles the mode flag.
	/// </summary>
	private float _actionModeStatusChangeTime;

	private float _actionModeInterval;

	private float _actionModeDelay;

	private float _actionModeTime;

	private bool _isInvisible;

	private bool _isBurning;

	private Color defaultColor = Color.white;

	private Color fireColor = new Color(0.9333f, 0.835f, 0.274f);

	private bool _isDragonBreathActive;

	private bool _isBurningWhenDragonBreathActived;

	private float _dragonBreathBreakTime;

	/// <summary>
	/// Public so HOTween can tween it by name in SetTextureFireAmount; NonSerialized keeps it out
	/// of the inspector and saved data.
	/// </summary>
	[NonSerialized]
	public float _fireAmount;

	[Header("Fire Settings")]
	public Material fireMaterial;

	public GameObject fireAnimPrefab;

	private Material fireMaterialInstance;

	private FireObstacleAnimation fireAnim;

	public Vector3 fireAnimOffset = new Vector3(0f, 0f, 0.1f);

	private List<Star> stars;

	private const float _collideRadius = 0.1f;

	private Tweener[] createTweeners;

	public BaseObstacle.ObstacleStatus status
	{
		get
		{
			return this._status;
		}
	}

	public ObstacleShape shape
	{
		get
		{
			return this._shape;
		}
	}

	public float shapeAreaPercentage
	{
		get
		{
			return this._shape.areaPercentage;
		}
	}

	public float collideRadius
	{
		get
		{
			return 0.1f;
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

	/// <summary>
	/// Tweened by name ("glow") in StartBlink and StopBlink; the setter does nothing when the value
	/// is unchanged.
	/// </summary>
	public float glow
	{
		get
		{
			return this._glow;
		}
		set
		{
			if (this._glow != value)
			{
				this.SetGlow(value);
			}
		}
	}

	/// <summary>
	/// Tweened by name ("color") in SetColor(Color, float); the setter ignores equal values.
	/// </summary>
	public Color color
	{
		get
		{
			return this._color;
		}
		set
		{
			if (this._color != value)
			{
				this.SetColor(value);
			}
		}
	}

	public ObstacleShape.enType type
	{
		get
		{
			return this._type;
		}
		set
		{
			this._type = value;
		}
	}

	/// <summary>
	/// Derives the collision outline, prepares the shape and then calls the base Init. If a first
	/// part with a mesh exists, its bounds are scaled by the part's localScale into a rectangle of
	/// four corners, and the given shapePoints are ignored. For example, bounds (-1,-1)..(1,1) at
	/// scale 1 give (-1,-1),(-1,1),(1,1),(1,-1). A Pushpin insets every side by 0.2, giving
	/// (-0.8,-0.8)..(0.8,0.8). The part's parent becomes the container for the shape mesh.
	/// </summary>
	public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 bornPosition, float bornAngle, float moveAngle, MoveableRotateType rotateType, float rotateSpeed, float moveSpeed, PathData pathData, bool unbinded, Vector3[] shapePoints, ObstacleShape.enType type)
	{
		Transform transform = base.transform;
		if (this._parts != null && this._parts.Length > 0 && this._parts[0] != null)
		{
			MeshFilter component = this._parts[0].GetComponent<MeshFilter>();
			Transform transform2 = this._parts[0].transform;
			transform = transform2.parent;
			Vector3 localScale = transform2.localScale;
			Bounds bounds = component.mesh.bounds;
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			min.x *= localScale.x;
			min.y *= localScale.y;
			max.x *= localScale.x;
			max.y *= localScale.y;
			shapePoints = new Vector3[]
			{
				new Vector2(min.x, min.y),
				new Vector2(min.x, max.y),
				new Vector2(max.x, max.y),
				new Vector2(max.x, min.y)
			};
			// The source part only supplies the outline and is hidden; the shape mesh stands in
			// for it.
			Utility.CustomSetActive(this._parts[0], false);
			this.type = type;
			if (type == ObstacleShape.enType.Pushpin)
			{
				float d = 0.2f;
				shapePoints = new Vector3[]
				{
					new Vector2(min.x + d, min.y + d),
					new Vector2(min.x + d, max.y - d),
					new Vector2(max.x - d, max.y - d),
					new Vector2(max.x - d, min.y + d)
				};
			}
		}
		// Counts as moving when it has a non-empty path, or when it has a rotate type and a
		// positive rotation speed.
		this._isMoving = ((pathData != null && pathData.points != null && pathData.points.Count > 0) || (rotateType != MoveableRotateType.None && this._rotationSpeed > 0f));
		this._rotationAngle = bornAngle;
		if (unbinded)
		{
			this.obstacleForObject = false;
		}
		this._shape = base.GetComponent<ObstacleShape>();
		this._shape.Init(shapePoints, bornPosition, bornAngle);
		this._shape.shape.gameObject.layer = shape.gameObject.layer;
		// Only true when a first part supplied the container; the mesh then moves under that
		// part's parent.
		if (transform != base.transform)
		{
			this._shape.shape.transform.SetParent(transform, false);
			if (type == ObstacleShape.enType.Pushpin)
			{
				base.transform.localScale = new Vector3(2f, 2f, 0f);
			}
		}
		// From here on the shape mesh is the only part, so Kick throws this object.
		this._parts = new GameObject[]
		{
			this._shape.shape.gameObject
		};
		this.shapeMaterial = this._shape.meshRenderer.material;
		this.UpdateSizes();
		if (controller != null)
		{
			this.stars = controller.starCtrl.stars;
		}
		this.Init(controller, shape, parent, bornPosition, bornAngle, moveAngle, rotateType, rotateSpeed, moveSpeed, pathData, unbinded);
	}

	/// <summary>
	/// Path movement checks stars only when obstacleForObject is set; without a path the obstacle
	/// moves freely. The action mode advances on every tick, even when the obstacle is not moving.
	/// </summary>
	protected override void UpdateLogic(float delta)
	{
		if (this._isMoving)
		{
			if (this.path != null)
			{
				if (this.obstacleForObject)
				{
					this.UpdateObstaclePathLogicWithCollide(delta);
				}
				else
				{
					this.UpdateObstaclePathLogicWithoutCollide(delta);
				}
			}
			else
			{
				this.UpdateFreeMovementRotation(delta, Vector3.zero, 1f);
			}
		}
		this.UpdateObstacleActionMode(delta);
	}

	protected override void UpdateFreeMovementRotation(float delta, Vector3 positionDiff, float speedFactor = 1f)
	{
		base.UpdateFreeMovementRotation(delta, positionDiff, speedFactor);
		// Keeps the collision points in step with the transform after each free move.
		this._shape.UpdateShapePointsByPositionAndAngle(this._position, this._rotationAngle);
	}

	private void UpdateObstaclePathLogicWithoutCollide(float delta)
	{
		// Splits the frame into five equal substeps; a delta of 0.1 gives five steps of 0.02.
		float delta2 = delta / 5f;
		for (int i = 1; i <= 5; i++)
		{
			this.UpdatePositionByPath(delta2, false);
		}
	}

	/// <summary>
	/// Moves along the path in five substeps, checking after each one every star without a path.
	/// When a star's circle touches the outline and its predicted next free position would also
	/// touch it, the obstacle tries to back off. It first reverses direction for up to three
	/// full-delta steps. If that fails, it restores its saved path state and tries its own
	/// direction for up to three steps. If both fail, it goes back to where it was. After any such
	/// resolution the remaining substeps are skipped.
	/// </summary>
	private void UpdateObstaclePathLogicWithCollide(float delta)
	{
		bool flag = false;
		ShapePoint[] array = this._shape.shapePoints;
		float delta2 = delta / 5f;
		for (int i = 1; i <= 5; i++)
		{
			this.UpdatePositionByPath(delta2, false);
			using (List<Star>.Enumerator enumerator = this.stars.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Star star = enumerator.Current;
					if (!star.hasPath)
					{
						Vector3 position = star.position;
						float radius = star.radius;
						if (iMath.CircleCollidesSegments(array, position, radius))
						{
							bool flag2;
							Vector3 a;
							Vector3 vector;
							star.GetFreeMovementPositionAndVelocity(delta2, true, out a, out vector, out flag2);
							// The predicted position is checked only when the out flag is set, so
							// a star whose prediction is flagged off does not trigger a push-back.
							if (flag2 && iMath.CircleCollidesSegments(array, a, radius))
							{
								bool flag3 = false;
								Vector3 position2 = this._position;
								float rotationAngle = this._rotationAngle;
								float timeOnPath = this.timeOnPath;
								float positionOnPath = this.positionOnPath;
								Direction direction = this.directionOnPath;
								// Flips the direction; any value other than Reverse becomes
								// Reverse.
								this.directionOnPath = ((this.directionOnPath != Direction.Reverse) ? Direction.Reverse : Direction.Forward);
								for (int j = 0; j < 3; j++)
								{
									this.UpdatePositionByPath(delta, true);
									// Checks against the star's position from before the
									// prediction, so success means the obstacle itself has moved
									// clear of the star.
									if (!iMath.CircleCollidesSegments(array, position, radius))
									{
										flag3 = true;
										break;
									}
								}
								// The reverse attempt failed: restore time, position on path,
								// direction and pose before trying forward.
								if (!flag3)
								{
									this.timeOnPath = timeOnPath;
									this.positionOnPath = positionOnPath;
									this.directionOnPath = direction;
									this.UpdatePositionAndRotation(position2, rotationAngle);
									for (int k = 0; k < 3; k++)
									{
										this.UpdatePositionByPath(delta, true);
										if (!iMath.CircleCollidesSegments(array, position, radius))
										{
											flag3 = true;
											break;
										}
									}
								}
								// Neither direction cleared the star, so the obstacle stays where
								// it was at this substep.
								if (!flag3)
								{
									this.UpdatePositionAndRotation(position2, rotationAngle);
									this.timeOnPath = timeOnPath;
									this.positionOnPath = positionOnPath;
									this.directionOnPath = direction;
								}
								flag = true;
								break;
							}
						}
					}
				}
			}
			if (flag)
			{
				break;
			}
		}
	}

	protected override void UpdatePositionAndRotation(Vector3 newPosition, float angle)
	{
		base.UpdatePositionAndRotation(newPosition, angle);
		// Every move through the base also moves the collision points, so path and collision
		// checks see the same pose.
		this._shape.UpdateShapePointsByPositionAndAngle(newPosition, angle);
	}

	protected override Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
	{
		Vector2 zero = Vector2.zero;
		float b = 0f;
		// Tests a circle of collideRadius (0.1) at the given position against the boundary
		// outline; returns zero when they do not intersect.
		if (iMath.CircleSegmentIntersectionVector(this._boundaryShape.shapePoints, true, position, 0.1f, ref b, ref zero))
		{
			return zero;
		}
		return Vector2.zero;
	}

	/// <summary>
	/// Walks the closed polygon edge by edge, wrapping the last point back to the first through
	/// (i+1)%num, and returns the first edge that hits the shape.
	/// </summary>
	private bool GetShapeIntersection(ShapePoint[] points, out IntersectionPoint intersection)
	{
		int num = points.Length;
		for (int i = 0; i < num; i++)
		{
			ShapePoint shapePoint = points[i];
			ShapePoint shapePoint2 = points[(i + 1) % num];
			if (this._shape.GetSegmentIntersectionPoint(new Vector2(shapePoint.x, shapePoint.y), new Vector2(shapePoint2.x, shapePoint2.y), out intersection))
			{
				return true;
			}
		}
		intersection = IntersectionPoint.zero;
		return false;
	}

	/// <summary>
	/// Turns the obstacle into physics debris once. It detaches from the game, disables this
	/// component (which unregisters the event handler) and unparents each part. The first entry
	/// uses the root object with the exact force and torque. Later entries get each value scaled by
	/// a random factor from 1 to 1.25. A Rigidbody is added when missing, and each object gets a
	/// Remover for the shape model.
	/// </summary>
	public virtual void Kick(Vector3 force, Vector3 torque)
	{
		if (this._status != BaseObstacle.ObstacleStatus.Kicked)
		{
			this._status = BaseObstacle.ObstacleStatus.Kicked;
			this.Detach();
			base.enabled = false;
			GameObject gameObject = null;
			GameObject gameObject2 = null;
			for (int i = 0; i < this.parts.Length; i++)
			{
				gameObject = this.parts[i];
				Vector3 b;
				Vector3 b2;
				if (i > 0)
				{
					gameObject2 = gameObject;
					b = force * UnityEngine.Random.Range(1f, 1.25f);
					b2 = torque * UnityEngine.Random.Range(1f, 1.25f);
				}
				else
				{
					gameObject2 = base.gameObject;
					b = force;
					b2 = torque;
				}
				gameObject2.transform.parent = null;
				Rigidbody rigidbody = gameObject2.GetComponent<Rigidbody>();
				if (rigidbody == null)
				{
					rigidbody = gameObject2.AddComponent<Rigidbody>();
				}
				rigidbody.AddForce(b, ForceMode.Impulse);
				rigidbody.AddTorque(b2, ForceMode.Impulse);
				gameObject2.AddComponent<Remover>().model = this._shape.shape;
			}
		}
	}

	/// <summary>
	/// Stops movement and timed modes and hands the object to the game to detach; Kick and
	/// DestroyByThunderbolt both start here.
	/// </summary>
	public virtual void Detach()
	{
		this._isMoving = false;
		this.StopActions();
		GameHelper.Game.DetachObject(this);
	}

	/// <summary>
	/// Runs only when no create animation is running. The root scales from 1.35 and the material
	/// color fades from cyan to its current value over 0.2s, and the color tween's completion ends
	/// the animation.
	/// </summary>
	public void ShowWithElectricityAnim()
	{
		if (this.createTweeners == null)
		{
			this.ShowElectricityAnim();
			this.createTweeners = new Tweener[2];
			this.createTweeners[0] = HOTween.From(base.transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(1.35f, 1.35f, 1.35f)).Ease(EaseType.EaseOutSine));
			this.createTweeners[1] = HOTween.From(this._shape.meshRenderer.material, 0.2f, new TweenParms().Prop("color", new Color(0.149f, 0.972f, 1f, 1f)).OnComplete(new TweenDelegate.TweenCallback(this.OnCreateAnimDidFinish)));
		}
	}

	private void OnCreateAnimDidFinish()
	{
		// Clearing the array lets StopCreateAnimation skip the reset and allows the animation to
		// play again.
		this.createTweeners = null;
		GameHelper.Game.Shake(0.1f, 0.15f, false, 0f, false);
	}

	/// <summary>
	/// Kills the create tweens early and snaps scale to one and color to white, so a slice or
	/// detach in mid-animation never leaves the obstacle half-scaled.
	/// </summary>
	private void StopCreateAnimation()
	{
		if (this.createTweeners != null)
		{
			foreach (Tweener t in this.createTweeners)
			{
				HOTween.Kill(t);
			}
			this.createTweeners = null;
			base.transform.localScale = Vector3.one;
			this._shape.meshRenderer.material.color = Color.white;
		}
	}

	/// <summary>
	/// Slices the shape along the line through point1 and point2. On success it hides a removed
	/// piece while the obstacle is invisible, recomputes bounds and ends any create animation.
	/// </summary>
	public virtual bool Slice(Vector2 point1, Vector2 point2, ShapePoint[] shapePoints, bool isRemovedShapePoints, out RemovedObstacle removedObstacle)
	{
		bool flag = this._shape.Slice(point1, point2, shapePoints, isRemovedShapePoints, out removedObstacle);
		if (flag)
		{
			if (removedObstacle != null && this._isInvisible)
			{
				removedObstacle.shape.SetActive(false);
			}
			this.UpdateSizes();
			this.StopCreateAnimation();
		}
		return flag;
	}

	public bool Slice(Vector2 point1, Vector2 point2, Plane[] slicePlanes, ShapePoint[] removedShapePoints, out GameObject removedShape)
	{
		bool flag = this._shape.Slice(point1, point2, slicePlanes, removedShapePoints, out removedShape);
		if (flag)
		{
			this.UpdateSizes();
			this.StopCreateAnimation();
		}
		return flag;
	}

	/// <summary>
	/// Reads size and center from the shape mesh bounds. The pivot is, per axis, (center + size/2)
	/// / size: center (0.5,0) and size (2,2) give (0.75, 0.5). A flat mesh (z size 0) gets z 0,
	/// which avoids a division by zero.
	/// </summary>
	public override void UpdateSizes()
	{
		if (this._shape == null)
		{
			return;
		}
		this._size = this._shape.meshFilter.mesh.bounds.size;
		this._center = this._shape.meshFilter.mesh.bounds.center;
		if (this.size.z == 0f)
		{
			this._pivot = new Vector3((this._center.x + this._size.x * 0.5f) / this._size.x, (this._center.y + this._size.y * 0.5f) / this._size.y, 0f);
		}
		else
		{
			this._pivot = new Vector3((this._center.x + this._size.x * 0.5f) / this._size.x, (this._center.y + this._size.y * 0.5f) / this._size.y, (this._center.z + this._size.z * 0.5f) / this._size.z);
		}
	}

	/// <summary>
	/// Starts an endless yoyo of glow between 0.5 and 1 over 0.7s under the game tween id.
	/// isBlinking stops SetColor from overwriting the glow.
	/// </summary>
	public void StartBlink()
	{
		this.isBlinking = true;
		this.glow = 0.5f;
		HOTween.To(this, 0.7f, new TweenParms().IntId(Config.tweenIdGame).Prop("glow", 1f).Loops(-1, LoopType.Yoyo));
	}

	/// <summary>
	/// Tweens glow to 0 over the given time; isBlinking is cleared only when that tween completes.
	/// </summary>
	public void StopBlink(float time = 0.5f)
	{
		HOTween.To(this, time, new TweenParms().IntId(Config.tweenIdGame).Prop("glow", 0f).OnComplete(new TweenDelegate.TweenCallback(this.OnBlinkDidFinish)));
	}

	private void OnBlinkDidFinish()
	{
		this.isBlinking = false;
	}

	private void SetGlow(float strength)
	{
		this._glow = strength;
		// Glow 0 shows the plain color, and glow 1 shows the full glowColor.
		this.shapeMaterial.color = Color.Lerp(this._color, this.glowColor, strength);
	}

	/// <summary>
	/// Detaches, fades the blink out quickly, fades the screen, prepares shattering and starts a
	/// timed sequence: the bolt appears after 0.25s and the shatter after another 0.25s.
	/// </summary>
	public void DestroyByThunderbolt()
	{
		this.Detach();
		this.StopBlink(0.2f);
		EventManager.FadeToBlack(0.4f, 0.1f, 0.15f);
		this._shape.InitShatterToolkit();
		base.StartCoroutine(this.PlayThunderboltAnimation(0.25f));
	}

	private IEnumerator PlayThunderboltAnimation(float delay)
	{
		// Waits in unscaled time, so the sequence keeps running even when the time scale is
		// changed.
		yield return base.StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		GameRes res = Singleton<GameLogicMgr>.Instance.res;
		Vector3 point = this.GetShapeWorldCenterPoint();
		Transform anim = (GameObject.Instantiate(res.GetPrefab("Thunderbolt Anim")) as GameObject).transform;
		// Setting parent keeps the world rotation, so the prefab's local rotation is saved and put
		// back under the effects container.
		Quaternion localRotation = anim.localRotation;
		anim.parent = this._boundaryShape.fxContainer;
		anim.position = point;
		anim.localRotation = localRotation;
		GameHelper.Game.Shake(0.075f, 0.75f, false, 0f, false);
		base.StartCoroutine(this.PlayShatterAnimation(0.25f, this._shape.meshFilter.mesh, point));
		yield break;
	}

	private IEnumerator PlayShatterAnimation(float delay, Mesh shapeMesh, Vector3 shapeCenterWorldPoint)
	{
		yield return base.StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		EventManager.FadeToWhite(0.1f, 0.1f);
		this.ShowSmokeAnim();
		int cuts = 3;
		// Moves the object 0.1 toward negative z before shattering.
		base.gameObject.transform.Translate(0f, 0f, -0.1f);
		SlicePiece piece = this._shape.shape.AddComponent<SlicePiece>();
		piece.force = new Vector3(-2f, 3f, -1f);
		piece.EnableRandomForce(new Vector3(2f, 6f, -3f));
		piece.torque = new Vector3(0f, 0f, 0f);
		piece.EnableRandomTorque(new Vector3(15f, 15f, 15f));
		this._shape.shatter.Cuts = cuts;
		this._shape.shatter.Shatter(shapeCenterWorldPoint);
		// With the shape cleared, UpdateSizes returns early from now on.
		this._shape = null;
		this.Destroy();
		yield break;
	}

	public bool GetSegmentIntersectionPoint(Vector2 point1, Vector2 point2, out IntersectionPoint intersection)
	{
		return this._shape.GetSegmentIntersectionPoint(point1, point2, out intersection);
	}

	/// <summary>
	/// Only the Fire and Invisible modes set up a timed cycle; any other mode leaves the current
	/// settings unchanged.
	/// </summary>
	public void SetObstacleSettings(LevelObjectActionSettings settings)
	{
		LevelObjectActionSettings.ActionMode actionMode = settings.actionMode;
		if (actionMode != LevelObjectActionSettings.ActionMode.Fire)
		{
			if (actionMode == LevelObjectActionSettings.ActionMode.Invisible)
			{
				this.SetInvisibleMode(settings.modeInterval, settings.modeDelay, settings.isModeOn);
			}
		}
		else
		{
			this.SetFireModeEnabled(settings.modeInterval, settings.modeDelay, settings.isModeOn);
		}
	}

	private void UpdateObstacleActionMode(float delta)
	{
		if (this._actionMode == LevelObjectActionSettings.ActionMode.Fire)
		{
			this.UpdateFireMode(delta);
		}
		else if (this._actionMode == LevelObjectActionSettings.ActionMode.Invisible)
		{
			this.UpdateInvisibleMode(delta);
		}
	}

	private void SetInvisibleMode(float interval, float delay, bool isOn)
	{
		this._actionMode = LevelObjectActionSettings.ActionMode.Invisible;
		this._actionModeInterval = interval;
		this._actionModeDelay = delay;
		this._actionModeChangeStatus = BaseObstacle.ActionModeChangeStatus.None;
		this.SetInvisible(isOn);
	}

	private void SetInvisible(bool invisible)
	{
		if (this._isInvisible != invisible)
		{
			this._isInvisible = invisible;
			this._shape.shape.gameObject.SetActive(!invisible);
			EventManager.ObjectActionVisibilityChanged(this, !invisible);
		}
	}

	/// <summary>
	/// Counts down the start delay, then toggles visibility each time the accumulated time reaches
	/// the interval. With interval 2 and delay 1, the first toggle comes about three seconds in,
	/// then every two seconds. The frame that uses up the delay adds nothing to the cycle time. An
	/// interval of 0 or less means no cycling.
	/// </summary>
	private void UpdateInvisibleMode(float delta)
	{
		if (this._actionModeInterval > 0f)
		{
			if (this._actionModeDelay > 0f)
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
						this._actionModeChangeStatus = BaseObstacle.ActionModeChangeStatus.WillOff;
						this._actionModeStatusChangeTime = 0.5f;
						this.SetInvisible(false);
					}
					else
					{
						this._actionModeChangeStatus = BaseObstacle.ActionModeChangeStatus.WillOn;
						this._actionModeStatusChangeTime = 0.75f;
						this.SetInvisible(true);
					}
					this._actionModeTime = 0f;
				}
			}
			// After a toggle, a short timer (0.5s off, 0.75s on) ends with the flag set to match
			// the scheduled change.
			if (this._actionModeChangeStatus != BaseObstacle.ActionModeChangeStatus.None)
			{
				this._actionModeStatusChangeTime -= delta;
				if (this._actionModeStatusChangeTime < 0f)
				{
					this._isInvisible = (this._actionModeChangeStatus == BaseObstacle.ActionModeChangeStatus.WillOn);
					this._actionModeChangeStatus = BaseObstacle.ActionModeChangeStatus.None;
				}
			}
		}
	}

	/// <summary>
	/// Switches to fire mode and, when both the fire material and the prefab are set, places the
	/// material in the slot of the last Top material type, or slot 1 if none. The flame animation
	/// is spawned under the root, and the fire is shown or hidden at once according to isOn.
	/// </summary>
	private void SetFireModeEnabled(float interval, float delay, bool isOn)
	{
		this._actionMode = LevelObjectActionSettings.ActionMode.Fire;
		this._actionModeInterval = interval;
		this._actionModeDelay = delay;
		this._isBurning = isOn;
		this._actionModeTime = 0f;
		this._actionModeChangeStatus = BaseObstacle.ActionModeChangeStatus.None;
		if (this.fireMaterial != null && this.fireAnimPrefab != null)
		{
			int num = 1;
			List<MeshCreator.MCMaterialType> materialTypes = this._shape.meshCreator.materialTypes;
			for (int i = 0; i < materialTypes.Count; i++)
			{
				if (materialTypes[i] == MeshCreator.MCMaterialType.Top)
				{
					num = i;
				}
			}
			Material[] materials = this._shape.meshRenderer.materials;
			materials[num] = this.fireMaterial;
			this._shape.meshRenderer.materials = materials;
			// Reads the slot back from the renderer so that later color and blend changes go to
			// the renderer's own material.
			this.fireMaterialInstance = this._shape.meshRenderer.materials[num];
			this.fireMaterialInstance.SetFloat("_Blend", UnityEngine.Random.Range(0f, 1f));
			Transform transform = (GameObject.Instantiate(this.fireAnimPrefab) as GameObject).transform;
			transform.parent = base.transform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			this.fireAnim = transform.GetComponent<FireObstacleAnimation>();
			this.fireAnim.Init(this._shape, this.fireAnimOffset);
			if (isOn)
			{
				this.ShowFire(0f);
			}
			else
			{
				this.HideFire(0f);
			}
		}
		else
		{
			UnityEngine.Debug.LogWarning("Fire Material and Fire Animastion is not setted!");
		}
	}

	private void OnFireEnabled()
	{
		this._isBurning = true;
	}

	private void ShowFire(float time = 0f)
	{
		this.fireAnim.Play();
		this.SetTextureFireAmount(1f, time);
		EventManager.ObjectActionFireStatusChanged(this, true);
	}

	private void HideFire(float time = 0f)
	{
		this.fireAnim.Stop(time);
		this.SetTextureFireAmount(0f, time);
		EventManager.ObjectActionFireStatusChanged(this, false);
	}

	/// <summary>
	/// With a positive time, tweens _fireAmount and pushes each step to the material; otherwise it
	/// applies the amount at once.
	/// </summary>
	private void SetTextureFireAmount(float amount, float time)
	{
		if (time > 0f)
		{
			HOTween.To(this, time, new TweenParms().Prop("_fireAmount", amount).OnUpdate(new TweenDelegate.TweenCallback(this.UpdateTextureFireAmount)));
		}
		else
		{
			this.SetTextureFireAmount(amount);
		}
	}

	private void SetTextureFireAmount(float amount)
	{
		this._fireAmount = amount;
		// Amount 0 gives the default color with blend 0, and 1 gives the fire color with blend 1;
		// 0.5 gives halfway on both.
		this.fireMaterialInstance.SetColor("_Color", Color.Lerp(this.defaultColor, this.fireColor, amount));
		this.fireMaterialInstance.SetFloat("_Blend", amount);
	}

	private void UpdateTextureFireAmount()
	{
		this.SetTextureFireAmount(this._fireAmount);
	}

	/// <summary>
	/// While dragon breath is active, the fire cycle pauses until the break time runs out. The fire
	/// then relights over 1s only if it was burning when the breath hit. Otherwise it runs the same
	/// delay and interval cycle as invisibility. Here _isBurning changes only when the 0.5s or
	/// 0.75s settle timer ends, not when the 1s visual fade starts.
	/// </summary>
	private void UpdateFireMode(float delta)
	{
		if (this._isDragonBreathActive)
		{
			this._dragonBreathBreakTime -= delta;
			if (this._dragonBreathBreakTime <= 0f)
			{
				this._dragonBreathBreakTime = 0f;
				this._isDragonBreathActive = false;
				if (this._isBurningWhenDragonBreathActived)
				{
					this._isBurning = true;
					this.ShowFire(1f);
				}
			}
		}
		else if (this._actionModeInterval > 0f)
		{
			if (this._actionModeDelay > 0f)
			{
				this._actionModeDelay -= delta;
			}
			else
			{
				this._actionModeTime += delta;
				if (this._actionModeTime >= this._actionModeInterval)
				{
					if (this._isBurning)
					{
						this._actionModeChangeStatus = BaseObstacle.ActionModeChangeStatus.WillOff;
						this._actionModeStatusChangeTime = 0.5f;
						this.HideFire(1f);
					}
					else
					{
						this._actionModeChangeStatus = BaseObstacle.ActionModeChangeStatus.WillOn;
						this._actionModeStatusChangeTime = 0.75f;
						this.ShowFire(1f);
					}
					this._actionModeTime = 0f;
				}
			}
			if (this._actionModeChangeStatus != BaseObstacle.ActionModeChangeStatus.None)
			{
				this._actionModeStatusChangeTime -= delta;
				if (this._actionModeStatusChangeTime < 0f)
				{
					this._isBurning = (this._actionModeChangeStatus == BaseObstacle.ActionModeChangeStatus.WillOn);
					this._actionModeChangeStatus = BaseObstacle.ActionModeChangeStatus.None;
				}
			}
		}
	}

	private void SetColor(Color color, float time)
	{
		if (time <= 0f)
		{
			this.SetColor(color);
		}
		else
		{
			// Tweens the color property linearly, so each step goes through the setter and
			// SetColor.
			HOTween.To(this, time, new TweenParms().Prop("color", color).Ease(EaseType.Linear));
		}
	}

	/// <summary>
	/// Always stores the color, but leaves the material alone while blinking so the glow blend
	/// keeps control of it.
	/// </summary>
	private void SetColor(Color color)
	{
		this._color = color;
		if (!this.isBlinking)
		{
			this.shapeMaterial.color = color;
		}
	}

	private void ShowSmokeAnim()
	{
		Transform transform = (GameObject.Instantiate(Singleton<GameLogicMgr>.Instance.res.GetPrefab("Obstacle Smoke")) as GameObject).transform;
		transform.parent = this._boundaryShape.fxContainer;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.GetComponent<ObstacleSmoke>().Play(this._shape);
	}

	private void ShowElectricityAnim()
	{
		Transform transform = (GameObject.Instantiate(Singleton<GameLogicMgr>.Instance.res.GetPrefab("Obstalce Electricity")) as GameObject).transform;
		transform.parent = this._boundaryShape.fxContainer;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.GetComponent<ObstacleElectricity>().Init(this._shape);
	}

	public Vector3 GetShapeWorldCenterPoint()
	{
		Matrix4x4 localToWorldMatrix = base.transform.localToWorldMatrix;
		// Bounds are in mesh space, so the root's local-to-world matrix maps their center into the
		// world.
		return localToWorldMatrix.MultiplyPoint(this._shape.meshFilter.mesh.bounds.center);
	}

	/// <summary>
	/// Ends the create animation and sets the action mode to None, so UpdateObstacleActionMode no
	/// longer cycles.
	/// </summary>
	private void StopActions()
	{
		this.StopCreateAnimation();
		this._actionMode = LevelObjectActionSettings.ActionMode.None;
	}

	/// <summary>
	/// Affects only obstacles in fire mode. It remembers whether the obstacle was burning, puts it
	/// out, resets the cycle time and any pending change, blows the flames toward the wind and
	/// fades the texture over 2s. UpdateFireMode relights it after the break time.
	/// </summary>
	private void OnDragonBreathPowerUpUsed(Direction windDirection)
	{
		if (this._actionMode == LevelObjectActionSettings.ActionMode.Fire)
		{
			this._isDragonBreathActive = true;
			this._dragonBreathBreakTime = BoosterController.dragonBreathObstacleFireBreakTime;
			this._actionModeTime = 0f;
			this._isBurningWhenDragonBreathActived = this._isBurning;
			this._isBurning = false;
			this._actionModeChangeStatus = BaseObstacle.ActionModeChangeStatus.None;
			this.fireAnim.Dissipate(windDirection);
			this.SetTextureFireAmount(0f, 2f);
			EventManager.ObjectActionFireStatusChanged(this, false);
		}
	}

	/// <summary>
	/// The handler is registered only while enabled, so a kicked obstacle no longer reacts to
	/// dragon breath.
	/// </summary>
	private void OnEnable()
	{
		this.RegisterEvents();
	}

	private void OnDisable()
	{
		this.UnregisterEvents();
	}

	protected override void OnDestroy()
	{
		this.UnregisterEvents();
	}

	protected virtual void RegisterEvents()
	{
		EventManager.OnDragonBreathPowerUpUsed += this.OnDragonBreathPowerUpUsed;
	}

	protected virtual void UnregisterEvents()
	{
		EventManager.OnDragonBreathPowerUpUsed -= this.OnDragonBreathPowerUpUsed;
	}
}
