/*
 * Base for objects placed on a BoundaryShape. It holds the game controller, shape and sound
 * manager, measures size, mesh center and pivot from the first part, and parents and places its
 * transform on Init. It uses GetShapeOnZ for depth, which is 0 here and can be overridden. It
 * records the shadow's local offset for subclasses. Destroy and OnDestroy both go through
 * PrepareForDestroy, which the _isDestroyed flag lets run once: true when the game calls Destroy,
 * false when Unity destroys the object any other way.
 */
using UnityEngine;
using miraTo;
using miraTo.Tweens;
using Holoville.HOTween;

/// <summary>
/// 场景物件
/// </summary>
public class ObjectOnShape : MonoBehaviour
{
    #region Fields
    [Header("Base Settings")]
    [SerializeField]
    protected GameObject[] _parts;              // 子物件部分

    protected GameController _gameController;

    protected BoundaryShape _boundaryShape;

    protected SoundManager _soundManager;
    /// <summary>
    /// Overwritten in Init with the shadow's local z whenever a shadow is assigned.
    /// </summary>
    protected float shadowDistanceFromStar = 0.001f;

    public GameObject shadow;
    protected Vector2 shadowScale;
    /// <summary>
    /// Taken from the shadow's local position in Init and added to this object's world position
    /// when a subclass moves the shadow.
    /// </summary>
    protected Vector3 shadowOffset;
    // 所占大小,跟随magnet的scale变化
    protected Vector3 _size;
    // 中心轴
    protected Vector3 _pivot;
    // 网格顶点中心坐标
    protected Vector3 _center;
    // 独立边区，行星这类统一在分组boundary下，流星这类独立出来
    protected bool _unbinded;
    #endregion

    #region Custom Properties
    public GameObject[] parts { get { return _parts; } }
    public Vector3 size { get { return _size; } }            // 根据part指定的网格进行计算
    public Vector3 pivot { get { return _pivot; } }              // 中心轴坐标
    public virtual Vector3 center { get { return _center; } }           // 网格中心坐标
    public bool unbinded { get { return _unbinded; } }           // 独立边区
    public GameController gameController { get { return _gameController; } }              // 关卡控制对象
    public BoundaryShape boundaryShape { get { return _boundaryShape; } }          // 边界形状
    public SoundManager soundManager { get { return _soundManager; } }              // 声音管理器
    #endregion

    #region Inits

    protected virtual void Awake()
    {
        if (_parts != null && _parts.Length > 0)
        {
            UpdateSizes();
        }
    }

    protected virtual void Start()
    {

    }

    protected virtual void Update()
    {

    }

    /// <summary>
    /// 使用递归把自己的mesh包围盒计算出来（第一个网格）
    /// 只是每个GameObject中心位置，依然是local包含了模块的位置的
    /// </summary>
    public virtual void UpdateSizes()
    {
        // A null first part leaves size, center and pivot at their previous values.
        if (_parts[0] != null)
        {
            // 设置包围盒
            Renderer render = _parts[0].GetComponent<Renderer>();
            if (render != null)
            {
                // Renderer.bounds is a world-space box that includes scale, so x and y are divided
                // by localScale to undo it: bounds 4 at scale 2 gives 2. z is left unscaled.
                _size = render.bounds.size;        //如果_parts[0]不这样就不准了.bounds包含子物体

                Vector3 m_gscale = transform.localScale;
                _size.x = _size.x / m_gscale.x;
                _size.y = _size.y / m_gscale.y;
            }
            
            // 取出自己的Mesh网格数量出来
            MeshFilter meshFilter = _parts[0].GetComponent<MeshFilter>();
            if (meshFilter != null && meshFilter.sharedMesh != null)
            {
                _center = meshFilter.sharedMesh.bounds.center;
                // Pivot is the center's offset from the half-size as a fraction of size: size.x 2
                // and center.x 0.5 give (1 - 0.5) / 2 = 0.25. A size component of 0 makes that
                // float division infinite or NaN.
                _pivot = new Vector3((_size.x * 0.5f - _center.x) / _size.x, (_size.y * 0.5f - _center.y) / _size.y, (_size.z * 0.5f - _center.z) / _size.z);
            }
        }
    }

    /// <summary>
    /// 刷新shpere的z轴抬高显示
    /// </summary>
    /// <param name="controller"></param>
    /// <returns></returns>
    protected virtual ObjectOnShape Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, Quaternion rotation, bool unbinded = false)
    {
        // References are stored before placement so that GetShapeOnZ overrides can read
        // _boundaryShape.
        this._gameController = controller;
        this._boundaryShape = shape;
        this._soundManager = SoundManager.Instance;
        this._unbinded = unbinded;

        // 修改层级
        if (shape != null) gameObject.layer = shape.gameObject.layer;

        // The parent is set first, so the localPosition and localRotation below are in the
        // parent's space.
        transform.parent = parent;

        // 设置shpere物体阴影距离
        QualityManager.QualityLevelSettings qs = QualityManager.qualitySettings;

        if (shadow != null)
        {
            // The shadow's depth, scale and offset are read once here, before this object moves.
            shadowDistanceFromStar = shadow.transform.localPosition.z;
            shadowScale = shadow.transform.localScale;
            shadowOffset = shadow.transform.localPosition;
        }

        // Without a shape, z is forced to 0 instead of asking GetShapeOnZ.
        if (this._boundaryShape != null)
        {
            // 刷新抬高.箭头、磁铁箭头、星星、黑洞、白洞，红绿喷嘴
            Vector3 v3 = new Vector3(position.x, position.y, GetShapeOnZ());

            transform.localPosition = v3;
        }
        else
        {
            transform.localPosition = new Vector3(position.x, position.y, 0);
        }

        transform.localRotation = rotation;   // rotation

        return this;
    }

    /// <summary>
    /// 根据边区决定就算本地坐标的时候，基于半径计算原点下的浮空抬高
    /// </summary>
    /// <returns></returns>
    protected virtual float GetShapeOnZ()
    {
        // Base depth is 0; subclasses return a height for the shape, which SetPath also uses for
        // every path point.
        return 0;
    }

    public Vector3 ConvertLocalPointToWorldPoint(Vector2 localPoint)
    {
        // Treats the point as lying in the parent's local space, at this object's local z minus
        // its size z; with no parent it returns Vector3.zero.
        Transform parentTraform = transform.parent;

        if (parentTraform != null)
        {
            //NOTE:位移得保持父节点及world不变
            return parentTraform.localToWorldMatrix.MultiplyPoint3x4(new Vector3(localPoint.x,
                localPoint.y, this.transform.localPosition.z - _size.z));
        }
        else
        {
            return Vector3.zero;
        }
    }
    #endregion

    #region Mothods
    protected virtual void PrepareForDestroy(bool triggeredByGame)
    {
		// Overrides must call this base method to set the flag; otherwise OnDestroy runs
		// PrepareForDestroy a second time with false.
		if(!_isDestroyed)
		{
			_isDestroyed = true;
		}
    }
    // triggeredByGame, true:auto destroy by call Destroy function; false:other reasons
    protected virtual void OnDestroy()
    {
		// Reached when Unity destroys the object without Destroy having been called first, so
		// preparation runs with false.
		if(!_isDestroyed)
		{
			PrepareForDestroy(false);
        }
    }
    private bool _isDestroyed = false;
    public void Destroy()
    {
        // The flag makes repeat calls do nothing. PrepareForDestroy runs before
        // GameObject.Destroy, so the later OnDestroy sees the flag and skips.
        if (!_isDestroyed)
        {
            PrepareForDestroy(true);
            GameObject.Destroy(this.gameObject);
        }
    }


    #endregion
}
