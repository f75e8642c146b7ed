/*
 * Moves an object either freely, with a velocity that bounces off a boundary, or back and forth or
 * round a loop along a polyline or spline path from PathData, and turns it by one of several
 * rotation modes. Init stores the start state, lets the base class parent and place the transform,
 * then calls SetPath. Each Update scales the frame time by the two speed factors and caps it at
 * MAX_DELTA. UpdateLogic then changes only the cached _position, _rotationAngle and _rotation, and
 * UpdateTransform copies them to the transform and the shadow. Path moves roll back and reverse
 * when GetBoundaryShapeIntersectionVector reports a crossing; here that method always returns
 * zero, so only overrides supply a real test. Quick repeated reversals tween coreSpeedFactor to
 * zero, which stops the object.
 */
using UnityEngine;
using miraTo;
using miraTo.Tweens;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Linq;

/// <summary>
/// 运动物体模块，实现物体按路径运动
/// </summary>
public class MoveableObject : ObjectOnShape
{

    /// <summary>
    /// 移动一帧最大时间间隔，用于修正卡顿后造成坐标瞬移过远，防止出boundary
    /// </summary>
    protected const float MAX_DELTA = 0.05f;

    /// <summary>
    /// 围绕中心移动速度修正系数
    /// </summary>
    [SerializeField, Range(0f, 1f)]
    protected float rotationResponseOnRoute = 0.1f;

    #region Fields
    /// <summary>
    /// When false, UpdateLogic does nothing, but UpdateTransform still writes the cached position
    /// and rotation every frame.
    /// </summary>
    [Header("Moveable Object Settings")]
    [SerializeField]
    protected bool _isMoving = true;          // 移动状态

    // 缓存
    protected Vector3 _position = Vector3.zero;
    /// <summary>
    /// Used only for free movement; its length equals _moveSpeed when set by Init or SetSpeed, and
    /// SetPath zeroes it when a valid path is given.
    /// </summary>
    protected Vector3 _velocity = Vector3.zero;
    protected Quaternion _rotation = Quaternion.identity;

    /// <summary>
    /// Heading in degrees about z; _rotation is rebuilt from it, so change this value rather than
    /// _rotation alone.
    /// </summary>
    protected float _rotationAngle = 0;
    /// <summary>
    /// Target heading for ByDirection turning; _rotationAngle eases toward it by
    /// rotationResponseOnRoute each frame.
    /// </summary>
    protected float _rotationAngleTo;

    /// <summary>
    /// Scales both the frame delta in Update and currentSpeed; SetCoreSpeedFactor tweens it through
    /// the property name "coreSpeedFactor", so renaming the property breaks that tween.
    /// </summary>
    protected float _coreSpeedFactor = 1.0f;
    [System.NonSerialized]
    public float _innerCoreSpeedFactor = 1f;

    protected MoveableRotateType _rotateType;
    #region Path
    /// <summary>
    /// Copy of the path points with z set to GetShapeOnZ; null means free movement in UpdateLogic.
    /// </summary>
    protected Vector3[] path;
    protected float pathTotalLength = 0; // 总长
    protected Direction directionOnPath; // 朝向
    /// <summary>
    /// For splines this is the iTween path percent after constant-speed resampling, not the
    /// fraction of elapsed time.
    /// </summary>
    protected float percentOnPath; // 总进度
    protected float positionOnPath; // 实际位置
    protected float durationOnPath; // 总时间
    protected float timeOnPath; // 总用时

    /// <summary>
    /// SetPath overwrites this; a spline needs more than two points and the spline flag in the
    /// data.
    /// </summary>
    protected bool isSpline = true;
    protected int splineSegments;
    /// <summary>
    /// Sample segments per unit of path length, used in SetPath: a length of 3.7 gives (int)3.7 ×
    /// 150 = 450, and a length of 0.5 gives 0, raised to the minimum of 150.
    /// </summary>
    protected const int splineSegmentsUnit = 150;
    protected bool closedPath = false;
    protected bool _hasPath = false;

    /// <summary>
    /// -1 marks that no start state has been computed yet; only the first SetPath with a valid path
    /// runs GetInitialPathPosition, and later calls reuse these cached values whatever the new data
    /// is.
    /// </summary>
    private float oTimeOnPath = -1;
    private float oPositionOnPath;
    private float oPercentOnPath;
    private float oRotationAngleOnPath;
    private Vector3 oPosition;
    #endregion

    // trace
    protected float directionChangeTime = 0;
    /// <summary>
    /// Counts reversals that came less than 0.2 s after the previous one; more than 3 of them set
    /// stacked and slow the object to zero.
    /// </summary>
    protected int shortDirectionChangeCount = 0;
    /// <summary>
    /// Once true, further quick reversals are no longer counted.
    /// </summary>
    protected bool stacked = false;

    protected float _rotationSpeed = 100f;  // 旋转速度，角度/秒

    /// <summary>
    /// Units per second; SetPath divides the path length by it to get durationOnPath.
    /// </summary>
    protected float _moveSpeed;  // 移动速度，pixel/秒

    /// <summary>
    /// Captured once in Init, so SetMovementSpeedMultiplier always scales from the starting values;
    /// calling it twice with 1.5 on a default of 2 gives 3 both times, not 4.5.
    /// </summary>
    protected float defaultSpeed;
    protected float defaultRotationSpeed;
    #endregion

    #region Custom Properties
    public bool isMoving { get { return _isMoving; } }
    public bool isRotating { get { return _rotateType != MoveableRotateType.None; } }
    public float rotationAngle { get { return _rotationAngle; } }
    public float rotationSpeed { get { return _rotationSpeed; } }
    public Vector3 position { get { return _position; } }
    public Vector3 velocity { get { return _velocity; } }
    public Quaternion rotation { get { return _rotation; } }
    public bool hasPath { get { return _hasPath; } }
    /// <summary>
    /// Depends on _rotationAngle, so the value changes as the object turns.
    /// </summary>
    public override Vector3 center
    {
        get { return _center.RotateVector(_rotationAngle); }
    }
    /// <summary>
    /// Example: _moveSpeed 2 with factors 0.5 and 1 gives 1.
    /// </summary>
    public float currentSpeed { get { return _moveSpeed * _coreSpeedFactor * _innerCoreSpeedFactor; } }

    public float coreSpeedFactor
    {
        get { return _coreSpeedFactor; }
        set { _coreSpeedFactor = value; }
    }

    protected CShapeObject objCfg;
    public virtual void SetCfg(CShapeObject _cfg)
    {
        objCfg = _cfg;
    }
    #endregion

    #region Inits

    /// <summary>
    /// 初始化函数
    /// </summary>
    protected void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 bornPosition, float bornAngle,
        float moveAngle, MoveableRotateType rotationType, float rotateSpeed, float moveSpeed, PathData pathData, bool unbinded)
    {
        // 初始化自身参数
        _rotationAngle = bornAngle;
        // The 2D born position sets x and y only; z is zero until corrected from the transform
        // after base.Init.
        _position = bornPosition;
        _rotation = Quaternion.AngleAxis(_rotationAngle, Vector3.forward);
        _rotateType = rotationType;
        _rotationSpeed = rotateSpeed;
        _moveSpeed = moveSpeed;

        // base.Init parents the transform and places it, using GetShapeOnZ for z when a shape is
        // given.
        base.Init(controller, shape, parent, bornPosition, _rotation, unbinded);

        // 在负责人之父物体挂物体后，transform.localposition会有变化（这里会有大约0.2-1.5个像素的差距），这里该正下
        _position = transform.localPosition;

        // Taken after the arguments are stored, so later speed multipliers scale the speeds passed
        // to Init.
        defaultSpeed = _moveSpeed;
        defaultRotationSpeed = _rotationSpeed;

        // 初始化速度
        float angleToRadian = moveAngle * Mathf.Deg2Rad;
        // The degree angle becomes a velocity of length _moveSpeed: moveAngle 0 with speed 2 gives
        // (2, 0), and moveAngle 90 gives about (0, 2).
        _velocity.x = Mathf.Cos(angleToRadian) * _moveSpeed;
        _velocity.y = Mathf.Sin(angleToRadian) * _moveSpeed;

        // 初始化路径运动参数
        SetPath(pathData);
    }

    #endregion

    #region Unity Functions
    /// <summary>
    /// Overrides the base Start with an empty body, so any base start-up is not run.
    /// </summary>
    protected override void Start()
    {

    }
    protected override void Update()
    {
        // Scaling the delta by both factors slows movement and rotation together; a factor of 0
        // freezes the object. With deltaTime 0.1 and factors 1, the result is capped to 0.05.
        float delta = Mathf.Min(Time.deltaTime * _coreSpeedFactor * _innerCoreSpeedFactor, MAX_DELTA);

        UpdateLogic(delta);  // 逻辑更新

        UpdateTransform(delta); // 显示渲染更新
    }
    #endregion

    #region moving
    /// <summary>
    /// 逻辑更新
    /// </summary>
    protected virtual void UpdateLogic(float delta)
    {
        if (_isMoving)
        {
            // A non-null path always wins over velocity, so free movement only happens when
            // SetPath found no usable path.
            if (path != null)
            {
                UpdatePositionByPath(delta);
            }
            else
            {
                Vector3 newPosition;
                // The proposed step is checked against the boundary, and _velocity is replaced by
                // the returned one, which is reflected after a bounce; the bool result is not used
                // here.
                CollideWithShape(new Vector3(_position.x + _velocity.x * delta, _position.y + _velocity.y * delta, _position.z),
                    out newPosition, out _velocity);

                // The real displacement, after any push-back, is passed on so that ByDirection
                // faces the way the object actually moved.
                UpdateFreeMovementRotation(delta, newPosition - _position);
                _position = newPosition;
            }
        }
    }

    /// <summary>
    /// 刷新显示
    /// </summary>
    protected virtual void UpdateTransform(float delta)
    {
        // Only here does cached state reach the transform, so code that changes _position shows no
        // result until the next Update.
        transform.localPosition = _position;
        transform.localRotation = _rotation;

        if (shadow != null)
        {
            // shadowOffset comes from the shadow's local position in the base Init but is added
            // here in world space.
            shadow.transform.position = transform.position + shadowOffset;
        }
    }

    /// <summary>
    /// 根据旋转参数更新自身旋转（非路径运动）
    /// </summary>
    /// <param name="delta">增量时间</param>
    /// <param name="positionDiff">上一次位置和现在位置的差值</param>
    /// <param name="speedFactor">速度系数</param>
    protected virtual void UpdateFreeMovementRotation(float delta, Vector3 positionDiff, float speedFactor = 1f)
    {
        if (_rotateType == MoveableRotateType.CW)
        {
            // CW lowers the angle and CCW raises it, at _rotationSpeed degrees per second scaled
            // by speedFactor.
            _rotationAngle -= _rotationSpeed * delta * speedFactor;
            _rotation = Quaternion.Euler(0, 0, _rotationAngle);
        }
        else if (_rotateType == MoveableRotateType.CCW)
        {
            _rotationAngle += _rotationSpeed * delta * speedFactor;
            _rotation = Quaternion.Euler(0, 0, _rotationAngle);
        }
        else if (_rotateType == MoveableRotateType.ByDirection)
        {
            // When the object did not move, the previous target is kept, so a stopped object does
            // not snap to angle 0.
            if (Mathf.Abs(positionDiff.x) > Mathf.Epsilon || Mathf.Abs(positionDiff.y) > Mathf.Epsilon)
                _rotationAngleTo = iMath.Angle2D(1, 0, positionDiff.x, positionDiff.y);

            // A response of exactly 1 snaps to the target; smaller values move that fraction of
            // the gap per call.
            if (rotationResponseOnRoute == 1)
            {
                _rotationAngle = _rotationAngleTo;
            }
            else if (_rotationAngleTo != _rotationAngle)
            {
                // The target is moved by whole turns until it lies within 180 degrees of the
                // current angle, so turning takes the short way: current 350 and target 10 gives
                // 10 + 360 = 370, a gap of +20 rather than -340.
                _rotationAngleTo %= 360;

                while (Mathf.Abs(_rotationAngle - _rotationAngleTo) > 180)
                {
                    if (_rotationAngleTo > _rotationAngle)
                    {
                        _rotationAngleTo -= 360;
                    }
                    else
                    {
                        _rotationAngleTo += 360;
                    }
                }

                // With a response of 0.1 and a gap of 20, this call turns 2 degrees.
                _rotationAngle += (_rotationAngleTo - _rotationAngle) * (rotationResponseOnRoute) * speedFactor;
            }

            _rotation = Quaternion.Euler(0, 0, _rotationAngle);
        }

    }
    #endregion

    #region Collider
    /// <summary>
    /// 处理碰撞边区
    /// </summary>
    protected bool CollideWithShape(Vector3 position, out Vector3 newPosition, out Vector3 newVelocity)
    {
        // Callers get the unchanged position and velocity when outVec is zero.
        newPosition = position;

        // 检查质点是否在boundaryShape 之外
        Vector2 outVec = GetBoundaryShapeIntersectionVector(position, _rotationAngle);

        // 位置不合法 -->> 反弹
        if (outVec.x != 0 || outVec.y != 0)
        {
            // outVec is taken as the overlap past the boundary, so subtracting it pulls the point
            // back.
            newPosition.x -= outVec.x;
            newPosition.y -= outVec.y;

            // The new velocity comes from iMath.ReflectVector, using a vector from
            // iMath.GetVectorPerpendicular of outVec; true tells the caller that a bounce
            // happened.
            newVelocity = iMath.ReflectVector(_velocity, iMath.GetVectorPerpendicular(outVec));

            return true;
        }

        // 位置合法 -->> 无反弹
        newPosition.x = position.x;
        newPosition.y = position.y;

        newVelocity = _velocity;

        return false;
    }
    #endregion

    #region Path Params
    /// <summary>
    /// 根据路径更新位置
    /// </summary>
    /// <param name="delta"></param>
    /// <param name="ignoreStack"></param>
    protected void UpdatePositionByPath(float delta, bool ignoreStack = false)
    {
        // 缓存状态，如果跳出boundary边缘，回退到原来的位置
        float oldTimeOnPath = timeOnPath;       // totaltime
        // These snapshots let a step that crosses the boundary be undone as a whole.
        float oldPercentOnPath = percentOnPath; // totaltime%
        float oldPositionOnPath = positionOnPath;// distance
        float oRotationAngle = _rotationAngle; //角度
        Vector3 oldPosition = _position;
        bool changeRotation = false;
        bool dirChanged = false;

        // 按照方向更新时间累计
        if (directionOnPath == Direction.Forward)
        {
            // Time runs within 0 to durationOnPath; direction decides whether it counts up or
            // down.
            timeOnPath += delta;
            // 超过路径
            if (timeOnPath > durationOnPath)
            {
                // A closed path wraps to its start, and changeRotation lets the pinpon angle count
                // the wrap as forward travel.
                if (closedPath)
                {
                    timeOnPath = 0; // 形成闭环
                    positionOnPath = 0;
                    percentOnPath = 0;
                    changeRotation = true;
                }
                else // 非闭环路径
                {
                    // An open path stops at its end and reverses: time, distance and percent are
                    // all clamped before dirChanged flips the direction.
                    timeOnPath = durationOnPath;
                    positionOnPath = pathTotalLength;
                    percentOnPath = 1;

                    dirChanged = true;
                }
            }
        }
        else
        {
            // Reverse travel mirrors the forward case: a closed path wraps to its end, and an open
            // path clamps at 0 and reverses.
            timeOnPath -= delta;
            // 超过路径
            if (timeOnPath < 0) // 反向
            {
                if (closedPath)
                {
                    timeOnPath = durationOnPath;
                    positionOnPath = pathTotalLength;
                    percentOnPath = 1;
                    changeRotation = true;
                }
                else // 非闭环路径
                {
                    timeOnPath = 0;
                    percentOnPath = 0;
                    positionOnPath = 0;

                    dirChanged = true;
                }
            }
        }

        // 计算新percent
        float percent = !closedPath
            ? TweenEase.SineEaseInOut(timeOnPath / durationOnPath)
            : timeOnPath / durationOnPath;

        // 计算新位置=percent*pathlength-position，视为位移偏移量
        float newDist = pathTotalLength * percent - positionOnPath;
        // Forbids stepping against the current direction. Sine easing on open paths can make the
        // target distance fall behind the current one, and then the step becomes 0.
        if (directionOnPath == Direction.Forward && newDist < 0
            || directionOnPath == Direction.Reverse && newDist > 0)
        {
            newDist = 0;
        }

        // 点的对象坐标，可以运用于网格对象
        Vector3 curve;

        // Boundary overlap for the new point; non-zero means the step is rolled back.
        Vector2 result;

        // 是使用spline曲线，需要找sample后的单位速度点
        if (isSpline)
        {
            // Receives the distance covered in this step, which is added to positionOnPath.
            float angle;
            // 根据segments和percent推算segment的进度,同时按照newdistance更新percent，线性增加
            percentOnPath = iMath.SplinePercentWithConstantSpeed(path, percentOnPath, newDist, splineSegments, out angle);
            positionOnPath += angle;

            curve = iTween.PointOnPath(path, percentOnPath);
        }
        else
        {
            // For polylines the eased time fraction is used as the percent directly.
            percentOnPath = percent;
            positionOnPath = pathTotalLength * percentOnPath;

            curve = iMath.PointOnLine(path, pathTotalLength, percentOnPath);
        }


        // Spin is proportional to distance travelled: the angle is distance / _moveSpeed ×
        // _rotationSpeed, so a distance of 1 at speed 2 and 100 degrees per second turns 50
        // degrees. PinponOnPath negates it, and on a wrap the jump of a whole path length is added
        // back.
        if (_rotateType == MoveableRotateType.PinponOnPath
            || _rotateType == MoveableRotateType.ReversePinponOnPath) // // 弹珠角度沿着路线变化
        {
            // 根据速度（路程/时间，rotate=path*rotateSpeed/moveSpeed）和方向更新角度
            float rotateAngle = ((changeRotation
                ? (directionOnPath == Direction.Forward
                    ? positionOnPath - oldPositionOnPath + pathTotalLength
                    : positionOnPath - oldPositionOnPath - pathTotalLength)
                : (positionOnPath - oldPositionOnPath))
                / _moveSpeed) * _rotationSpeed;
            if (_rotateType == MoveableRotateType.PinponOnPath)
            {
                rotateAngle *= -1;
            }

            _rotationAngle += rotateAngle;
        }
        // 等于连续轨迹的相切线角度
        else if (_rotateType == MoveableRotateType.ByDirection)
        {
            // Only strictly inside the path; at a clamped end the previous heading is kept.
            if (timeOnPath > 0 && timeOnPath < durationOnPath)
            {
                // 以点的坐标为准
                float iOffsetX = curve.x - _position.x;
                float iOffsetY = curve.y - _position.y;

                if (Mathf.Abs(iOffsetX) > Mathf.Epsilon || Mathf.Abs(iOffsetY) > Mathf.Epsilon)
                {
                    _rotationAngleTo = iMath.Angle2D(1, 0, iOffsetX, iOffsetY);

                    // 那段路是反方向的时候，的角度180变化，用0-360的角度减
                    if (directionOnPath == Direction.Reverse && !dirChanged ||
                        directionOnPath == Direction.Forward && dirChanged)
                    {
                        _rotationAngleTo += 180;
                    }
                }

                // 根据再位置变化上的角度跟现在角度的差距进行修改
                if (rotationResponseOnRoute == 1)
                {
                    _rotationAngle = _rotationAngleTo;
                }
                else if (_rotationAngleTo != _rotationAngle)
                {
                    // Same short-way unwrapping as in UpdateFreeMovementRotation, but here with no
                    // speedFactor on the easing.
                    _rotationAngleTo %= 360;

                    while (Mathf.Abs(_rotationAngle - _rotationAngleTo) > 180)
                    {
                        // 360度保证
                        if (_rotationAngleTo > _rotationAngle)
                        {
                            _rotationAngleTo -= 360;
                        }
                        else
                        {
                            _rotationAngleTo += 360;
                        }
                    }

                    _rotationAngle += (_rotationAngleTo - _rotationAngle) * (rotationResponseOnRoute);
                }
            }
        }
        else if (_rotateType == MoveableRotateType.CW || _rotateType == MoveableRotateType.CCW)
        {
            // Constant spin by time, independent of how far the object moved along the path.
            _rotationAngle += _rotationSpeed * delta *
                (_rotateType == MoveableRotateType.CW ? -1 : 1);
        }

        // 更新位置和角度
        UpdatePositionAndRotation(curve, _rotationAngle);

        // 检查质点是否在boundaryShape 之外
        result = GetBoundaryShapeIntersectionVector(curve, _rotationAngle);

        // 位置不合法 -->> 反弹
        if (result.x != 0 || result.y != 0)
        {
            // On a crossing, time, percent and distance are restored, and the direction is flipped
            // below, so the object bounces back along the path.
            dirChanged = true;

            timeOnPath = oldTimeOnPath;
            percentOnPath = oldPercentOnPath;
            positionOnPath = oldPositionOnPath;

            // The position and angle saved at the start of the step are restored through the
            // virtual hook, so overrides see the rollback too.
            UpdatePositionAndRotation(oldPosition, oRotationAngle);
            _rotationAngle = oRotationAngle;
        }

        // 方向反向
        if (dirChanged)
        {
            // Every end-of-path reversal and every boundary rollback flips the direction here.
            directionOnPath = (directionOnPath == Direction.Forward ? Direction.Reverse : Direction.Forward);

            if (!ignoreStack)
            {
                // Stuck check: a reversal within 0.2 s of the last one counts; the fourth such one
                // tweens coreSpeedFactor to 0 over 0.5 s, which also makes the frame delta 0.
                if (!stacked && directionChangeTime < 0.2f)
                {
                    ++shortDirectionChangeCount;

                    if (shortDirectionChangeCount > 3)
                    {
                        SetCoreSpeedFactor(0, 0.5f);
                        stacked = true;
                    }
                }

                // Each reversal restarts the timer, so only reversals that come right after one
                // another add to the count.
                directionChangeTime = 0;
            }
        }
        else
        {
            if (!ignoreStack)
            {
                // The timer measures time since the last reversal; with ignoreStack the stuck
                // check is left out entirely.
                directionChangeTime += delta;
            }
        }
    }

    /// <summary>
    /// 设置路径
    /// </summary>
    /// <param name="data"></param>
    protected virtual void SetPath(PathData data)
    {
        // Null data or fewer than two points leave path null, and the object keeps moving freely.
        if (data != null)
        {
            var pointsList = data.points;
            if (pointsList != null && pointsList.Count >= 2)
            {
                _hasPath = true;

                int count = pointsList.Count;
                float newZ = GetShapeOnZ();
                // path初始化
                path = pointsList.ToArray();

                // Every point gets the same z from GetShapeOnZ, so all path movement stays on one
                // depth.
                for (int i = 0; i < count; i++)
                {
                    path[i].z = newZ;
                }

                // 初始化方向
                directionOnPath = data.reverseDir ? Direction.Reverse : Direction.Forward;

                // isSpline为true（多节点）并且数据启用spline
                isSpline = (count > 2 && data.spline);

                // 首尾点一致则为闭路，0:x,y 等于最后一个点的x,y，为闭合路径
                closedPath = (path[0].x == path[count - 1].x && path[0].y == path[count - 1].y);

                // 计算路径总长度，闭环就按照正常比例，对于pinpon等旋转方式，模式改变，（闭环按圆环来算）
                pathTotalLength = 0;
                _velocity = Vector3.zero;

                // Exact float equality of the first and last x,y decides the loop. A closed path
                // has no ends to reverse at, so pinpon modes become constant CW or CCW spin.
                if (closedPath)
                {
                    if (_rotateType == MoveableRotateType.PinponOnPath)
                    {
                        _rotateType = MoveableRotateType.CW;
                    }
                    else if (_rotateType == MoveableRotateType.ReversePinponOnPath)
                    {
                        _rotateType = MoveableRotateType.CCW;
                    }
                }

                if (isSpline)
                {
                    // 路径实际长度由曲线比例乘以总个数
                    pathTotalLength = iTween.PathLength(path);
                    // Pinpon spin and duration both rest on this length, so it must be set before
                    // durationOnPath.
                    splineSegments = Mathf.Max((int)pathTotalLength * splineSegmentsUnit, splineSegmentsUnit);
                }
                else
                {
                    pathTotalLength = iMath.LineLength(path);
                }

                // A speed of zero or less would give a duration that is infinite or negative; the
                // tiny replacement speed makes the object so slow that it barely moves.
                if (_moveSpeed <= 0)
                {
                    Debug.LogError(this + "速度不合法:_moveSpeed = " + _moveSpeed);
                    _moveSpeed = 0.00001f;
                }

                // 时间最终就是路径长度/速度，包括spline和折线都是一样
                durationOnPath = pathTotalLength / _moveSpeed;

                // 这个路径是否初始化过了，根据time参数，设置路径属性
                if (oTimeOnPath == -1)
                {
                    // Example: path length 10 at speed 2 gives durationOnPath 5 s, which
                    // GetInitialPathPosition then samples from the start.
                    GetInitialPathPosition(data.positionOnPath, out oPositionOnPath, out oPercentOnPath, out oTimeOnPath, out oRotationAngleOnPath, out oPosition);
                }

                positionOnPath = oPositionOnPath;
                percentOnPath = oPercentOnPath;
                timeOnPath = oTimeOnPath;

                // Target and current angle are set together so that ByDirection starts without an
                // easing turn.
                _rotationAngleTo = _rotationAngle = oRotationAngleOnPath;

                UpdatePositionAndRotation(oPosition, oRotationAngleOnPath);

                // Applies the start pose to the transform at once instead of waiting for the next
                // Update.
                UpdateTransform(0.01f);
            }
        }
    }

    /// <summary>
    /// Performs the actual calculation of where the initial position of the object should be based on percentOnPath, 
    /// Sets starting rotation angle according to the direction of the movement
    /// </summary>
    /// <param name="targetPercent"></param>
    /// <param name="position"></param>
    /// <param name="percent"></param>
    /// <param name="time"></param>
    /// <param name="angle"></param>
    protected void GetInitialPathPosition(float targetPercent, out float position, out float percent, out float time,
        out float angle, out Vector3 worldPosition)
    {
        // 历史距离
        position = 0;
        // These outputs stay 0 if the first sample already passes targetPercent; for example, a
        // targetPercent of 0 leaves the object at the path start.
        percent = 0;
        time = 0;
        angle = 0;

        float iTempTimeOnPath = 0;
        float iTempPositionOnPath = 0;
        float iTempPercentOnPath = 0;
        float lastPercentOnPath = 0;

        // 以60帧为准计算
        const float step = 0.016f;

        // sample路程，直到路径长度大于totalpath
        do
        {
            // Replays the forward update in fixed 0.016 s steps, so the start point snaps to the
            // last sample at or before targetPercent, not to the exact percent.
            iTempTimeOnPath += step;

            // 记录时间点超过，则就按照全局边线走sline
            if (iTempTimeOnPath > durationOnPath)
            {
                // The last step is clamped so the sample lands exactly on the path end and the
                // loop ends after it.
                iTempTimeOnPath = durationOnPath;
            }

            // 路径是否闭合，闭合算正常始末就行，按照正常到线性插值
            float percentWithEase = !closedPath ? TweenEase.SineEaseInOut(iTempTimeOnPath / durationOnPath) : iTempTimeOnPath / durationOnPath;

            // 通过总长度计算新位置
            float newDist = pathTotalLength * percentWithEase - iTempPositionOnPath;
            if (newDist < 0)
            {
                newDist = 0;
            }

            // 根据如果是sline曲线，需根据segments重新采样计算next segment，非spline，无需segments往后插值
            if (isSpline)
            {
                float angleDelta;
                iTempPercentOnPath = iMath.SplinePercentWithConstantSpeed(path, iTempPercentOnPath, newDist, splineSegments, out angleDelta);
                iTempPositionOnPath += angleDelta;
            }
            else
            {
                iTempPercentOnPath = percentWithEase;
                iTempPositionOnPath = pathTotalLength * iTempPercentOnPath;
            }

            // 根据上一个percent值，跳出线，不采集下一个坐标
            if (iTempPercentOnPath > targetPercent)
            {
                break;
            }

            // 记录最终信息
            position = iTempPositionOnPath;
            // Keeps the previous kept percent, so the heading at the path end can be taken from
            // the last two samples.
            lastPercentOnPath = percent;
            percent = iTempPercentOnPath;
            time = iTempTimeOnPath;

        } while (iTempTimeOnPath < durationOnPath);

        // 根据最后的minpath的总距离反推世界坐标
        worldPosition = !isSpline ? iMath.PointOnLine(path, pathTotalLength, percent) : iTween.PointOnPath(path, percent);

        if (_rotateType == MoveableRotateType.ByDirection)
        {
            float iOffsetX, iOffsetY;

            if (targetPercent < 1) // 偏移角度预测下一个位置信息
            {
                // The first sample past targetPercent is ahead of the start point, so the start
                // heading points toward where the object goes next.
                Vector3 v3 = isSpline ? iTween.PointOnPath(path, iTempPercentOnPath) : iMath.PointOnLine(path, pathTotalLength, iTempPercentOnPath);
                iOffsetX = v3.x - worldPosition.x;
                iOffsetY = v3.y - worldPosition.y;
            }
            else // 否则根据沿着最后一个偏移角度
            {
                // When targetPercent is 1 or more, no later sample exists, so the heading runs
                // from the second-to-last kept sample to the last.
                Vector3 lastV3 = !isSpline ? iMath.PointOnLine(path, pathTotalLength, lastPercentOnPath) : iTween.PointOnPath(path, lastPercentOnPath);
                iOffsetX = worldPosition.x - lastV3.x;
                iOffsetY = worldPosition.y - lastV3.y;
            }

            if (Mathf.Abs(iOffsetX) > Mathf.Epsilon || Mathf.Abs(iOffsetY) > Mathf.Epsilon)
            {
                angle = iMath.Angle2D(1, 0, iOffsetX, iOffsetY);
            }
        }
        else
        {
            // Rotation modes other than ByDirection keep the current angle, which from Init is the
            // born angle.
            angle = _rotationAngle;
        }
    }
    #endregion

    #region helper
    /// <summary>
    /// Updates only the cached state; the transform changes later in UpdateTransform. Overrides can
    /// react to every placement, including rollbacks.
    /// </summary>
    protected virtual void UpdatePositionAndRotation(Vector3 newPosition, float angle)
    {
        _position = newPosition;
        _rotationAngle = angle;
        _rotation = Quaternion.Euler(0, 0, _rotationAngle);
    }

    /// <summary>
    /// A zero vector means inside; any non-zero vector is treated as the overlap that callers
    /// subtract or roll back from.
    /// </summary>
    protected virtual Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
    {
        return Vector2.zero;
    }
    #endregion

    /// <summary>
    /// Applies the specified layer to transform and all of its children
    /// </summary>
    /// <param name="newLayer">New layer</param>
    public void SetLayer(int newLayer)
    {
        // 修改shpere包括子物体的层级
        gameObject.SetLayerRecursively(newLayer);
    }

    #region Speed By Time
    public void SetCoreSpeedFactor(float to, float time, string onCompleteFunc = null)
    {
        // Clamped to 0..1, so this tween can slow the object or restore it but never speed it past
        // normal.
        to = Mathf.Clamp(to, 0f, 1f);

        TweenParms tweenParms = new TweenParms();
        tweenParms.IntId(Config.tweenIdGame);
        tweenParms.Prop("coreSpeedFactor", to);
        tweenParms.UpdateType(UpdateType.Update);

        // Null or empty names add no callback; otherwise HOTween calls the named method on this
        // GameObject when the tween ends.
        if (onCompleteFunc != null && onCompleteFunc != string.Empty)
            tweenParms.OnComplete(this.gameObject, onCompleteFunc);

        // HOTween drives the value once per Update for the given time, with the group id from
        // Config.tweenIdGame.
        HOTween.To(this, time, tweenParms);
    }

    public void _SetInnerCoreSpeedFactor(float to, float time, TweenDelegate.TweenCallback onCompleteFunc = null)
    {
        // Same clamp and tween as SetCoreSpeedFactor, but it targets the inner factor and takes a
        // delegate callback.
        to = Mathf.Clamp(to, 0f, 1f);

        TweenParms tweenParms = new TweenParms();
        tweenParms.IntId(Config.tweenIdGame);
        tweenParms.Prop("_innerCoreSpeedFactor", to);
        tweenParms.UpdateType(UpdateType.Update);

        if (onCompleteFunc != null)
            tweenParms.OnComplete(onCompleteFunc);

        HOTween.To(this, time, tweenParms);
    }

    public void SetMovementSpeedMultiplier(float multiplier)
    {
        // Move and rotation speeds scale by the same multiplier, always from the Init defaults.
        SetSpeed(defaultSpeed * multiplier, defaultRotationSpeed * multiplier);
    }

    public virtual void SetSpeed(float newSpeed, float newRotateSpeed)
    {
        // durationOnPath is computed only in SetPath, so in this class a new speed does not change
        // the timing of a path already set.
        _moveSpeed = newSpeed;
        _rotationSpeed = newRotateSpeed;

        // 初始化速度
        float velocityAngle = iMath.Angle2D(0, 0, _velocity.x, _velocity.y) * Mathf.Deg2Rad;
        _velocity.x = Mathf.Cos(velocityAngle) * _moveSpeed;
        _velocity.y = Mathf.Sin(velocityAngle) * _moveSpeed;
    }
    #endregion
}
