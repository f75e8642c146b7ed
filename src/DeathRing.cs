/*
 * Moves a ring obstacle in several collision sub-steps per frame and can cycle it between fire and
 * invisible states on a timer. Init builds a rectangle from the camera view at the ring's depth,
 * and GetBoundaryShapeIntersectionVector tests the ring's circle against that rectangle.
 * UpdateLogic integrates position and velocity, rotates by the frame's total displacement, then
 * advances whichever action mode SetObstacleSettings chose. The dragon-breath event pauses the
 * fire cycle for a fixed break and restores burning afterwards. Slice hands the mesh to
 * ShatterTool and Detach stops movement and actions and passes the ring to the ring controller.
 */
using UnityEngine;
using miraTo;
using Holoville.HOTween;
using ShatterToolkit;
using GameCore.UI;
using GameLogic;

public class DeathRing : MoveableObject
{
    /// <summary>
    /// Each frame's delta is split evenly across this many sub-steps, e.g. a 0.02 s frame becomes
    /// five 0.004 s steps.
    /// </summary>
    protected const int COLLIDE_ITERATION = 5;
    protected const float THICKNESS = 0.075f;
    public enum enType
    {
        e1,
        e2,
        e3,
        e4,
        e5,
    }

    /// <summary>
    /// Larger half-extent of _size, set in UpdateSizes; used as the circle radius for the
    /// screen-bound and segment tests.
    /// </summary>
    float _radius;
    /// <summary>
    /// Closed polygon centred on the origin: five points where the last repeats the first, so the
    /// intersection test and gizmo loop see four edges.
    /// </summary>
    miraTo.ShapePoint[] _screenBound;

    LevelObjectActionSettings.ActionMode _actionMode;
    /// <summary>
    /// Pending state change and its countdown; when the countdown drops below zero the mode's flag
    /// is set from this status.
    /// </summary>
    ActionModeChangeStatus _actionModeChangeStatus;
    float _actionModeStatusChangeTime;
    /// <summary>
    /// Seconds between toggles; zero or less turns the cycle off. Delay is an initial wait before
    /// the timer runs, and _actionModeTime accumulates since the last toggle.
    /// </summary>
    float _actionModeInterval;
    float _actionModeDelay;
    float _actionModeTime;

    bool _isInvisible;

    bool _isBurning;
    bool _isDragonBreathActive;

    /// <summary>
    /// Burning state captured when dragon breath starts, so it can be restored when the break ends.
    /// </summary>
    bool _isBurningWhenDragonBreathActived;

    float _dragonBreathBreakTime;

    /// <summary>
    /// Fire texture amount from 0 to 1. HOTween animates it by the name "_fireAmount", so the field
    /// must stay public under that name.
    /// </summary>
    [System.NonSerialized]
    public float _fireAmount;

    public bool isBurning { get { return _isBurning; } }
    public bool isInvisible { get { return _isInvisible; } }

    Color defaultColor = Color.white;
    Color fireColor = new Color(0.9333f, 0.835f, 0.274f);

    public ShatterTool shatter;

    public bool isDebugMode
    {
        set
        {
        }
    }

    public virtual void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 bornPosition, float bornAngle, float moveAngle, MoveableRotateType rotateType, float rotateSpeed, float moveSpeed, PathData pathData, bool unbinded)
    {
        base.Init(controller, shape, parent, bornPosition, bornAngle, moveAngle, rotateType, rotateSpeed, moveSpeed, pathData, true);

        Camera cam = GameController.cameraPerspective;

        // Distance from camera to ring along z, so the viewport corners below are projected onto
        // the ring's own plane.
        float z = transform.position.z - cam.transform.position.z;
        Vector3 bottomLeft = cam.ViewportToWorldPoint(new Vector3(0f, 0f, z));
        Vector3 topRight = cam.ViewportToWorldPoint(new Vector3(1f, 1f, z));
        float width = topRight.x - bottomLeft.x;
        float height = topRight.y - bottomLeft.y;
        // Rectangle with the view's width and height, bottom edge raised by 0.5. E.g. a 10×6 view
        // gives corners (±5, 3) and (±5, -2.5).
        _screenBound = new miraTo.ShapePoint[5];
        _screenBound[0] = new miraTo.ShapePoint(-width * 0.5f, height * 0.5f, ShapePointType.Normal, 0, false);
        _screenBound[1] = new miraTo.ShapePoint(width * 0.5f, height * 0.5f, ShapePointType.Normal, 1, false);
        _screenBound[2] = new miraTo.ShapePoint(width * 0.5f, -height * 0.5f + 0.5f, ShapePointType.Normal, 2, false);
        _screenBound[3] = new miraTo.ShapePoint(-width * 0.5f, -height * 0.5f + 0.5f, ShapePointType.Normal, 3, false);
        _screenBound[4] = new miraTo.ShapePoint(-width * 0.5f, height * 0.5f, ShapePointType.Normal, 4, false);

        // Starts burning. The texture amount is left unchanged until the fire mode toggles it.
        _isBurning = true;
    }

    /// <summary>
    /// Recomputes the radius whenever sizes change, e.g. size (2, 1.5) gives half-size (1, 0.75)
    /// and radius 1.
    /// </summary>
    public override void UpdateSizes()
    {
        base.UpdateSizes();

        Vector2 halfSize = _size / 2;
        _radius = Mathf.Max(halfSize.x, halfSize.y);
    }

    protected override void UpdateLogic(float delta)
    {
        // Detach clears _isMoving, which stops both movement and the action-mode timers.
        if (_isMoving)
        {        
            float deltaTime = delta / COLLIDE_ITERATION;
            // Start position is kept so rotation can use the whole frame's displacement rather
            // than one sub-step's.
            Vector3 oPosition = _position;
            for (int i = 0; i < COLLIDE_ITERATION; ++ i)
            {
                bool isCollideEdge;
                // Each pass writes _position and _velocity, which the next pass reads, so the
                // sub-steps chain into one frame of movement.
                GetFreeMovementPositionAndVelocity(deltaTime, out _position, out _velocity, out isCollideEdge);
            }

            {
                // Rotation and action modes run once per frame with the full delta, not per
                // sub-step.
                UpdateFreeMovementRotation(delta, _position - oPosition, 1f);
                UpdateObstacleActionMode(delta);
            }
        }
    }

    /// <summary>
    /// One explicit Euler step (position plus velocity × delta, z unchanged), then CollideWithShape
    /// resolves the candidate into the final position and velocity.
    /// </summary>
    public void GetFreeMovementPositionAndVelocity(float delta, out Vector3 newPosition, out Vector3 newVelocity, out bool isCollideEdge)
    {
        Vector3 position = new Vector3(_position.x + _velocity.x * delta, _position.y + _velocity.y * delta, _position.z);
        isCollideEdge = CollideWithShape(position, out newPosition, out newVelocity);
    }

    protected override Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
    {
        Vector2 newVelocity = Vector2.zero;
        float distanceToNewPosition = 0f;
        // Tests the ring's circle against the closed screen polygon; the distance output is
        // discarded, and the vector stays zero if the helper leaves it unchanged.
        iMath.CircleSegmentIntersectionVector(_screenBound, true, position, _radius, ref distanceToNewPosition, ref newVelocity);

        return newVelocity;
    }

    public bool IsCollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint)
    {
        Vector2 _collidePoint;
        // Test is done with _position and the returned point is converted from local to world
        // space; on a miss the output is the zero vector.
        if (iMath.CircleCollidesSegment(_position, _radius, point1, point2, out _collidePoint))
        {
            collidePoint = ConvertLocalPointToWorldPoint(_collidePoint);
            return true;
        }
        else
        {
            collidePoint = Vector3.zero;
            return false;
        }
    }

    public void Slice(Plane[] slicePlane)
    {
        Slice(slicePlane, Vector3.zero, Vector3.zero);
    }

    public void Slice(Plane[] slicePlane, Vector3 baseSliceForce, Vector3 baseSliceTorque)
    {
        // World position of the transform's origin, used as the shatter point.
        Vector3 localPosition = transform.localToWorldMatrix.MultiplyPoint(Vector3.zero);

        // The given force and torque are halved, e.g. base force (4, 0, 0) becomes (2, 0, 0).
        Vector3 sliceForce = baseSliceForce * 0.5f;
        Vector3 sliceTorque = baseSliceTorque * 0.5f;

        // The piece component carrying force and torque is added to the shatter tool's GameObject
        // before Shatter runs.
        ShatteredObjectPiece spiece = shatter.gameObject.AddComponent<ShatteredObjectPiece>();
        spiece.force = sliceForce;
        spiece.torque = sliceTorque;

        shatter.Cuts = 1;
        shatter.Shatter(localPosition);

        // After shattering, the ring stops moving, drops its action mode and is handed to the ring
        // controller.
        Detach();
    }

    public void SetObstacleSettings(LevelObjectActionSettings settings)
    {
        // Only Fire and Invisible configure a mode; any other value leaves the current mode
        // settings untouched.
        switch (settings.actionMode)
        {
            case LevelObjectActionSettings.ActionMode.Fire:
                SetFireModeEnabled(settings.modeInterval, settings.modeDelay, settings.isModeOn);
                break;
            case LevelObjectActionSettings.ActionMode.Invisible:
                SetInvisibleMode(settings.modeInterval, settings.modeDelay, settings.isModeOn);
                break;
        }
    }

    void UpdateObstacleActionMode(float delta)
    {
        if (_actionMode == LevelObjectActionSettings.ActionMode.Fire)
        {
            UpdateFireMode(delta);
        }
        else if (_actionMode == LevelObjectActionSettings.ActionMode.Invisible)
        {
            UpdateInvisibleMode(delta);
        }
    }

    void SetInvisibleMode(float interval, float delay, bool isOn)
    {
        _actionMode = LevelObjectActionSettings.ActionMode.Invisible;
        _actionModeInterval = interval;
        _actionModeDelay = delay;
        _actionModeChangeStatus = ActionModeChangeStatus.None;

        SetInvisible(isOn);
    }

    /// <summary>
    /// Visibility changes immediately here; UpdateInvisibleMode later sets the flag again from the
    /// pending status.
    /// </summary>
    void SetInvisible(bool invisible)
    {
        if (_isInvisible != invisible)
        {
            _isInvisible = invisible;
        }
    }

    void UpdateInvisibleMode(float delta)
    {
        // The frame whose decrement ends the delay does not advance the timer. After that, each
        // time the timer reaches the interval, visibility flips and a pending status starts. E.g.
        // with interval 3, a visible ring turns invisible at 3 s, and 0.75 s later the flag is set
        // again to true from WillOn.
        if (_actionModeInterval > 0)
        {
            if (_actionModeDelay > 0)
            {
                _actionModeDelay -= delta;
            }
            else
            {
                _actionModeTime += delta;
                if (_actionModeTime >= _actionModeInterval)
                {
                    if (_isInvisible)
                    {
                        _actionModeChangeStatus = ActionModeChangeStatus.WillOff;
                        _actionModeStatusChangeTime = 0.5f;
                        SetInvisible(false);
                    }
                    else
                    {
                        _actionModeChangeStatus = ActionModeChangeStatus.WillOn;
                        _actionModeStatusChangeTime = 0.75f;
                        SetInvisible(true);
                    }
                    _actionModeTime = 0;
                }
            }

            if (_actionModeChangeStatus != ActionModeChangeStatus.None)
            {
                _actionModeStatusChangeTime -= delta;
                if (_actionModeStatusChangeTime < 0)
                {
                    // Settles the final state from the pending status, not from the current flag.
                    _isInvisible = _actionModeChangeStatus == ActionModeChangeStatus.WillOn;
                    _actionModeChangeStatus = ActionModeChangeStatus.None;
                }
            }
        }
    }

    /// <summary>
    /// Resets the timer and sets _isBurning directly; the fire texture and fire-status event are
    /// not updated here.
    /// </summary>
    void SetFireModeEnabled(float interval, float delay, bool isOn)
    {
        _actionMode = LevelObjectActionSettings.ActionMode.Fire;
        _actionModeInterval = interval;
        _actionModeDelay = delay;
        _isBurning = isOn;
        _actionModeTime = 0;
        _actionModeChangeStatus = ActionModeChangeStatus.None;
    }

    void OnFireEnabled()
    {
        _isBurning = true;
    }

    /// <summary>
    /// Fades the fire texture toward the target over the given time and broadcasts the new fire
    /// status at once.
    /// </summary>
    void ShowFire(float time = 0)
    {
        SetTextureFireAmount(1f, time);
        EventManager.ObjectActionFireStatusChanged(this, true);
    }

    void HideFire(float time = 0)
    {
        SetTextureFireAmount(0f, time);
        EventManager.ObjectActionFireStatusChanged(this, false);
    }

    void SetTextureFireAmount(float amount, float time)
    {
        // A positive time tweens the field by name, and OnUpdate pushes each intermediate value
        // through the setter. Zero or less sets it at once.
        if (time > 0)
        {
            HOTween.To(this, time, new TweenParms().Prop("_fireAmount", amount).OnUpdate(UpdateTextureFireAmount));
        }
        else
        {
            SetTextureFireAmount(amount);
        }
    }

    void SetTextureFireAmount(float amount)
    {
        _fireAmount = amount;
    }

    void UpdateTextureFireAmount()
    {
        SetTextureFireAmount(_fireAmount);
    }


    void UpdateFireMode(float delta)
    {
        // While dragon breath is active the interval cycle is paused. When the break runs out,
        // burning is restored with a 1 s fade-in only if the ring was burning when the breath hit.
        if (_isDragonBreathActive)
        {
            _dragonBreathBreakTime -= delta;
            if (_dragonBreathBreakTime <= 0)
            {
                _dragonBreathBreakTime = 0;
                _isDragonBreathActive = false;
           
                if (_isBurningWhenDragonBreathActived)
                {
                    _isBurning = true;
                
                    ShowFire(1); // _FireAmount to 1
                }
            }
        }
        else if (_actionModeInterval > 0)
        {
            if (_actionModeDelay > 0)
            {
                _actionModeDelay -= delta;
            }
            else
            {
                _actionModeTime += delta;
                // The visual fade starts at the toggle, but _isBurning changes only after the
                // pending countdown. E.g. with interval 4 on a burning ring, HideFire starts at 4
                // s and _isBurning becomes false 0.5 s later. After the next 4 s ShowFire starts,
                // and it becomes true after 0.75 s.
                if (_actionModeTime >= _actionModeInterval)
                {
                    if (_isBurning)
                    {
                        _actionModeChangeStatus = ActionModeChangeStatus.WillOff;
                        _actionModeStatusChangeTime = 0.5f;
                        HideFire(1); // _FireAmount to 0
                    }
                    else
                    {
                        _actionModeChangeStatus = ActionModeChangeStatus.WillOn;
                        _actionModeStatusChangeTime = 0.75f;
                        ShowFire(1); // _FireAmount to 1
                    }
                    _actionModeTime = 0;
                }
            }

            if (_actionModeChangeStatus != ActionModeChangeStatus.None)
            {
                _actionModeStatusChangeTime -= delta;
                if (_actionModeStatusChangeTime < 0)
                {
                    _isBurning = _actionModeChangeStatus == ActionModeChangeStatus.WillOn;
                    _actionModeChangeStatus = ActionModeChangeStatus.None;
                }
            }
        }
    }

    void StopActions()
    {
        // Mode None makes UpdateObstacleActionMode do nothing.
        _actionMode = LevelObjectActionSettings.ActionMode.None;
    }

    public void Detach()
    {
        _isMoving = false;
        StopActions();

        _gameController.ringCtrl.DetachObject(this);
    }

    void OnDragonBreathPowerUpUsed(Direction windDirection)
    {
        // Only a fire-mode ring reacts. It records its burning state, stops burning and cancels
        // any pending change. It then resets the timer so the interval restarts after the break,
        // and fades the texture to zero over 2 s.
        if (_actionMode == LevelObjectActionSettings.ActionMode.Fire)
        {
            _isDragonBreathActive = true;
            _dragonBreathBreakTime = BoosterController.dragonBreathObstacleFireBreakTime;

            _actionModeTime = 0;

            _isBurningWhenDragonBreathActived = _isBurning;
            _isBurning = false;

            _actionModeChangeStatus = ActionModeChangeStatus.None;

            SetTextureFireAmount(0, 2);

            EventManager.ObjectActionFireStatusChanged(this, false);
        }
    }

    /// <summary>
    /// Event subscription follows enable and disable. OnDestroy unregisters too, and removing a
    /// handler that is not subscribed is a no-op for C# events.
    /// </summary>
    void OnEnable()
    {
        RegisterEvents();
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    protected override void OnDestroy()
    {
        UnregisterEvents();
    }

    void RegisterEvents()
    {
        EventManager.OnDragonBreathPowerUpUsed += OnDragonBreathPowerUpUsed;
    }

    void UnregisterEvents()
    {
        EventManager.OnDragonBreathPowerUpUsed -= OnDragonBreathPowerUpUsed;
    }

    void OnDrawGizmosSelected()
    {
        if (_screenBound == null) return;

        Gizmos.color = Color.red;
        // The modulo wraps the final edge back to point 0, which coincides with point 4, giving a
        // zero-length segment. Points are drawn at z 0 and are not offset by the ring's position.
        for (int i = 0, ilen = _screenBound.Length; i < ilen; i++)
        {
            Vector3 v1 = _screenBound[i].ToVector3(0);
            Vector3 v2 = _screenBound[(i + 1) % ilen].ToVector3(0);
            Gizmos.DrawLine(v1, v2);
        }
    }

    /// <summary>
    /// Pending transition while a toggle's countdown runs.
    /// </summary>
    enum ActionModeChangeStatus
    {
        None,
        WillOn,
        WillOff,
    }
}
