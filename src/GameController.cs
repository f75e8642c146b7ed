/*
 * Holds the shared state of a level for other code: physics and slice tuning, references to the
 * item controllers, touch positions, counters and flags. The Unity lifecycle methods do no work
 * here and forward each call to the matching GameHelper.Game delegate. Awake publishes the
 * instance through active before that delegate runs. Awake also switches LightController's object
 * on, and OnDestroy switches it off. Writing gameSpeed goes through a delegate instead of setting
 * the backing field. GetScreenSize measures the world-space area that the perspective camera sees
 * at an object's depth.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HedgehogTeam.EasyTouch;
using Holoville.HOTween;
using GameCore;
using miraTo;

public class GameController : MonoBehaviour 
{
	/// <summary>
	/// Assigned in Awake, so active is null until a controller has awoken, and it points at
	/// whichever controller woke most recently.
	/// </summary>
	static GameController _active;
	public static GameController active {get {return _active;}}
	
	public const float ORIGINAL_FIXED_DELTA = 0.016f;                                       // Time.fixedDeltaTime, not Time.deltaTime
	public const float ORIGINAL_TIME_SCALE = 1f;
	public const float sliceTimeOutDuration = 1.0f;                                         // 最大留存时间
	public const float safeTimeAfterShieldUsage = 0.5f;
	
	public bool isDebugMode;
	[Space(10f)]
	public Transform fxContainer;
	public Transform hudContainer;
	[Header("竹子血条prefab")]
	public GameObject bambooBarPrefab;
	public GameObject bambooSlashCounterPrefab;

	[NonSerialized]
	public BambooBar bambooBar;		// 竹子血条

	public CameraFade cameraFade;
	public Combo combo;                                                                     // Combo系统

	[NonSerialized]
	public float sliceTime;                                                                 // 踢飞时间
	[NonSerialized]
	public float slicePower;                                                                // 踢飞力度
	[Header("踢飞参数")]
	public float minSlicePower = 0.2f;
	public float slicePowerUnitSpeed = 100.0f;
	public float sliceForceRangeXmin = -2.5f;
	public float sliceForceRangeXmax = 2.5f;
	public Vector3 sliceForceMin = new Vector3(0f, 4f, -1f);
	public Vector3 sliceForceMax = new Vector3(4f, 6f, -1.5f);
	public Vector3 sliceTorqueMin = new Vector3(0f, 0f, 0f);
	public Vector3 sliceTorqueMax = new Vector3(1f, 0f, 0.5f);

	[NonSerialized]
	public static Camera cameraOrthographic;																	// For UI
	[NonSerialized]
	public static Camera cameraPerspective;																	// 背景
	[NonSerialized]
	public int pauseRetainCount;								// 暂停计数

	[NonSerialized]
	public SlashLineController slashLineCtrl;				// 滑动控制器
	[NonSerialized]
	public EasyTouch easyTouch;									// HegdehogTeam手势游戏插件
	[NonSerialized]
	public SlashSoundHelper slashSoundHelper;				// 声效插件

	//2D道具系统控制器
	[NonSerialized]
	public StarController		starCtrl;					// 星星
	[NonSerialized]
	public ObstacleController	obsCtrl;					// 障碍物
	[NonSerialized]
	public IronEdgeController	ironCtrl;					// 铁件
	[NonSerialized]
	public ElectricPodController podCtrl;					// 发电装置
	[NonSerialized]
	public FlamethrowerController flameCtrl;				// 火焰喷射器
	[NonSerialized]
	public WindBladeController	winBladeCtrl;				// 风刃
	[NonSerialized]
	public DeathRingController	ringCtrl;					// 圆圈控制器
	[NonSerialized]
	public DeathStickController	stickCtrl;					// 木棍控制器
	[NonSerialized]
	public DragonController		dragonCtrl;					// 龙控制器

	[NonSerialized]
	public SlashType			defaultSlashType;			// 默认滑动
	[NonSerialized]
	public int					swordCount;					// 滑动个数

	[NonSerialized]
	public float firstIntersectionTime;						// 第一次相交时间
	[NonSerialized]
	public bool firstIntOccured;							// 第一次相交值
	[NonSerialized]
	public bool isFirstPointOnShapeExtend;					//屏幕的touch是不是在Boundary以外
	[NonSerialized]
	public float lastActivityTimeWithoutSlash;				// 上一次滑动时间
	[NonSerialized]
	public float lastShieldUseTime;							// 上一次护盾时间
	[NonSerialized]
	public int targetSlashCount;
	[NonSerialized]
	public int remainingSlashCount;
	[NonSerialized]
	public bool touchesEnabled;
	
	/// <summary>
	/// Serialized, unlike its neighbours, so its inspector value is loaded with the scene.
	/// </summary>
	public float startSliceTime;
	
	[NonSerialized]
	public int defaultSwordCount;							// 默认剑数
	[NonSerialized]
	public BoosterType boosterToRemind;						// 道具提醒
	[NonSerialized]
	public long damageToRemindBooster;						// 道具提示
	[NonSerialized]
	public bool canShowBoosterReminder;						// 是否显示道具提示
	/// <summary>
	/// Backing field for gameSpeed; reading gameSpeed returns it, but writing gameSpeed does not
	/// touch it.
	/// </summary>
	[NonSerialized]
	public float _gameSpeed;								// 游戏速度
	/// <summary>
	/// Not written by any code in this class.
	/// </summary>
	[NonSerialized]
	public float oldGameSpeed;								// 老的速度
	[NonSerialized]
	public float ax;

	[NonSerialized]
	public bool hasLevelStarted;					// 游戏是否开始
	[NonSerialized]
	public bool isGameWaitPreBoostersForStart;		// 游戏暂停等待道具启动
	[NonSerialized]
	public BoosterType newUnlockedBooster;			// 是否解锁新的道具
	[NonSerialized]
	public bool isHelperPopupOpen;					// 辅助窗口打开
	[NonSerialized]
	public bool isAdOpen;							// 广告窗口打开状态

	[NonSerialized]
	public float slashLineZ;						// 滑动线Z轴
	[NonSerialized]
	public float slashFxDistanceFromCamera;			// 距离相机的滑动

	[NonSerialized]
	public List<Star> tmpStarsToSlice;
	
	[NonSerialized]
	public bool extraBambooBoosterActived;			// 是否启用额外竹子道具
	[NonSerialized]
	public bool extraSlashBoosterActived;			// 是否启用额外剑道具
	[NonSerialized]
	public float lastIronHitPlayTime;				// 最后一次碰撞时间

	[NonSerialized]
	public GameStatus status;						// 游戏状态
	[NonSerialized]
	public bool isPaused;							// 是否暂定
	[NonSerialized]
	public GameBackground gameBackground;			// 背景控制器

	[NonSerialized]
	public BoundaryShape boundaryShape;				// 屏幕圈
	[NonSerialized]
	public int sliceableIronObjectCount;			// 可以移除的物体数量
	[NonSerialized]
	public int removeableIronObjectCount;			// 移除的物品爱你数量
	[NonSerialized]
	public SlashType slashType;						// 滑动类型
	[NonSerialized]
	public LevelStats levelStats;					// 关卡统计
	[NonSerialized]
	public CLevelItem levelData;					// 关卡数据

	[NonSerialized]
	public float leftPercent;						// 剩余百分比
	[NonSerialized]
	public float slicePercentageModifier;

	public PowerUpController powerUpContoller;
	[NonSerialized]
	public GameSoundManager soundManager;

	[NonSerialized]
	public Vector2 touchPosOnScreen = Vector2.zero;
	[NonSerialized]
	public Vector2 lastTouchPosOnScreen = Vector2.zero;
	[NonSerialized]
	public Vector2 touchPosOnShape = Vector2.zero;
	[NonSerialized]
	public Vector2 lastTouchPosOnShape = Vector2.zero;

	/// <summary>
	/// One-element array kept so a single Plane can be passed where an array is expected.
	/// </summary>
	[NonSerialized]
	public Plane[] tmpSlicePlanes = new Plane[1];
	/// <summary>
	/// The initial capacity of 25 only presizes the list; it still grows if more intersections are
	/// added.
	/// </summary>
	[NonSerialized]
	public List<IntersectionPoint> intersections = new List<IntersectionPoint>(25);			// 相交数组

	
	/// <summary>
	/// Asymmetric property: the getter reads _gameSpeed directly, while the setter only hands the
	/// value to a delegate.
	/// </summary>
	public float gameSpeed
	{
		get { return _gameSpeed; }
		// The new speed reaches _gameSpeed only if the handler bound to SetGameSpeed_1 stores it
		// there.
		set { GameHelper.Game.SetGameSpeed_1.Invoke(value); }
	}
	#region Base Methods

	void Awake()
	{
		// Set before the Awake delegate fires, so handlers can already reach this instance through
		// active.
		_active = this;

		// 抛出Awake方法
		GameHelper.Game.Awake.Invoke();

		// Turns on the object that carries the scene light, so LightController's lighting is
		// active while a game controller exists.
		Utility.CustomSetActive(LightController.active.gameObject, true);
	}
	
	void OnDestroy()
	{
		// 抛出OnDestroy方法
		GameHelper.Game.OnDestroy.Invoke();
		// Mirrors Awake by turning the light object off when this controller is destroyed.
		Utility.CustomSetActive(LightController.active.gameObject, false);
	}
	
	void Start()
	{
		// 抛出Start方法
		GameHelper.Game.Start.Invoke();
	}
	
	void OnEnable()
	{
		// 抛出OnEnable方法
		GameHelper.Game.OnEnable.Invoke();
	}
	
	void OnDisable()
	{
		// 抛出OnDisable方法
		GameHelper.Game.OnDisable.Invoke();
	}
	
	void Update()
	{
		// 抛出Update方法
		GameHelper.Game.Update.Invoke();
	}
	
	void LateUpdate()
	{
		// 抛出LateUpdate方法
		GameHelper.Game.LateUpdate.Invoke();
	}

	#endregion

	
	#region Others
	/// <summary>
	/// 获得屏幕尺寸
	/// </summary>
	/// <returns>屏幕尺寸</returns>
	/// <param name="transform">传入游戏对象</param>
	public Vector2 GetScreenSize (Transform transform)
	{
		Camera camera = cameraPerspective;
		// Depth is taken as a plain z difference, which equals the view distance only when the
		// camera looks along world z; a camera at z -10 and an object at z 0 give 10.
		float distance = transform.position.z - camera.transform.position.z;
		// Despite the names, viewport (0,0) maps to the bottom-left corner, so tr holds the
		// bottom-left point and bl the top-right point, and both differences come out positive.
		Vector3 tr = camera.ViewportToWorldPoint(new Vector3(0, 0, distance));
		Vector3 bl = camera.ViewportToWorldPoint(new Vector3(1f, 1f, distance));
		// At distance 10 with a 60 degree vertical field of view, height is 2 x 10 x tan 30 ≈
		// 11.55, and width is that height times the camera aspect.
		float width = bl.x - tr.x;
		float height = bl.y - tr.y;
		return new Vector2(width, height);
	}

	[Header("背景陀螺仪参数")]
	public float accelerationLimit = 0.5f;
	public float accelerometerFilteringFactor = 0.3f;
	#endregion
}
