/*
 * Simulates a pod that moves along a path or drifts freely with obstacle and boundary collision,
 * and that can run a timed electric beam to another pod chosen by id. Init sets up movement and
 * collision sources, and SetElectiricity sets the beam timing. Each UpdateLogic moves the pod,
 * then runs UpdatePod, which links the child pod lazily and switches the beam on and off. Every
 * beam change goes through SetElectiricityStatus, which keeps a retain count, notifies the child,
 * shows the line and drives the sound; Kick, Detach and PrepareForDestroy tear the beam down and
 * unlink pods that point here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using miraTo;

public class ElectricPod : MoveableObject
{
    public enum ElectricPodStatus
    {
        Normal = 0,
        Kicked,
    }

    /// <summary>
    /// Collision radius used by every obstacle and boundary test in this class; the instance field
    /// _radius is only drawn as a gizmo here.
    /// </summary>
    public static readonly float radius = 0.15f;
    protected const int COLLIDE_ITERATION = 5;

    public int id
    {
        get
        {
            return _id;
        }
    }

    public int childPodId
    {
        get
        {
            return _childPodId;
        }
    }

    public GameObject objModel;
    public PodElectricity objLine;
    public float _radius;
    ElectricPodStatus _status;
    ElectricPod _childPod;
    bool _isElectricityEnabled;
    bool _isElectricityOn;
    bool childOnTriggerFired;
    float durationTrackTime;
    int _id = -1;
    int _childPodId = -1;

    /// <summary>
    /// Per-pod random phases and frequencies for the hovering wobble that UpdateTransform applies
    /// to unbinded pods.
    /// </summary>
    float laviAnimTime;
    Vector3 laviPosAnimStart;
    Vector3 laviPosAnimFactor;
    float laviRotAnimStart;
    float laviRotAnimFactor;

    List<IronEdge> ironEdges;
    List<Obstacle_Normal> obstacles;

    GameSoundManager _gameSoundManager;

    public PodElectricity electricity
    {
        get
        {
            return objLine;
        }
    }

    public bool isElectricityOn
    {
        get
        {
            return _isElectricityOn;
        }
    }

    public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 bornPosition, float bornAngle, float moveAngle, MoveableRotateType rotateType, float rotateSpeed, float moveSpeed, PathData pathData, bool unbinded, int id)
    {
        _status = ElectricPodStatus.Normal;
        _id = id;

        // A pod moves when it has a speed or a non-empty path, but an unbinded pod needs the path;
        // for example, an unbinded pod with moveSpeed 2 and no path points stays still.
        _isMoving = ((moveSpeed > 0 || (pathData != null && pathData.points != null && pathData.points.Count > 0)) && (unbinded ? ((pathData != null && pathData.points != null && pathData.points.Count > 0)) : true));

        if (unbinded)
        {
            laviPosAnimStart = new Vector3(UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f));
            laviPosAnimFactor = new Vector3(UnityEngine.Random.Range(1f, 3f), UnityEngine.Random.Range(1f, 3f), UnityEngine.Random.Range(1f, 3f));
            laviRotAnimStart = UnityEngine.Random.Range(0f, 360f);
            laviRotAnimFactor = UnityEngine.Random.Range(2f, 3.5f);
        }

        if (controller != null)
        {
            ironEdges = controller.ironCtrl.ironEdges;
            obstacles = controller.obsCtrl.obstacles;
            _gameSoundManager = controller.soundManager;
            _gameSoundManager.EnablePodElectricitySound();
        }

        base.Init(controller, shape, parent, bornPosition, bornAngle, moveAngle, rotateType, rotateSpeed, moveSpeed, pathData, unbinded);

        objLine.SetActive(false);
    }

    public void SetElectiricity(int connectId, float delayStar, float onDuration, float offDuration, bool isLoop, float delayLoop)
    {
        _childPodId = connectId;
        // Any negative connect id means no beam; the child pod itself is looked up later, in
        // UpdatePod, not here.
        _isElectricityEnabled = (connectId >= 0);

        Utility.CustomSetActive(electricity.gameObject, _isElectricityEnabled);

        if (_isElectricityEnabled == true)
        {
            electricity.Init(this);
        }

        this.delayStar = delayStar;
        this.onDuration = onDuration;
        this.offDuration = offDuration;
        this.isLoop = isLoop;
        this.delayLoop = delayLoop;

        durationTrackTime = 0;
    }

    /// <summary>
    /// Linear search of the controller's pod list by id; returns null when the list is missing or
    /// no pod matches.
    /// </summary>
    ElectricPod FindPod(int id)
    {
        var pods = _gameController.podCtrl.electricPods;

        if (pods != null)
        {
            foreach (var p in pods)
            {
                if (p.id == id)
                {
                    return p;
                }
            }
        }

        return null;
    }

    bool SetConnectPod(int podId)
    {
        _childPod = FindPod(podId);
        return SetConnectPod(_childPod);
    }

    public bool SetConnectPod(ElectricPod connectPod)
    {
        _childPod = connectPod;
        // The child is told about the current state before the beam is switched on (off when no
        // pod was found), so it gets an "on" notice even if this pod was already on.
        SetChildElectricityStatus(_isElectricityOn);
        // Finding a child turns the beam on at once, before any start delay has run out.
        SetElectiricityStatus(_childPod != null);

        bool validated = (_childPod != null);
        objLine.SetActive(validated);

        if (validated)
        {
            var sPos = objModel.transform.position;
            var ePos = connectPod.transform.position;
            objLine.SetPoints(sPos, ePos);
        }

        return validated;
    }

    /// <summary>
    /// Called on parent pods when their child goes away; _childPodId is kept, but with the beam
    /// disabled UpdatePod never tries to relink.
    /// </summary>
    public void DetachFromChildPod()
    {
        if (_childPod != null)
        {
            SetElectiricityStatus(false);
            _isElectricityEnabled = false;
            _childPod = null;
        }
    }

    float delayStar;
    float onDuration;
    float offDuration;
    bool isLoop;
    float delayLoop;

    protected override void UpdateLogic(float delta)
    {
        if (_isMoving)
        {
            if (path != null)
            {
                UpdatePositionByPath(delta);
            }
            else
            {
                var oldPos = _position;
                GetFreeMovementPositionAndVelocity(delta, out _position, out _velocity);
                UpdateFreeMovementRotation(delta, _position - oldPos);
            }
        }

        UpdatePod(delta);
    }

    void UpdatePod(float delta)
    {
        if (_isElectricityEnabled == true)
        {
            // While no child is held, each enabled frame tries to find it by id; one failed lookup
            // disables the beam until SetElectiricity is called again.
            if (_childPod == null && !SetConnectPod(_childPodId))
            {
                _isElectricityEnabled = false;
                return;
            }

            {
                // While the start delay runs, the on/off state is left alone; when it expires, the
                // phase timer restarts from zero.
                if (delayStar > 0.0f)
                {
                    delayStar -= delta;

                    if (delayStar <= 0.0f)
                    {
                        durationTrackTime = 0;
                    }
                }
                else if (onDuration > 0 || offDuration > 0)
                {
                    // Timed switching needs a non-zero on or off duration. With onDuration 2,
                    // offDuration 1, delayLoop 0.5 and looping, the beam stays on about 2 s, then
                    // is off for the 0.5 s delay plus 1 s, then turns on again; without looping it
                    // stays off after the first on phase.
                    if (_isElectricityOn == true)
                    {
                        durationTrackTime += delta;

                        // A phase ends on the first frame whose total exceeds its duration, so it
                        // runs up to one frame long.
                        if (durationTrackTime > onDuration)
                        {
                            SetElectiricityStatus(false);
                            durationTrackTime = 0;

                            if (isLoop == true)
                            {
                                delayStar = delayLoop;
                            }
                        }
                    }
                    else
                    {
                        if (isLoop == true)
                        {
                            durationTrackTime += delta;

                            if (durationTrackTime > offDuration)
                            {
                                SetElectiricityStatus(true);
                                durationTrackTime = 0;
                            }
                        }
                    }
                }

                if (_isElectricityOn == true)
                {
                    // The line is re-aimed every frame while on, so it follows both pods as they
                    // move.
                    objLine.SetPoints(this.transform.position, _childPod.transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Unbinded pods that are not kicked hover. Sine offsets of up to 0.025 in x and y and 0.04 in
    /// z, plus up to 5 degrees of rotation, are applied only for base.UpdateTransform and then
    /// undone. Because of this, the wobble never feeds into the _position and _rotation used by
    /// movement and collision.
    /// </summary>
    protected override void UpdateTransform(float delta)
    {
        if (_unbinded && _status == ElectricPodStatus.Normal)
        {
            laviAnimTime += delta;
            var oldPosition = _position;
            _position += new Vector3(Mathf.Sin(laviPosAnimFactor.x * laviAnimTime + laviPosAnimStart.x) * 0.025f, Mathf.Sin(laviPosAnimFactor.y * laviAnimTime + laviPosAnimStart.y) * 0.025f, Mathf.Sin(laviPosAnimFactor.z * laviAnimTime + laviPosAnimStart.z) * 0.04f);
            var oldRotation = _rotation;
            _rotation = Quaternion.Euler(0, 0, _rotationAngle + Mathf.Sin(laviRotAnimStart + laviAnimTime * laviRotAnimFactor) * 5.0f);

            base.UpdateTransform(delta);

            _position = oldPosition;
            _rotation = oldRotation;
            return;
        }
        base.UpdateTransform(delta);
    }

    /// <summary>
    /// Advances the position by velocity over delta in x and y only and keeps z. It then pushes the
    /// pod out of obstacles before resolving it against the boundary shape.
    /// </summary>
    public void GetFreeMovementPositionAndVelocity(float delta, out Vector3 newPosition, out Vector3 newVelocity)
    {
        var position = new Vector3(_position.x + _velocity.x * delta, _position.y + _velocity.y * delta, _position.z);
        Vector3 newPos;

        IsCollideWithObstacle(position, out newPos, out newVelocity);
        CollideWithShape(newPos, out newPosition, out newVelocity);
    }

    /// <summary>
    /// A non-zero intersection vector means the circle overlaps an obstacle. The position is moved
    /// back by that vector, the velocity is reflected using the vector's perpendicular, and the
    /// method returns true.
    /// </summary>
    bool IsCollideWithObstacle(Vector3 position, out Vector3 newPosition, out Vector3 newVelocity)
    {
        newPosition = position;

        // Check collision with obstacle
        Vector2 intersectionVector = GetObstacleIntersectionVector(position);

        if ((intersectionVector.x != 0f) || (intersectionVector.y != 0f))
        {
            newPosition.x -= intersectionVector.x;
            newPosition.y -= intersectionVector.y;

            newVelocity = iMath.ReflectVector(_velocity, iMath.GetVectorPerpendicular(intersectionVector));
            return true;
        }

        newPosition.x = position.x;
        newPosition.y = position.y;
        newVelocity = _velocity;
        return false;
    }

    /// <summary>
    /// Only iron edges and obstacles flagged obstacleForObject count. The distance and vector are
    /// shared by ref across all calls, so the result combines the contacts as
    /// CircleSegmentIntersectionVector accumulates them; a zero vector means no contact.
    /// </summary>
    protected Vector2 GetObstacleIntersectionVector(Vector2 position)
    {
        var intersectionVector = Vector2.zero;
        var distance = 0.0f;

        foreach (IronEdge ironEdge in ironEdges)
        {
            if (ironEdge.obstacleForObject == false)
            {
                continue;
            }

            iMath.CircleSegmentIntersectionVector(ironEdge.shape.shapePoints, false, position, radius, ref distance, ref intersectionVector);
        }

        foreach (Obstacle_Normal obstacle in obstacles)
        {
            if (obstacle.obstacleForObject == false)
            {
                continue;
            }

            iMath.CircleSegmentIntersectionVector(obstacle.shape.shapePoints, false, position, radius, ref distance, ref intersectionVector);
        }
        return intersectionVector;
    }

    /// <summary>
    /// The angle is ignored because the pod collides as a circle; the boundary shape is tested with
    /// the opposite flag to the one used for obstacles.
    /// </summary>
    protected override Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
    {
        var intersectionVector = Vector2.zero;
        var distance = 0.0f;
        iMath.CircleSegmentIntersectionVector(_boundaryShape.shapePoints, true, position, radius, ref distance, ref intersectionVector);
        return intersectionVector;
    }

    /// <summary>
    /// Tests a segment against each edge of the beam outline, wrapping from the last point to the
    /// first, and returns the first hit; a beam that is off never collides and reports
    /// Vector3.zero.
    /// </summary>
    public bool IsElectricityCollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint)
    {
        if (_isElectricityOn == true)
        {
            var len = objLine.shapePoints.Length;

            for (int i = 0; i < len; ++i)
            {
                var point3 = objLine.shapePoints[i];
                var point4 = objLine.shapePoints[(i + 1) % len];
                Vector2 collideResult;

                if (iMath.SegmentsIntersection(point1, point2, point3, point4, out collideResult))
                {
                    collidePoint = collideResult;
                    return true;
                }
            }
        }

        collidePoint = Vector3.zero;
        return false;
    }

    /// <summary>
    /// A parent pod reports its beam turning on (+1) or off (-1) into the same count that this
    /// pod's own beam changes.
    /// </summary>
    public void OnMasterElectricityStatusChanged(bool status)
    {
        _electricityRetainCount += (status == true ? 1 : -1);
    }

    int _electricityRetainCount;

    /// <summary>
    /// Acts only on a real change, so repeated calls with the same status neither unbalance the
    /// retain count nor restart the sound.
    /// </summary>
    void SetElectiricityStatus(bool status)
    {
        if (_isElectricityOn != status)
        {
            _isElectricityOn = status;
            _electricityRetainCount += (status == true ? 1 : -1);
            SetChildElectricityStatus(status);

            if (objLine != null)
            {
                objLine.SetActive(status);

                if ((status == true) && _childPod)
                {
                    objLine.SetPoints(transform.position, _childPod.transform.position);
                }
            }

            if (_gameSoundManager != null)
            {
                if (status == true)
                {
                    _gameSoundManager.OnPodElectricityStart();
                }
                else
                {
                    _gameSoundManager.OnPodElectricityStop();
                }
            }
        }
    }

    /// <summary>
    /// An off notice is passed on only after an on notice has been sent, so a child never sees a
    /// decrement before its matching increment; for example, connecting while off sends nothing.
    /// </summary>
    void SetChildElectricityStatus(bool status)
    {
        if (_childPod && (childOnTriggerFired == true || status == true))
        {
            if (status == true)
            {
                childOnTriggerFired = true;
            }

            _childPod.OnMasterElectricityStatusChanged(status);
        }
    }

    /// <summary>
    /// Turns the beam off first so the child and the sound get their off notice, then destroys the
    /// line; later status changes skip the null line.
    /// </summary>
    void KillElectricity()
    {
        SetElectiricityStatus(false);

        if (objLine != null)
        {
            objLine.Destroy();
            objLine = null;
        }

        _isElectricityEnabled = false;
    }

    /// <summary>
    /// Detaches every pod whose configured child id is this pod's id, so no parent keeps a beam to
    /// this pod.
    /// </summary>
    void RemoveAllConnections()
    {
        foreach (var pod in _gameController.podCtrl.electricPods)
        {
            if (pod.childPodId == _id)
            {
                pod.DetachFromChildPod();
            }
        }
    }

    /// <summary>
    /// Runs once per pod: it detaches the pod, stops its component updates and flings the pieces.
    /// For index 0 the pod's own GameObject is launched with the unscaled force. Every later part
    /// is unparented and launched with its force and torque scaled by a random 1 to 1.25. Null
    /// entries are skipped, and each launched object gets a Remover pointing at its model.
    /// </summary>
    public virtual void Kick(Vector3 force, Vector3 torque)
    {
        if (_status != ElectricPodStatus.Kicked)
        {
            _status = ElectricPodStatus.Kicked;

            Detach();

            if (shadow != null)
            {
                shadow.SetActive(false);
            }

            this.enabled = false;

            GameObject model = null;
            GameObject part = null;

            for (int i = 0; i < parts.Length; i++)
            {
                model = parts[i];

                if (model == null)
                {
                    continue;
                }

                Vector3 partForce = force;
                Vector3 partTorque = torque;

                if (i > 0)
                {
                    part = model;

                    partForce = force * UnityEngine.Random.Range(1.0F, 1.25F);
                    partTorque = torque * UnityEngine.Random.Range(1.0F, 1.25F);
                }
                else
                {
                    part = this.gameObject;
                }

                part.transform.parent = null;

                Rigidbody rigidbody = part.GetComponent<Rigidbody>();

                if (rigidbody == null)
                {
                    rigidbody = part.AddComponent<Rigidbody>();
                }

                rigidbody.AddForce(partForce, ForceMode.Impulse);
                rigidbody.AddTorque(partTorque, ForceMode.Impulse);

                part.AddComponent<Remover>().model = model;
            }
        }
    }

    public void Detach()
    {
        _isMoving = false;
        KillElectricity();
        RemoveAllConnections();
        _gameController.podCtrl.DetachObject(this);
    }

    /// <summary>
    /// A game-triggered destroy tears down the beam and its links; any other destroy only stops the
    /// beam sound when this pod's beam is on, leaving connections alone.
    /// </summary>
    protected override void PrepareForDestroy(bool triggeredByGame)
    {
        if (triggeredByGame == true)
        {
            KillElectricity();
            RemoveAllConnections();
        }
        else
        {
            if (_gameSoundManager != null && _isElectricityOn)
            {
                _gameSoundManager.OnPodElectricityStop();
            }
        }

        base.PrepareForDestroy(triggeredByGame);
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, _radius);
    }
}
