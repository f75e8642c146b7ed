/*
 * Runs a moving hazard whose flame child switches on and off on a timer, and keeps a rectangular
 * hit outline of its own body in world space. Init sets the status and movement flag, records the
 * child objects and runs the base Init. It then initialises the flame and builds both outlines
 * through SetLength. SetFlame arms the on/off cycle, and UpdateLogic advances it each tick. When
 * unbinded and not kicked, UpdateTransform adds a small sine wobble to the rendered transform
 * only. Kick detaches the object, stops the flame and throws the root and its child objects as
 * rigidbodies.
 */
using UnityEngine;
using miraTo;

public class Flamethrower : MoveableObject
{
    /// <summary>
    /// Starts as Normal; the first Kick sets Kicked, which blocks any further Kick and stops the
    /// wobble in UpdateTransform.
    /// </summary>
    public enum FlamethrowerStatus
    {
        Normal = 0,
        Kicked,
    }
    
    /// <summary>
    /// Width and height of the body hit rectangle, centred on offset in local space; SetLength
    /// reads these fields, not its own parameters.
    /// </summary>
    public float width = 1f;
    public float height = 1f;

    [Header("Linked Objects")]
    public FlamethrowerFlame flame;
    public Vector2 offset;
    private FlamethrowerStatus _status;

    private bool _isFlameEnabled;
    private bool _isFlameOn;

    /// <summary>
    /// Wobble clock; it only advances while the object is unbinded and Normal.
    /// </summary>
    private float laviAnimTime;
    /// <summary>
    /// Random wobble phases and speeds. A thrower at nearly the same spot shares its values, so
    /// stacked throwers wobble in step.
    /// </summary>
    private Vector3 _laviPosAnimStart;
    private Vector3 _laviPosAnimFactor;
    private float _laviRotAnimStart;
    private float _laviRotAnimFactor;

    /// <summary>
    /// Time spent in the current on or off phase; it is reset at each switch and when a start delay
    /// runs out.
    /// </summary>
    private float durationTrackTime;
    /// <summary>
    /// Countdown before the cycle runs; when looping, it is reloaded with delayLoop after each on
    /// phase.
    /// </summary>
    private float delayStar;
    private float onDuration;
    private float offDuration;
    private bool isLoop;
    private float delayLoop;

    public Vector3 laviPosAnimStart { get { return _laviPosAnimStart; } }
    public Vector3 laviPosAnimFactor { get { return _laviPosAnimFactor; } }
    public float laviRotAnimStart { get { return _laviRotAnimStart; } }
    public float laviRotAnimFactor { get { return _laviRotAnimFactor; } }
    public bool isFlameOn { get { return _isFlameOn; } }

    /// <summary>
    /// The width and length go only to the flame; the body rectangle comes from the width, height
    /// and offset fields. Example: width 1, height 1 and offset (0, 0.2) give corners (-0.5,-0.3),
    /// (-0.5,0.7), (0.5,0.7) and (0.5,-0.3).
    /// </summary>
    public void SetLength(float width, float length)
    {
        flame.SetLength(width, length);

        // The arrays are created once and then reused, so the array returned by GetHitPoints is
        // overwritten in place on every update.
        if (oHitPoints == null) oHitPoints = new Vector2[5];
        if (hitPoints == null) hitPoints = new Vector2[5];

        var hW = this.width * 0.5f;
        var hH = this.height * 0.5f;
        this.oHitPoints[0] = new Vector2(-hW, -hH) + this.offset;
        this.oHitPoints[1] = new Vector2(-hW, hH) + this.offset;
        this.oHitPoints[2] = new Vector2(hW, hH) + this.offset;
        this.oHitPoints[3] = new Vector2(hW, -hH) + this.offset;
        // A fifth point repeats the first to close the outline, so drawing consecutive pairs gives
        // all four edges.
        this.oHitPoints[4] = this.oHitPoints[0];

        this.UpdateHitPoints();
    }

    private Vector2[] oHitPoints;
    private Vector2[] hitPoints;

    /// <summary>
    /// Rotates each local corner by the current rotationAngle and adds the position. It returns
    /// early until SetLength has filled the local points.
    /// </summary>
    private void UpdateHitPoints()
    {
        if (oHitPoints == null || oHitPoints.Length < 5) return;

        var pos = (Vector2)this.position;
        var rot = this.rotationAngle;

        hitPoints[0] = iMath.RotatePoint(oHitPoints[0], rot) + pos;
        hitPoints[1] = iMath.RotatePoint(oHitPoints[1], rot) + pos;
        hitPoints[2] = iMath.RotatePoint(oHitPoints[2], rot) + pos;
        hitPoints[3] = iMath.RotatePoint(oHitPoints[3], rot) + pos;
        hitPoints[4] = iMath.RotatePoint(oHitPoints[4], rot) + pos;
    }

    /// <summary>
    /// Recomputes on every call, so the result always follows the latest position and angle.
    /// </summary>
    public Vector2[] GetHitPoints()
    {
        this.UpdateHitPoints();
        return this.hitPoints;
    }

    public bool isDebugMode
    {
        set { this.flame.isDebugMode = value; }
    }

    public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 bornPosition, float bornAngle, float moveAngle, MoveableRotateType rotateType, float rotateSpeed, float moveSpeed, PathData pathData, bool unbinded, float flameWidth, float flameLength)
    {
        this._status = FlamethrowerStatus.Normal;
        // The object counts as moving when it has a path with points, or a rotate type other than
        // None with a positive _rotationSpeed; otherwise UpdateLogic skips movement.
        this._isMoving = (pathData != null && pathData.points != null && pathData.points.Count > 0) || (rotateType != MoveableRotateType.None && _rotationSpeed > 0f);
        this._rotationAngle = bornAngle;


        var myTrans = this.transform;
        // Unbinded throwers move the flame child to a fixed local x.
        if (unbinded)
        {
            var flameTrans = this.flame.transform;
            var pos = flameTrans.localPosition;
            pos.x = 0.316f;
            flameTrans.localPosition = pos;
        }

        // 흩어질 때를 대비해서 파츠 배열 들고 있는다
        var childCount = myTrans.childCount;
        // Only direct children are recorded, in hierarchy order.
        this._parts = new GameObject[childCount];
        var index = 0;
        foreach (Transform t in myTrans)
            this._parts[index++] = t.gameObject;

        this.UpdateSizes();

        // The base Init runs after the children are captured and before the flame is set up, so
        // the flame sees the final position.
        this.Init(controller, shape, parent, bornPosition, bornAngle, moveAngle, rotateType, rotateSpeed, moveSpeed, pathData, unbinded);

        this.flame.Init(this, flameWidth, flameLength);

        // This does nothing when the flame already reports off, because ChangeFlameStatus acts
        // only on a change.
        this.ChangeFlameStatus(false, false);

        if (unbinded)
        {
            // Copies the wobble parameters from a thrower at the same spot; if there is none, it
            // picks random ones.
            var fThrower = this.GetNearestFlamethower();
            if (fThrower == null)
            {
                this._laviPosAnimStart = new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f));
                this._laviPosAnimFactor = new Vector3(Random.Range(1f, 3f), Random.Range(1f, 3f), Random.Range(1f, 3f));
                this._laviRotAnimStart = Random.Range(0f, 3.5f);
                this._laviRotAnimFactor = Random.Range(1f, 2f);
            }
            else
            {
                this._laviPosAnimStart = fThrower.laviPosAnimStart;
                this._laviPosAnimFactor = fThrower.laviPosAnimFactor;
                this._laviRotAnimStart = fThrower.laviRotAnimStart;
                this._laviRotAnimFactor = fThrower.laviRotAnimFactor;
            }
        }

        // Runs last, so the world outline uses the position and angle that the base Init set.
        this.SetLength(flameWidth, flameLength);
    }

    /// <summary>
    /// Scans linearly and returns the first other thrower within 0.1 on both x and y (a square, not
    /// a circle). It returns null if the list is null or no thrower is that close.
    /// </summary>
    private Flamethrower GetNearestFlamethower()
    {
        var others = this.gameController.flameCtrl.flamethrowers;
        if (others != null)
        {
            foreach (var other in others)
            {
                if (other == this) continue;

                var otherPos = other.position;
                var dx = Mathf.Abs(otherPos.x - this._position.x);
                var dy = Mathf.Abs(otherPos.y - this._position.y);

                if (dx < 0.1f && dy < 0.1f)
                    return other;
            }
        }

        return null;
    }

    /// <summary>
    /// Turns the flame on at once, even during the start delay; UpdateFlame then counts delayStar
    /// down before it times the on phase.
    /// </summary>
    public void SetFlame(float delayStar, float onDuration, float offDuration, bool isLoop, float delayLoop)
    {
        this._isFlameEnabled = true;
        this.ChangeFlameStatus(true, false);

        // 돌아가는 로직 -------------------------
        this.delayStar = delayStar;
        this.onDuration = onDuration;
        this.offDuration = offDuration;
        this.isLoop = isLoop;
        this.delayLoop = delayLoop;
        this.durationTrackTime = 0f;
    }

    /// <summary>
    /// Movement runs before the flame timer, so hit tests made later in the tick use the new
    /// position.
    /// </summary>
    protected override void UpdateLogic(float delta)
    {
        if (this._isMoving)
        {
            if (this.path != null) this.UpdatePositionByPath(delta, false);
            else this.UpdateFreeMovementRotation(delta, Vector3.zero, 1f);
        }

        this.UpdateFlame(delta);
    }

    /// <summary>
    /// Wobble: offsets of up to 0.025 on x and y and 0.04 on z, and up to ±5 degrees around
    /// rotationAngle. They are applied for the base transform update and then restored, so the
    /// logical position and rotation never drift.
    /// </summary>
    protected override void UpdateTransform(float delta)
    {
        if (_unbinded && _status == FlamethrowerStatus.Normal)
        {
            laviAnimTime += delta;

            var bPos = this._position;
            this._position += new Vector3(
                Mathf.Sin(this._laviPosAnimFactor.x * laviAnimTime + this._laviPosAnimStart.x) * 0.025f,
                Mathf.Sin(this._laviPosAnimFactor.y * laviAnimTime + this._laviPosAnimStart.y) * 0.025f,
                Mathf.Sin(this._laviPosAnimFactor.z * laviAnimTime + this._laviPosAnimStart.z) * 0.04f);

            var bRot = this._rotation;
            this._rotation = Quaternion.Euler(0f, 0f, this._rotationAngle + Mathf.Sin(this._laviRotAnimStart + laviAnimTime * this._laviRotAnimFactor) * 5f);

            base.UpdateTransform(delta);

            this._position = bPos;
            this._rotation = bRot;
        }
        else
        {
            base.UpdateTransform(delta);
        }
    }

    /// <summary>
    /// Example with delayStar 1, on 2, off 1, loop and delayLoop 0.5: the flame is on from
    /// SetFlame. After 1s of delay, the on phase is counted; past 2s the flame turns off and
    /// delayStar becomes 0.5. After that delay, the off phase is counted, and past 1s the flame
    /// turns on again. Without loop, the flame stays off after its first on phase. If both
    /// durations are zero, the state never changes.
    /// </summary>
    private void UpdateFlame(float delta)
    {
        if (this._isFlameEnabled)
        {
            if (this.delayStar <= 0f)
            {
                if (this.onDuration > 0f || this.offDuration > 0f)
                {
                    // 화염방사기 켜져있을 때는 지정된 시간만큼 동작한체로 유지하고 꺼지고 
                    if (this._isFlameOn)
                    {
                        this.durationTrackTime += delta;
                        // Because the test is a strict greater-than, each phase ends on the first
                        // tick that passes its duration.
                        if (this.durationTrackTime > this.onDuration)
                        {
                            this.ChangeFlameStatus(false, true);
                            this.durationTrackTime = 0f;
                            if (this.isLoop)
                            {
                                this.delayStar = this.delayLoop;
                            }
                        }
                    }
                    // 화염방사기 꺼져있을 때는 루프이면 지정된 시간만큼 있다가 다시 켜고 
                    else
                    {
                        if (this.isLoop)
                        {
                            this.durationTrackTime += delta;
                            if (this.durationTrackTime > this.offDuration)
                            {
                                this.ChangeFlameStatus(true, true);
                                this.durationTrackTime = 0f;
                            }
                        }
                    }
                }
            }
            else
            {
                this.delayStar -= delta;
                if (this.delayStar <= 0f)
                {
                    this.durationTrackTime = 0f;
                }
            }
        }

    }

    /// <summary>
    /// Tests the segment against each outline edge, including the wrap from the last point to the
    /// first. It returns the first hit in edge order, not the nearest one.
    /// </summary>
    public bool GetSegmentIntersectionPoint(Vector2 point1, Vector2 point2, out Vector2 intersection)
    {
        var points = this.GetHitPoints();
        int pointLen = points.Length;

        for (int i = 0; i < pointLen; i++)
        {
            var p1 = points[i];
            var p2 = points[(i + 1) % pointLen];

            if (iMath.SegmentsIntersection(point1, point2, p1, p2, out intersection))
            {
                return true;
            }
        }

        intersection = Vector2.zero;
        return false;
    }

    /// <summary>
    /// Checks a circle of radius 0.1 at the given position against the body outline, and returns
    /// the vector from iMath or zero when there is no hit.
    /// </summary>
    protected override Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
    {
        var intersectionVector = Vector2.zero;
        float distance = 0f;

        if (iMath.CircleSegmentIntersectionVector2(this.GetHitPoints(), true, position, 0.1f, ref distance, ref intersectionVector))
        {
            return intersectionVector;
        }
        else
        {
            return Vector2.zero;
        }
    }

    /// <summary>
    /// Calls the flame's StartFlame or StopFlame only when the state actually changes, so repeated
    /// calls do not restart its fades.
    /// </summary>
    private void ChangeFlameStatus(bool status, bool withAnimation = true)
    {
        if (this._isFlameOn != status)
        {
            this._isFlameOn = status;

            if (status) this.flame.StartFlame();
            else this.flame.StopFlame();
        }
    }

    /// <summary>
    /// Also disarms the cycle, so UpdateFlame can no longer turn the flame back on.
    /// </summary>
    private void KillFlame()
    {
        ChangeFlameStatus(false);
        this._isFlameEnabled = false;
    }

    public bool IsFlameCollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 intersection)
    {
        return this.flame.CollideWithSegment(point1, point2, out intersection);
    }

    //===========================================
    //	Cutting
    //===========================================

    public virtual void Kick(Vector3 force, Vector3 torque)
    {
        // Only the first Kick has any effect.
        if (this._status != FlamethrowerStatus.Kicked)
        {
            this._status = FlamethrowerStatus.Kicked;

            Detach();

            if (shadow != null) shadow.SetActive(false);
            // Disabling the component stops its per-frame Unity callbacks.
            this.enabled = false;

            GameObject obj = null;
            for (int i = 0; i < this.parts.Length; ++i)
            {
                obj = this.parts[i];

                GameObject piece;
                Vector3 pf, pt;

                // Indices above zero throw their child with the force and torque scaled by a
                // random 1–1.25; for example, force (0,5,0) becomes between (0,5,0) and
                // (0,6.25,0). Index zero throws the root object itself with the force unscaled.
                if (i > 0)
                {
                    piece = obj;
                    pf = force * Random.Range(1f, 1.25f);
                    pt = torque * Random.Range(1f, 1.25f);
                }
                else
                {
                    piece = this.gameObject;
                    pf = force;
                    pt = torque;
                }
                
                // Unparenting lets each piece move independently under physics.
                piece.transform.parent = null;

                var rigidbody = piece.GetComponent<Rigidbody>();
                // Reuses an existing Rigidbody so that a second one is not added.
                if (rigidbody == null) rigidbody = piece.AddComponent<Rigidbody>();
                rigidbody.AddForce(pf, ForceMode.Impulse);
                rigidbody.AddTorque(pt, ForceMode.Impulse);

                // 몇 초 후에 루트 오브젝트를 없앤다
                piece.AddComponent<Remover>().model = obj;
            }
        }
    }
    
    /// <summary>
    /// Stops movement and the flame before it tells flameCtrl to detach this thrower.
    /// </summary>
    public void Detach()
    {
        this._isMoving = false;
        this.KillFlame();
        this._gameController.flameCtrl.DetachObject(this);
    }

    /// <summary>
    /// The flame is stopped and disarmed before the base teardown runs.
    /// </summary>
    protected override void PrepareForDestroy(bool triggeredByGame)
    {
        this.KillFlame();
        base.PrepareForDestroy(triggeredByGame);
    }

    /// <summary>
    /// Draws an unrotated wire box of the configured size at the transform position plus offset.
    /// Once the outline exists, it also draws the outline's edges in green.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(transform.position + (Vector3)offset, new Vector3(width, height, 1f));
        if (oHitPoints == null) return;

        var c = Gizmos.color;
        Gizmos.color = Color.green;

        var points = this.GetHitPoints();
        var len = points.Length - 1;

        for (int i = 0; i < len; ++i)
        {
            var point = points[i];
            var endPoint = points[i + 1];
            Gizmos.DrawLine(point, endPoint);
        }

        Gizmos.color = c;
    }
}
