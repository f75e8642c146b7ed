/*
 * Moves a star, or a power-up carrier of some other type, around a playfield and handles the ways
 * it can leave play. UpdateLogic splits each frame into substeps. Each substep either follows a
 * path or calls GetFreeMovementPositionAndVelocity, which resolves the boundary shape first and
 * then obstacles. _coreStatus controls which of Freeze, Kick and the change animation may act.
 * Detach stops motion, tells the star controller and notifies every registered StarAddOn. Explode,
 * Slice, Kick and ChangeTo are the exits, and each one either detaches the star or removes it
 * through the controller.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using miraTo;
using GameLogic;
using Vectrosity;
using PigeonCoopToolkit.Effects.Trails;

public class Star : MoveableObject
{
	/// <summary>
	/// Slice reads this type to pick a reward: Score adds to the star count, while TimeScale, Bomb
	/// and Shield throw a bonus. Every other value gives nothing on slice.
	/// </summary>
	public enum enType
	{
		None = 0,
		[HeaderAttribute("普通(Standard)")]
		Standard = 1,
		[HeaderAttribute("快速(Fast)")]
		Fast = 2,
		[HeaderAttribute("大(Big)")]
		Big = 3,
		[HeaderAttribute("气旋(Ghost)")]
		Ghost = 4,
		
		[HeaderAttribute("不再使用")]
		Doom = 5,
		
		[HeaderAttribute("星星(Star)")]
		Score = 6,
		[HeaderAttribute("时间(Mother)")]
		TimeScale = 7,
		[HeaderAttribute("爆炸(Bamboo)")]
		Bomb = 8,
		
		[HeaderAttribute("护盾(Saw)")]
		Shield = 9,

		[HeaderAttribute("Boss")]
		Boss = 10,
		
		[HeaderAttribute("不再使用")]
		MotherChild = 100,
		[HeaderAttribute("不再使用")]
		CometChild = 101,
		[HeaderAttribute("不再使用")]
		DoomChild = 102
	}
	
	/// <summary>
	/// Freeze and PlayChangeOutAnim act only from Normal. Kick uses Kicked to make sure it runs
	/// once.
	/// </summary>
	public enum StarStatus
	{
		Normal,
		Frozen,
		Kicked,
		Changing,
	};
	
	/// <summary>
	/// Number of substeps in each logic update; for example, a delta of 0.05 gives five steps of
	/// 0.01.
	/// </summary>
	protected const int COLLIDE_ITERATION = 5;
	
	public Star.enType type
	{
		get
		{
			return starCfg.type;
		}
	}
	
	protected StarStatus _coreStatus;
	public StarStatus coreStatus
	{
		get
		{
			return _coreStatus;
		}
	}
	
	protected float _radius;
	public float radius
	{
		get { return _radius; }
		set { _radius = value; }
	}
	
	public virtual float radiusForSlice
	{
		get
		{
			return _radius;
		}
	}
	
	/// <summary>
	/// Tested by IsCollideWithSegment. UpdateSizes and SetHitRadiusMultiplier keep it at _radius
	/// times _hitRadiusMultiplier, but the setter below writes it directly.
	/// </summary>
	protected float _hitRadius;
	public float hitRadius
	{
		get { return _hitRadius; }
		set { _hitRadius = value; }
	}
	
	[Header("--------------Star Settings--------------")][Space(10)]
	[SerializeField][Header("是否可切割")]
	protected bool _sliceable = false;
	public bool sliceable
	{
		get { return _sliceable; }
	}
	
	[SerializeField][Header("是否可爆炸")]
	protected bool _explodable = true;
	public bool explodable
	{
		get { return _explodable; }
	}
	
	[SerializeField][Header("是否可冻结")]
	protected bool _freezable = true;
	public bool freezable
	{
		get { return _freezable; }
	}
	
	[SerializeField][Header("是否可变竹子")]
	protected bool _changableToBamboo = true;
	public bool changableToBamboo
	{
		get { return _changableToBamboo; }
	}
	
	[SerializeField][Header("是否可碰撞")]
	protected bool _collidableWithObstacle = true;
	public bool collidableWithObstacle
	{
		get { return _collidableWithObstacle; }
	}
	
	[SerializeField][Header("切割 Settings")]
	protected ShatterToolkit.ShatterTool shatter = null;
	[SerializeField]
	protected ShatterToolkit.ShatterTool ropeShatter = null;

	
	/// <summary>
	/// Set once by Detach and never cleared, so the detach steps run only once.
	/// </summary>
	protected bool _isDetached = false;
	public bool isDetached
	{
		get
		{
			return _isDetached;
		}
	}
	
    protected float _hitRadiusMultiplier = 1.0f;
    protected float _scale = 1.0f;
    
	/// <summary>
	/// A closed rectangle whose fifth point repeats the first. It is used in place of the boundary
	/// shape when the star is unbinded.
	/// </summary>
	private ShapePoint[] _screenBound;
	
	[SerializeField][Space(10)]
	protected Vector3 _iceBlockSize = Vector3.one;
	
	[SerializeField]
	protected Vector3 _iceBlockOffset = Vector3.zero;
	
	[NonSerialized]
	public CStar starCfg;
	public override void SetCfg(CShapeObject _cfg)
	{
		base.SetCfg(_cfg);
		
		starCfg = (CStar)_cfg;
	}
	
	protected override void Awake()
	{
		base.Awake();
		// Stores the model's scale before any SetScale call, so every later scale multiplies this
		// base value and scales do not compound.
		_originalModelScale = _parts[0].transform.localScale;
	}
	
	/// <summary>
	/// Runs the base setup first, then applies the scale so that the radii exist before any
	/// collision test.
	/// </summary>
	public virtual void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 bornPosition, float bornAngle, float moveAngle, MoveableRotateType rotateType, float rotateSpeed, float moveSpeed, PathData pathData, bool unbinded, bool changing, float scale)
	{		
		Init(controller, shape, parent, bornPosition, bornAngle, moveAngle, rotateType, rotateSpeed, moveSpeed, pathData, unbinded);
		
		SetScale(scale);
		
		if (unbinded)
		{
			_collidableWithObstacle = false;
			// Unbinded stars bounce off the visible screen at their depth, bottom raised by 0.5, as death rings do.
			Camera cam = GameController.cameraPerspective;
			// The distance along z from the camera to the star. Giving it to ViewportToWorldPoint
			// returns the screen corners at the star's depth.
			float z = transform.position.z - cam.transform.position.z;
			Vector3 size = cam.ViewportToWorldPoint(new Vector3(1f, 1f, z)) - cam.ViewportToWorldPoint(new Vector3(0f, 0f, z));
			float w = size.x * 0.5f, h = size.y * 0.5f;
			_screenBound = new ShapePoint[] { new ShapePoint(-w, h, ShapePointType.Normal, 0), new ShapePoint(w, h, ShapePointType.Normal, 1),
				new ShapePoint(w, -h + 0.5f, ShapePointType.Normal, 2), new ShapePoint(-w, -h + 0.5f, ShapePointType.Normal, 3), new ShapePoint(-w, h, ShapePointType.Normal, 4) };
		}
		
		if (changing)
		{
			PlayChangeOutAnim();
		}
	}
	
	/// <summary>
	/// Does nothing when the scale is unchanged; _scale starts at 1, so a first call with 1 leaves
	/// the model as it is. With a scale of 2, the model becomes twice its original scale, the
	/// shadow's x and y double, and the radii are recomputed.
	/// </summary>
	public virtual void SetScale(float scale)
	{
		if (this._scale != scale)
		{
			this._scale = scale;

			_parts[0].transform.localScale = _originalModelScale * scale;
			
			if (shadow != null)
			{
				shadow.transform.localScale = new Vector3(shadowScale.x * scale, shadowScale.y * scale, 1);
			}
		
			UpdateSizes();
			
			// The depth is taken again from GetShapeOnZ once the new sizes are in place.
			_position.z = GetShapeOnZ();
		}
	}
	
	protected Vector3 _originalModelScale;
	
	/// <summary>
	/// For example, a radius of 0.5 with a multiplier of 1.2 gives a hit radius of 0.6. The
	/// multiplier is stored so that UpdateSizes can reapply it.
	/// </summary>
	public virtual void SetHitRadiusMultiplier(float multiplier)
	{
		_hitRadiusMultiplier = multiplier;
		_hitRadius = _radius * multiplier;
	}
		
	/// <summary>
	/// Path movement runs COLLIDE_ITERATION path steps. Free movement writes each substep's result
	/// straight back into _position and _velocity, so every step starts where the previous one
	/// ended.
	/// </summary>
	protected override void UpdateLogic(float delta) 
	{
		if (_isMoving) 
		{
			int iteration = COLLIDE_ITERATION;
			float timeStep = delta / (float)iteration;
			
			if (path != null)
			{			
				for (int i = 1; i <= COLLIDE_ITERATION; i++)
				{
					UpdatePositionByPath(timeStep, false);
				}
			}
			else
			{			
                Vector3 oPosition = _position;

				for (int i = 1; i <= iteration; i++)
				{
                    bool fEdge;
					// Obstacle pushes are followed by a second shape pass only on the last
					// substep.
					GetFreeMovementPositionAndVelocity(timeStep, (i == iteration), out _position, out _velocity, out fEdge);
				}

				// Rotation uses the whole frame's displacement from the starting position, not any
				// single substep.
				UpdateFreeMovementRotation(delta, _position - oPosition, 1.0f);
            }
        }
    }

    /// <summary>
    /// Predicts the next position from the current velocity with z unchanged. It then resolves the
    /// boundary shape, then obstacles on that result. When an obstacle moves the star and
    /// overrideShapeCollision is set, the shape is checked once more so the push cannot leave it
    /// outside. isCollideEdge reports only contact with the shape; an obstacle hit alone leaves it
    /// false.
    /// </summary>
    public void GetFreeMovementPositionAndVelocity(float delta, bool overrideShapeCollision, out Vector3 retPos, out Vector3 newVelocity, out bool isCollideEdge)
    {
        Vector3 oPos = new Vector3(_position.x + _velocity.x * delta, _position.y + _velocity.y * delta, _position.z);
        bool fCollideWithShape = false;
        bool fCollideWithObstacle = false;

        //判断跟图形是否碰撞
        fCollideWithShape = CollideWithShape(oPos, out retPos, out newVelocity);

        //判断跟障碍物是否碰撞
        if (_collidableWithObstacle && IsCollideWithObstacle(retPos, out retPos, out newVelocity) && overrideShapeCollision)
        {
            fCollideWithObstacle = CollideWithShape(retPos, out retPos, out newVelocity);
        }

        isCollideEdge = fCollideWithShape || fCollideWithObstacle;
    }

    /// <summary>
    /// A zero offset means no overlap. Otherwise the offset is subtracted from the position, and
    /// _velocity is reflected about the line perpendicular to the offset.
    /// </summary>
    private bool IsCollideWithObstacle(Vector3 oPos, out Vector3 retPos, out Vector3 newVelocity)
    {
        retPos = oPos;
        Vector2 retPosOffset = GetObstacleIntersectionVector(oPos);

        if (retPosOffset.x != 0 || retPosOffset.y != 0)
        {
            retPos.x -= retPosOffset.x;
            retPos.y -= retPosOffset.y;

            newVelocity = iMath.ReflectVector(_velocity, iMath.GetVectorPerpendicular(retPosOffset));

            return true;
        }
        else
        {
            retPos.x = oPos.x;
            retPos.y = oPos.y;
            
            newVelocity = _velocity;

            return false;
        }
    }

    /// <summary>
    /// Tests the hit radius, not the bounce radius, at the current position, and returns the
    /// contact point in world space.
    /// </summary>
    public bool IsCollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint)
    {
        Vector2 collidePoint2;

        if (iMath.CircleCollidesSegment(_position, _hitRadius, point1, point2, out collidePoint2))
        {
            collidePoint = ConvertLocalPointToWorldPoint(collidePoint2);
            return true;
        }
        else
        {
            collidePoint = Vector3.zero;
            return false;
        }
    }
    
    /// <summary>
    /// Bouncing uses _radius against the screen rectangle when unbinded, otherwise against the
    /// boundary shape's points.
    /// </summary>
    protected override Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
	{
		Vector2 retPosOffset = Vector2.zero;
		float t = 0;
		
		iMath.CircleSegmentIntersectionVector(_unbinded ? _screenBound : _boundaryShape.shapePoints, true, position, _radius, ref t, ref retPosOffset);

		return retPosOffset;
	}

    /// <summary>
    /// Every test adds into the same t and offset, so the result combines all overlaps. Iron edges
    /// and obstacles count only when flagged obstacleForObject. Every flamethrower's hit points and
    /// every electric pod circle are always tested. A zero result means the star is clear.
    /// </summary>
    protected Vector2 GetObstacleIntersectionVector(Vector2 position)
    {
        List<IronEdge> ironEdges = _gameController.ironCtrl.ironEdges;
        List<Obstacle_Normal> obstacles = _gameController.obsCtrl.obstacles;
        List<Flamethrower> flamethrowers = _gameController.flameCtrl.flamethrowers;
        List<Star> stars = _gameController.starCtrl.stars;

        Vector2 retPosOffset = Vector2.zero;
        float t = 0;

        foreach (IronEdge ironEdge in ironEdges)
        {
            if (ironEdge.obstacleForObject)
            {
                iMath.CircleSegmentIntersectionVector(ironEdge.shape.shapePoints, false, position, _radius, ref t, ref retPosOffset);
            }
        }

        foreach (Obstacle_Normal obj in obstacles)
        {
            if (obj.obstacleForObject)
            {
                iMath.CircleSegmentIntersectionVector(obj.shape.shapePoints, false, position, _radius, ref t, ref retPosOffset);
            }
        }

        foreach (Flamethrower ftr in flamethrowers)
        {
            iMath.CircleSegmentIntersectionVector2(ftr.GetHitPoints(), false, position, _radius, ref t, ref retPosOffset);
        }

        foreach (var podInfo in _gameController.podCtrl.electricPods)
        {
            iMath.CircleCollidesCircle(podInfo.position, podInfo._radius, position, _radius, _velocity, ref t, ref retPosOffset);
        }

        return retPosOffset;
    }
    
	/// <summary>
	/// Detach runs before Destroy, so the controller and add-ons hear of the detach first.
	/// </summary>
	public virtual void Explode()
	{
		GameObject go = Singleton<GameLogicMgr>.Instance.res.GetPrefab("Star Explosion");
		if (go != null)
		{
			// The effect is placed in the boundary shape's effect container at the star's local
			// position, with a random z rotation.
			Transform fx = GameObject.Instantiate(go).transform;
			fx.parent = _boundaryShape.fxContainer;
			fx.localPosition = position;
			fx.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0.0f, 360.0f));
		}
		
		GameHelper.Game.Shake(0.125f, 0.75f, true);
		_soundManager.Play("Star Explode");
		
		Detach();
		Destroy();
	}
	
	public virtual void Freeze()
	{
		// Freezes for a random duration between 10 and 20.
		Freeze(UnityEngine.Random.Range(10.0f, 20.0f));
	}
	
	/// <summary>
	/// Acts only from Normal, so freezing a frozen, kicked or changing star does nothing. The ice
	/// block's offset and size scale with the star; at scale 2 both are doubled.
	/// </summary>
	public virtual void Freeze(float duration)
	{
        if (_coreStatus == StarStatus.Normal)
		{	
			GameRes gameRes = Singleton<GameLogicMgr>.Instance.res;
			
			_coreStatus = StarStatus.Frozen;
			GameObject.Instantiate(gameRes.GetPrefab("Ice Block")).GetComponent<PowerUpIceBlock>().Init(this, duration, _iceBlockOffset * _scale, _iceBlockSize * _scale);
            
            if (shadow != null)
            {
                shadow.SetActive(false);
            }
        }
	}
	
	/// <summary>
	/// Acts only when Frozen, so it cannot undo a Kicked or Changing state.
	/// </summary>
	public virtual void OnFreezeDidFinish()
	{
		if (_coreStatus == StarStatus.Frozen)
		{
			_coreStatus = StarStatus.Normal;
			
            if (shadow != null)
            {
                shadow.SetActive(true);
            }
        }
	}
	
	/// <summary>
	/// A star of the given type takes this star's place and heading and grows in with the change animation;
	/// this star leaves the game.
	/// </summary>
	public virtual void ChangeTo(Star.enType type)
	{
		CStar cfg = new CStar();
		cfg.CopyFrom(starCfg);
		cfg.type = type;
		cfg.bornPosition = _position;
		cfg.bornAngle = _rotationAngle;
		cfg.moveAngleType = MoveAngleType.Fixed;
		// The heading is rebuilt from the velocity; for example, a velocity of (0, 2) gives 90
		// degrees, and the Fixed angle type keeps that heading.
		cfg.moveAngle = Mathf.Atan2(_velocity.y, _velocity.x) * Mathf.Rad2Deg;
		// AddStar may return null, and in that case no animation plays, but this star is still
		// removed.
		Star star = _gameController.starCtrl.AddStar(cfg);
		if (star != null)
		{
			star.PlayChangeOutAnim();
		}
		_soundManager.Play("Slice_Bamboo");
		_gameController.starCtrl.RemoveStar(this);
	}

	/// <summary>
	/// Moves a Normal star into Changing, restarts the inner core speed factor from 0 and halves
	/// the transform scale. OnChangeOutAnimDidFinish sets the status back to Normal whatever it is.
	/// </summary>
	private void PlayChangeOutAnim()
	{
		if (_coreStatus == StarStatus.Normal)
		{
			_coreStatus = StarStatus.Changing;
			_innerCoreSpeedFactor = 0;
			_SetInnerCoreSpeedFactor(1, 2);
			transform.localScale = Vector3.one * 0.5f;
		}
	}
	
	public void OnChangeOutAnimDidFinish()
	{
		_coreStatus = StarStatus.Normal;
	}
	
	/// <summary>
	/// Tweens each part's material colour over the given time, under the game's tween id.
	/// </summary>
	public virtual void SetColor(Color color, float time)
	{
		foreach (var part in _parts)
		{
			HOTween.To(part.GetComponent<Renderer>().material, time, new TweenParms().IntId(Config.tweenIdGame).Prop("color", color).UpdateType(UpdateType.Update));
		}
	}
	
	public void Slice(Plane[] slicePlane){
		Slice(slicePlane, Vector3.zero, Vector3.zero);
	}
	
	/// <summary>
	/// Static, so all stars share it: slicing many stars together plays the slice sound at most
	/// once every 0.1 seconds.
	/// </summary>
	protected static float lastSlashSoundPlayTime = 0;
	/// <summary>
	/// Shows a 2D effect at the star's position converted to UI space. It shatters the rope once
	/// and the body with three cuts, gives the pieces a fixed upward force, removes the star and
	/// then pays the reward for its type.
	/// </summary>
	public virtual void Slice(Plane[] slicePlane, Vector3 baseSliceForce, Vector3 baseSliceTorque)
	{
        var uiLogic = UIMgr.Get(UUID.Game);
        // The transform's origin in world space; both the effect and the shatter use it.
        Vector3 screenPoint = transform.localToWorldMatrix.MultiplyPoint(Vector3.zero);
        Vector3 targetUIPoint = uiLogic.World2UI(screenPoint);
        Transform trans = EffectTools.new2DEffect("xing_qie");
        if(trans != null)
        {
            trans.position = targetUIPoint;
            ParticleDestroyer pd = ParticleDestroyer.Get(trans.gameObject);
            pd.lifetime = 0.50f;
            pd.Run();

            trans.GetComponent<ParticleSystem>().Play();
        }
        
		// Both the shatter pieces and any thrown bonus receive this same force.
		Vector3 force = new Vector3(0, 5, 0);
		Vector3 torque = new Vector3(0, 0, 0);

		if (ropeShatter != null)
		{
			ShatteredObjectPiece piece = ropeShatter.gameObject.AddComponent<ShatteredObjectPiece>();
			piece.force = force;
			piece.torque = torque;
			
			ropeShatter.Cuts = 1;
			ropeShatter.Shatter(screenPoint);
		}
        
		ShatteredObjectPiece _piece = shatter.gameObject.AddComponent<ShatteredObjectPiece>();
		_piece.force = force;
		_piece.torque = torque;
        
		shatter.GenerationLimit = 3;
		shatter.Cuts = 3;
		
		shatter.Shatter(screenPoint);
		
		_gameController.starCtrl.RemoveStar(this);
		
        switch (starCfg.type)
        {
            case enType.Score:
                {
                    Singleton<GameLogicMgr>.Instance.game.scoreKeeper.AddNumStar();
                    UIMgr.Get(UUID.Game).Call("Update_Reward_Star", new object[] { Singleton<GameLogicMgr>.Instance.game.scoreKeeper.numStars, targetUIPoint });
                }
                break;
            case enType.TimeScale:
                {
                    GameHelper.Game.ThrowBonus(BonusType.Buddha, screenPoint, force);
                }
                break;
            case enType.Bomb:
                {
                    GameHelper.Game.ThrowBonus(BonusType.Bomb, screenPoint, force);
                }
                break;
            case enType.Shield:
                {
                    GameHelper.Game.ThrowBonus(BonusType.Shield, screenPoint, force);
                }
                break;
        }
        
        float now = Time.time;
        if (now - lastSlashSoundPlayTime > 0.1f)
        {
			_soundManager.Play("Slice_Bamboo");
			lastSlashSoundPlayTime = now;
		}
	}
	
	/// <summary>
	/// Runs once. Part 0 stands for the whole star object and gets the exact force and torque; each
	/// other part is unparented and gets them scaled by a random 1 to 1.25. Every moved object gets
	/// a Rigidbody if it lacks one, plus a Remover pointing at its model.
	/// </summary>
	public virtual void Kick(Vector3 force, Vector3 torque)
	{
        if (_coreStatus != StarStatus.Kicked)
        {
            _coreStatus = StarStatus.Kicked;

            Detach();

            if (shadow != null)
            {
                shadow.SetActive(false);
            }

            GameObject model = null;
            for (int i = 0; i < _parts.Length; i++)
            {
                model = _parts[i];

                GameObject part;
                Vector3 forcePart;
                Vector3 torquePart;
                if (i > 0)
                {
                    part = model;

                    forcePart = force * UnityEngine.Random.Range(1.0f, 1.25f);
                    torquePart = torque * UnityEngine.Random.Range(1.0f, 1.25f);
                }
                else
                {
                    part = gameObject;

                    forcePart = force;
                    torquePart = torque;
                }

                part.transform.parent = null;

                part.AddComponent<Remover>().model = model;

                Rigidbody rigidbody = part.GetComponent<Rigidbody>();
                if (rigidbody == null)
                {
                    rigidbody = part.AddComponent<Rigidbody>();
                }
                rigidbody.AddForce(forcePart, ForceMode.Impulse);
                rigidbody.AddTorque(torquePart, ForceMode.Impulse);
            }

            this.enabled = false;
        }
    }
	
	/// <summary>
	/// Stops motion, tells the star controller and notifies each add-on so it can disable itself.
	/// </summary>
	public virtual void Detach()
	{
		if (!_isDetached)
		{
			_isDetached = true;
			_isMoving = false;
			
			_gameController.starCtrl.DetachObject(this);
			
			if (addOns != null)
			{
				addOns.ForEach((a) => {
					a.OnStarDetached();
				});
			}
		}
	}
	
	/// <summary>
	/// Created on the first AddAddOn, so RemoveAddOn expects that at least one add-on has already
	/// registered.
	/// </summary>
	List<StarAddOn> addOns;
	public void AddAddOn(StarAddOn addOn)
	{
		if (addOns == null)
			addOns = new List<StarAddOn>();
		
		addOns.Add(addOn);
	}
	
	public void RemoveAddOn(StarAddOn addOn)
	{
		addOns.Remove(addOn);
	}
	
	/// <summary>
	/// The radius is half the larger side of the size; a size of (1.2, 0.8) gives 0.6, and the hit
	/// radius then follows the multiplier. In debug mode the circles are drawn again to match.
	/// </summary>
	public override void UpdateSizes()
	{
        base.UpdateSizes();

		Vector2 halfSize = _size / 2;
		_radius = Mathf.Max(halfSize.x, halfSize.y);
        _hitRadius = _radius * _hitRadiusMultiplier;
        
        if (_isDebugMode)
        {
            RemoveDebugCircle();

            DrawDebugCircle(_radius);
        }
    }
    
    /// <summary>
    /// Removes the debug lines along with the star so they do not stay in the line manager.
    /// </summary>
    protected override void PrepareForDestroy(bool triggeredByGame)
    {
        base.PrepareForDestroy(triggeredByGame);

        RemoveDebugCircle();
    }
    
	protected bool _isDebugMode = false;
    /// <summary>
    /// Setting the property goes through DebugMode, so the lines are drawn or removed to match.
    /// </summary>
    public bool isDebugMode
	{
		get
		{
			return _isDebugMode;
		}
		set 
		{
			DebugMode(value);
		}
	}
	
	public void DebugMode(bool enable)
	{
		if (_isDebugMode != enable)
		{
            if (enable)
            {
                DrawDebugCircle(_radius);
            }
            else
            {
                RemoveDebugCircle();
            }
		
			_isDebugMode = enable;
		}
	}
	
	VectorLine _debugCircle = null;
	VectorLine _debugCenter = null;
	VectorLine _debugHitRadius = null;
	/// <summary>
	/// Skips stars with no parent and stars whose hit radius equals their radius. The three lines
	/// are built once; the hit-radius circle keeps its first size. The green circle is redrawn each
	/// time, scaled by the mean of the x and y local scale, so a radius of 0.5 at scale 0.5 draws
	/// 0.25.
	/// </summary>
	private void DrawDebugCircle(float radius)
	{	
		if (transform.parent == null || _radius == _hitRadius)
			return;
		
		if (_debugCircle == null)
		{
			Material debugLineMaterial = Singleton<GameLogicMgr>.Instance.res.GetMaterial("DebugLine");
			
			_debugCircle = new VectorLine("_debug", new Vector3[32], Color.green, debugLineMaterial, Screen.width / 450f, LineType.Continuous);
			Transform tr = _debugCircle.vectorObject.transform;
			tr.parent = this.transform;
			tr.localPosition = Vector3.zero;
			_debugCircle.layer = gameObject.layer;
			
			_debugCenter = new VectorLine("_debug_center", new Vector3[9], Color.red, debugLineMaterial, Screen.width / 100f, LineType.Continuous);
			_debugCenter.vectorObject.transform.parent = tr;
			_debugCenter.vectorObject.transform.localPosition = Vector3.zero;
			_debugCenter.layer = _debugCircle.layer;
			_debugCenter.MakeCircle(Vector3.zero, 0.03f);
			_debugCenter.Draw3DAuto();
			
			_debugHitRadius = new VectorLine("_debug_hit", new Vector3[32], Color.red, debugLineMaterial, Screen.width / 350f, LineType.Continuous);
			_debugHitRadius.vectorObject.transform.parent = tr;
			_debugHitRadius.vectorObject.transform.localPosition = Vector3.zero;
			_debugHitRadius.layer = _debugCircle.layer;
			_debugHitRadius.MakeCircle(Vector3.zero, _hitRadius);
			_debugHitRadius.Draw3DAuto();
		}
        
        Vector3 lScale = transform.localScale;
        _debugCircle.MakeCircle(Vector3.zero, radius * ((lScale.x + lScale.y) * 0.5f));
        
		_debugCircle.Draw3DAuto();
	}

	/// <summary>
	/// Clears the fields so that the next DrawDebugCircle builds fresh lines.
	/// </summary>
	void RemoveDebugCircle()
	{
		if (_debugCircle != null)
		{
			VectorLine.lineManager.RemoveLine(_debugCircle);
		}
		
		if (_debugCenter != null)
		{
			VectorLine.lineManager.RemoveLine(_debugCenter);
		}
		
		if (_debugHitRadius != null)
		{
			VectorLine.lineManager.RemoveLine(_debugHitRadius);
		}
		
		_debugCircle = null;
		_debugCenter = null;
		_debugHitRadius = null;
	}
}

/// <summary>
/// A component tied to one star. Init registers it, Detach unregisters it and destroys the
/// component, and the star's Detach disables it through OnStarDetached.
/// </summary>
public class StarAddOn : MonoBehaviour
{
	protected Star star;
	
	public void Init(Star aStar)
	{
		this.star = aStar;
		star.AddAddOn(this);
	}
	
	public virtual void Detach()
	{
		star.RemoveAddOn(this);
		Destroy(this);
	}
	
	public virtual void OnStarDetached()
	{
		this.enabled = false;
	}
}
