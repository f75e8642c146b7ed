/*
 * Runs one level of a shape-slicing game on top of a GameController, and keeps all its working
 * state in that controller's fields. Init hands the private lifecycle and gameplay handlers to
 * GameHelper.Game, so the host's Awake, Update and power-up callbacks reach this class. InitGame
 * builds the per-game controllers on its first call, then SetLevel prepares the scene. StartGame
 * builds the boundary shape, waits, and switches to Playing. EasyTouch moves then pass through
 * HandleTouch, CheckSlices, SliceShape and CreateSlices, which split the shape, fling the cut
 * piece and what lies on it, and update leftPercent until the stage is complete or failed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GameCore;
using miraTo;
using Newtonsoft.Json.Linq;
using UnityEngine;
using HedgehogTeam.EasyTouch;
using Holoville.HOTween;
using Random = UnityEngine.Random;


namespace GameLogic
{
	public class GameWrapper
	{
        /// <summary>
        /// Cache for the controller. The getter fills it from GameController.active on first read
        /// and keeps that reference afterwards, even if the static value later changes.
        /// </summary>
        private GameController _active;
        public  GameController active {
            get{
                if (_active == null)
                {
                    _active = GameController.active;
                }
                return _active;
            }
        }

        /// <summary>
        /// Effect helper created with the wrapper. It is bound to this instance in Init(levelData),
        /// so slashTrail and the other effects are only ready after the first InitGame.
        /// </summary>
        public EffectTools effect = new EffectTools();
        
        public BonusController bonusCtrl;
        public BoosterController boosterController;
        public NewScoreKeeper scoreKeeper;

        public Transform root3D;

        public GameObject bgObj;

        /// <summary>
        /// Shape materials, built once by SetStage and reused for every later stage. Index 0 comes
        /// from ShapeWoodBg, 1 from ShapeWood (both instantiated copies), and 2 is the shared
        /// ShapeWood_Inside material.
        /// </summary>
        public Material[] shapeMats;

        /// <summary>
        /// Set on the first InitGame call. Update and LateUpdate return early while it is false,
        /// because the star, iron and obstacle controllers they use are only created in
        /// Init(levelData).
        /// </summary>
        private bool m_init = false;


        /// <summary>
        /// Assigns this instance's methods to the GameHelper.Game delegate slots, so host events
        /// reach them only after this runs. Both speed slots get SetGameSpeed: the compiler picks
        /// the one-argument or two-argument overload from each slot's delegate type. Calling Init
        /// again on another wrapper replaces these handlers.
        /// </summary>
        public void Init()
        {
            GameHelper.Game.Awake = Awake;
            GameHelper.Game.Start = Start;
            GameHelper.Game.OnEnable = OnEnable;
            GameHelper.Game.OnDisable = OnDisable;
            GameHelper.Game.OnDestroy = OnDestroy;
            GameHelper.Game.Update = Update;
            GameHelper.Game.LateUpdate = LateUpdate;            
            GameHelper.Game.StartGame = StartGame;
            GameHelper.Game.SetGameSpeed_1 = SetGameSpeed;
            GameHelper.Game.SetGameSpeed_2 = SetGameSpeed;
            GameHelper.Game._Shake = Shake;
            GameHelper.Game.SliceCollidedWithIron = SliceCollidedWithIron;
            GameHelper.Game.PlayerHadDamage = PlayerHadDamage;
            GameHelper.Game.ExplodeStarByPowerUp = ExplodeStarByPowerUp;
            GameHelper.Game.UpdateIronObjectCount = UpdateIronObjectCount;
            GameHelper.Game.PlayerCollidedWithStar = PlayerCollidedWithStar;
            GameHelper.Game.OnBuddhaPowerUpStart = OnBuddhaPowerUpStart;
            GameHelper.Game.OnBuddhaPowerUpZenModeDidFinish = OnBuddhaPowerUpZenModeDidFinish;
            GameHelper.Game.OnBuddhaPowerUpDidFinish = OnBuddhaPowerUpDidFinish;
            GameHelper.Game.OnBuddhaPowerUpZenModeInterrupted = OnBuddhaPowerUpZenModeInterrupted;
            GameHelper.Game.OnBuddhaPowerUpInterrupted = OnBuddhaPowerUpInterrupted;
            GameHelper.Game.OnBuddhaPowerUpTimerRewinded = OnBuddhaPowerUpTimerRewinded;
            GameHelper.Game.OnBuddhaPowerUpZenModeStart = OnBuddhaPowerUpZenModeStart;
            GameHelper.Game.ChageStarToBambooByPowerUp = ChageStarToBambooByPowerUp;
            GameHelper.Game.FreezeStarByPowerUp = FreezeStarByPowerUp;
            GameHelper.Game.DestroyObstacleByThunderbolt = DestroyObstacleByThunderbolt;
            GameHelper.Game.OnPowerSlashPowerUpDidFinished = OnPowerSlashPowerUpDidFinished;
            GameHelper.Game.OnPowerSlashPowerUpStart = OnPowerSlashPowerUpStart;
            GameHelper.Game.OnPowerSlashPowerUpInterrupted = OnPowerSlashPowerUpInterrupted;
            GameHelper.Game.OnDragonBreathPowerUpUsed = OnDragonBreathPowerUpUsed;
            GameHelper.Game.OnExtraSlashPowerUpUsed = OnExtraSlashPowerUpUsed;
            GameHelper.Game.OnPowerUpShowStart = OnPowerUpShowStart;
            GameHelper.Game.OnExtraBambooPowerUpUsed = OnExtraBambooPowerUpUsed;
            GameHelper.Game.OnExtraSwordPowerUpUsed = OnExtraSwordPowerUpUsed;
            GameHelper.Game.OnPowerUpShowEnd = OnPowerUpShowEnd;
            GameHelper.Game.DetachObject = DetachObject;
        }

        /// <summary>
        /// Host Awake handler. It sets up global state the rest of the class relies on: the two
        /// static cameras, single-touch input, HOTween defaults, the booster, bonus and slash-line
        /// controllers, and cached references to CameraFade, EasyTouch and the sound manager.
        /// </summary>
        private void Awake()
        {
            active.status = GameStatus.Initializing;
            active.gameSpeed = 1f;

            GameController.cameraOrthographic = CSingleton<GameCore.UI.CUIManager>.Instance.uiCamera;
            GameController.cameraPerspective = Camera.main;

            // With multi-touch off, one finger drives the slash, which is why touchPosOnScreen and
            // lastTouchPosOnScreen track a single pointer.
            Input.multiTouchEnabled = false;

            QualityManager.Init();

            HOTween.Init(false, false, true);
			HOTween.EnableOverwriteManager(false);
			// New HOTween tweens default to a time-scale independent update. They keep running
			// when SetGameSpeed drives Time.timeScale to 0, as it does during the stage refresh
			// animation.
			HOTween.defUpdateType = Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate;

            // Reusable buffer that CreateSlices clears and refills on each cut, avoiding a new
            // list per slice. The capacity of 10 is only a starting size.
            active.tmpStarsToSlice = new List<Star>(10);

            // FindObjectOfType returns null when no active PowerUpController exists. ClearGame and
            // StartGame then fail with a NullReferenceException, so the scene must contain one.
            active.powerUpContoller = UnityEngine.Object.FindObjectOfType<PowerUpController>();
            boosterController = new BoosterController();
            bonusCtrl = new BonusController();
            active.slashLineCtrl = new SlashLineController();            
            active.cameraFade = active.GetComponent<CameraFade>();

            active.easyTouch = EasyTouch.instance;
            active.soundManager = (GameSoundManager) SoundManager.Instance;
        }

        private void Start()
        {
        }

        /// <summary>
        /// Subscriptions here are removed in UnregisterEvents, which both OnDisable and OnDestroy
        /// call. Removing a handler that is not attached is a no-op for C# events, so the second
        /// removal is harmless. Every OnEnable must be balanced by a disable, or each handler runs
        /// more than once per event.
        /// </summary>
        private void OnEnable()
		{
            EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
            EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
            EventManager.OnPowerComboStart += OnPowerComboStart;
            EventManager.OnPowerComboEnd += OnPowerComboEnd;
            EventManager.OnBonusUsed += OnBonusUsed;
            EventManager.OnObjectActionVisibilityChanged += OnObjectActionVisibilityChanged;

            EasyTouch.On_TouchStart += OnTouchStart;
			EasyTouch.On_TouchDown += OnTouchDown;
			EasyTouch.On_TouchUp += OnTouchUp;
		}

        private void OnDisable()
		{
            UnregisterEvents();
		}

        /// <summary>
        /// Restores the normal speed and music pitch, which Buddha lowers. DoStatisticsJobs must
        /// run before levelStats.Dispose, because it reads levelStats to send the data. The static
        /// cameras are nulled so they do not outlive the scene.
        /// </summary>
        private void OnDestroy()
        {
            active.gameSpeed = 1f;

            if (MusicManager.Instance != null)
            {
                MusicManager.Instance.SetPitch(1f, 0f);
            }

            DoStatisticsJobs();

            if (active.levelStats != null)
            {
                active.levelStats.Dispose();    
            }

            GameController.cameraPerspective = null;
            GameController.cameraOrthographic = null;


            // The boundary shape and the 3D root are destroyed explicitly, because this class is
            // not a component and Unity does not tear them down with it.
            if (active.boundaryShape != null)
            {
                active.boundaryShape.Destroy();
                active.boundaryShape = null;
            }

            if (root3D != null)
            {
                UnityEngine.Object.Destroy(root3D.gameObject);
                root3D = null;
            }

            UnregisterEvents();
        }

        private void UnregisterEvents()
        {
            EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
            EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
            EventManager.OnPowerComboStart -= OnPowerComboStart;
            EventManager.OnPowerComboEnd -= OnPowerComboEnd;
            EventManager.OnBonusUsed -= OnBonusUsed;
            EventManager.OnObjectActionVisibilityChanged -= OnObjectActionVisibilityChanged;

            EasyTouch.On_TouchStart -= OnTouchStart;
			EasyTouch.On_TouchDown -= OnTouchDown;
			EasyTouch.On_TouchUp -= OnTouchUp;
        }

        /// <summary>
        /// Per-frame timeout and hazard check for a slash in progress. Timing uses unscaled time,
        /// so a Buddha slow-down does not stretch the one-second window.
        /// </summary>
        private void Update()
        {
            if (!m_init)
                return;

            if (!active.isPaused)
            {
                float deltaTime = Time.deltaTime;

                // firstIntOccured is set by UpdateIntersections when the swipe segment first meets
                // the shape outline. Until then no slice timing is running.
                if (active.status == GameStatus.Playing && active.firstIntOccured)
                {
                    active.sliceTime = Time.unscaledTime - active.firstIntersectionTime;
                    // Under one second since the first intersection, the current segment is tested
                    // against hazards. After that SliceCanceled clears the slice state. Example:
                    // first intersection at 10.0 s and now 11.2 s gives a sliceTime of 1.2, so the
                    // slice is cancelled.
                    if (active.sliceTime < 1f)
                    {
                        bool shouldCheckObstacles = true;
                        // During the tutorial, star, electricity, flame, wind blade, ring, stick
                        // and dragon checks are skipped and only CheckObstacleCollide runs.
                        if (!CSingleton<TutorialMgr>.Instance.isTutorialEnabled)
                        {
                            // The hazard checks run in a fixed order and stop at the first hit. A
                            // hit suppresses the obstacle check, so one segment is charged for at
                            // most one of these.
                            if (active.starCtrl.CheckStarsCollidesSegment(active.lastTouchPosOnShape, active.touchPosOnShape))
                            {
                                shouldCheckObstacles = false;
                            }
                            else if (active.podCtrl.CheckElectricityCollidesSegment(active.lastTouchPosOnShape,
                                active.touchPosOnShape, false))
                            {
                                shouldCheckObstacles = false;
                            }
                            else if (active.flameCtrl.CheckFlamethrowerFlameCollidesSegment(active.lastTouchPosOnShape,
                                active.touchPosOnShape, false))
                            {
                                shouldCheckObstacles = false;
                            }
                            else if (active.winBladeCtrl.CheckWindBladeCollidesSegment(active.lastTouchPosOnShape,
                                active.touchPosOnShape))
                            {
                                shouldCheckObstacles = false;
                            }
                            else if (active.ringCtrl.CheckAndHandleDeathRingCollidesSegment(active.lastTouchPosOnShape,
                                active.touchPosOnShape))
                            {
                                shouldCheckObstacles = false;
                            }
                            else if (active.stickCtrl.CheckAndHandleDeathStickCollidesSegment(active.lastTouchPosOnShape,
                                active.touchPosOnShape))
                            {
                                shouldCheckObstacles = false;
                            }
                            else if (active.dragonCtrl.CheckDragonCollidesSegment(active.lastTouchPosOnShape,
                                active.touchPosOnShape))
                            {
                                shouldCheckObstacles = false;
                            }
                        }

                        if (shouldCheckObstacles)
                        {
                            CheckObstacleCollide(active.lastTouchPosOnShape, active.touchPosOnShape);
                        }
                    }
                    else
                    {
                        SliceCanceled();
                    }
				}

                // Gets Time.deltaTime, which Time.timeScale scales. It is not called while paused,
                // so paused time is not counted.
                active.levelStats.Update(deltaTime);

                
            }
        }

        /// <summary>
        /// Runs the star, iron and obstacle controllers after all Update calls. Unlike Update, it
        /// does not check isPaused.
        /// </summary>
        private void LateUpdate()
        {
            
            if (!m_init)
                return;

            active.starCtrl.LateUpdate();
            active.ironCtrl.LateUpdate();
            active.obsCtrl.LateUpdate();
            
        }

        /// <summary>
        /// Entry point for loading a level. ClearGame resets the slash type and power-ups before
        /// anything else, and the first call also creates the per-game controllers. Awake must have
        /// run first. The callback is invoked directly and synchronously, so it must not be null.
        /// </summary>
        public void InitGame(CLevelItem levelData, Action callback)
        {

			ClearGame();
            if (!m_init)
            {
                m_init = true;
                Init(levelData);
            }
            SetLevel(levelData);
            callback();
        }

		/// <summary>
		/// Creates the slash-sound helper and the nine object controllers on the GameController,
		/// then initialises boosters, the Combo singleton and the effects. Because of m_init it
		/// runs once per wrapper, and later levels reuse these controllers.
		/// </summary>
		private void Init(CLevelItem levelData)
		{
			active.slashSoundHelper = new SlashSoundHelper(active.soundManager);
			active.starCtrl = new StarController();
			active.obsCtrl = new ObstacleController();
			active.ironCtrl = new IronEdgeController();
			active.podCtrl = new ElectricPodController();
			active.flameCtrl = new FlamethrowerController();
			active.winBladeCtrl = new WindBladeController();
			active.ringCtrl = new DeathRingController();
			active.stickCtrl = new DeathStickController();
			active.dragonCtrl = new DragonController();


            boosterController.InitGame();
            CMonoSingleton<Combo>.Instance.InitGame();
            effect.Init(this);
		}

        /// <summary>
        /// Starts play for the loaded level. Boosters, bonuses and power-ups are started before
        /// combo.Init, which receives the power-up controller, the sound manager and the level
        /// stats. The daily relive counter is reset, and touches stay off until
        /// StartStageAfterAllChecks turns them on about half a second later.
        /// </summary>
        public void StartGame()
        {            
            boosterController.StartGame();
            bonusCtrl.StartGame();
            GameController.active.powerUpContoller.StartGame();
            active.combo.Init(active.powerUpContoller, active.soundManager, active.levelStats);
			CSingleton<PlayerData>.Instance.data.dailyData.currentRelive = 0;
            SetInteractionEnabled(false);
            StartGame(0.5f);            
            EventManager.GameReady();
        }

		public void ClearGame()
		{
			// Puts the slash type back to Normal, which also updates the trail, and resets every
			// power-up state before a new level is loaded.
			SetSlashType(SlashType.Normal);
            active.powerUpContoller.ResetAll();
		}

        /// <summary>
        /// Restarts the current level from scratch. Clearing hasLevelStarted makes the next
        /// StartStageAfterAllChecks raise LevelStart again. Objects are detached before
        /// Reset(false) because SetStage rebuilds the shape and places fresh obstacles, so there is
        /// no need to reset the old game objects.
        /// </summary>
        public void ResetLevel()
        {
            SetSlashType(SlashType.Normal);
            active.powerUpContoller.Clear();
            active.hasLevelStarted = false;
			
            active.extraSlashBoosterActived = active.extraBambooBoosterActived = false;

            scoreKeeper.Reset();
			SetSwordCount(active.defaultSwordCount, false);
            UnlinkAllShapeObjects();
            Reset(false);
            SetStage();
        }

        /// <summary>
        /// Reset game objects, get it ready for the next run.
        /// </summary>
        public void Reset(bool resetGameObjects)
        {
            HOTween.Kill(Config.tweenIdGame);
            EventManager.GameReset();

            active.lastTouchPosOnShape = Vector2.zero;
            active.touchPosOnShape = Vector2.zero;
            active.isPaused = false;
            active.pauseRetainCount = 0;

            ClearCurrentSliceVariables();
            active.starCtrl.Reset();

            active.sliceableIronObjectCount = 0;
            active.removeableIronObjectCount = 0;

            // A leftPercent of 1 means none of the area needed to pass has been removed yet.
            active.leftPercent = 1f;
            active.gameSpeed = 1f;

            active.ironCtrl.Reset();
            active.obsCtrl.Reset();

            // The true branch is the in-stage refresh path. The existing shape, bar, slash count,
            // obstacles and combo are restored, and every object's speed factor is set to 0 at
            // once, so nothing moves until ReStartStage ramps it back up.
            if (resetGameObjects)
            {
                if (active.boundaryShape != null)
                {
                    active.boundaryShape.ResetAll();
                }

                if (active.bambooBar != null)
                {
                    active.bambooBar.ResetBar();
                }

                if (active.targetSlashCount > 0)
                {
                    SetRemainingSlashCount(active.targetSlashCount, false, false, false);
                }                

                SetObstacles();

                active.combo.Clear();

                ChangeAllObjectsSpeedFactor(0f, 0f);
            }

            EventManager.GameLateReset();
            EventManager.LevelRestarted();

            // Tells the game UI to reset its level display after both reset events have fired.
            UIMgr.Get(UUID.Game).Call("ResetLevel");
        }

        /// <summary>
        /// The sword count comes from game setting 101 and becomes the default that ResetLevel and
        /// OnExtraSwordPowerUpUsed build on. A new LevelStats is created on every call, after
        /// SetScene, and InitScoreKeeper runs last.
        /// </summary>
        public void SetLevel(CLevelItem data)
        {

			active.defaultSwordCount = CSingleton<GameDataMgr>.Instance.cfg.GetGameSettingById(101).IntValue;
			active.slashType = active.defaultSlashType = SlashType.Normal;
			SetSwordCount(active.defaultSwordCount, false);

            active.levelData = data;

            SetScene(active.levelData);
            active.levelStats = new LevelStats(active);
             InitScoreKeeper(data);
        }

        /// <summary>
        /// The background object is instantiated only once and reused. Its texture is set on the
        /// shared material, which in Unity changes every renderer that uses that material. Each
        /// call creates a new "Bg" container, moves the content under it, and attaches a
        /// GameBackground with a z offset of 0.3.
        /// </summary>
        private void SetScene(CLevelItem levelData)
        {
            GameRes res = Singleton<GameLogicMgr>.Instance.res;

            if (bgObj == null)
            {
                var prefab = Singleton<GameLogicMgr>.Instance.res.GetPrefab("pfbGame_Bg");
                if (prefab != null)
                    bgObj = UnityEngine.Object.Instantiate(prefab);
            }
            if (bgObj == null)
            {
                Debug.LogError("找不到Bg! Filename: Game_Bg");
            }
            else
            {
                // GetComponent returns null if the prefab lacks a MeshRenderer or, a few lines
                // further on, a Background. The code then throws, so the prefab must carry both.
                bgObj.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = res.GetTexture2D("Game_BG");

                GameObject container = new GameObject("Bg");

                var bgObjTran = bgObj.transform;
                {
                    bgObjTran.name = "Content";
                    bgObjTran.SetParent(container.transform, false);
                    bgObjTran.localPosition = Vector3.zero;

                    active.gameBackground = container.AddComponent<GameBackground>();
                    active.gameBackground.Init(new Vector3(0f, 0f, 0.3f));
                    
                    var bgMonoScript = bgObj.GetComponent<Background>();
                    bgMonoScript.UpdateContent();
                }
            }

            // The stage bar is initialised with the level data and stage index 0, matching the
            // stage index that SetStage() sends to the UI.
            UIMgr.Get(UUID.Game).Call("StageBar_Init", levelData, 0);
        }

        /// <summary>
        /// Clears the combo, shows stage 0 on the stage bar, and rebuilds the stage from the stored
        /// level data.
        /// </summary>
        private void SetStage(bool withAnimation = false)
        {
            CMonoSingleton<Combo>.Instance.Clear();
            UIMgr.Get(UUID.Game).Call("StageBar_SetCurrentStage", 0);
            SetStage(active.levelData, withAnimation);
        }

        /// <summary>
        /// Builds a fresh BoundaryShape for the stage and destroys any previous one first. The
        /// booster reminder is turned off here, because boosterToRemind is set to None just before
        /// the flag is derived from it.
        /// </summary>
        private void SetStage(CLevelItem stageData, bool withAnimation)
        {
            active.levelData = stageData;

            boosterController.GetBoosters(out var tmpBoosters, out active.newUnlockedBooster);

			active.boosterToRemind = BoosterType.None;
            active.canShowBoosterReminder = active.boosterToRemind != BoosterType.None;

            if (active.boundaryShape != null)
            {
                active.boundaryShape.Destroy();
            }

            GameObject boundaryShapeObj = new GameObject("Shape");
            active.boundaryShape = boundaryShapeObj.AddComponent<BoundaryShape>();

            // The settings and the UV mode are passed straight to the mesh creator. The shape's
            // look depends on them together with shapeMats.
            MeshCreatorSettings settings = new MeshCreatorSettings(0.01f, 0.99f);
            settings.uvModel = MeshCreatorSettings.enUVMode.GreaterOrEqualHeight;            
            
            if (shapeMats == null)
            {
                GameRes res = Singleton<GameLogicMgr>.Instance.res;
                var tex0 = res.GetTexture2D("Shape_Wood");
                shapeMats = new UnityEngine.Material[3];
				var mat0 = UnityEngine.Object.Instantiate(res.GetMaterial("ShapeWood")); 
				var matBound0 = UnityEngine.Object.Instantiate(res.GetMaterial("ShapeWoodBg")); 
				var matSlice0 = res.GetMaterial("ShapeWood_Inside");
                mat0.mainTexture = tex0;
                matBound0.mainTexture = res.GetTexture2D("Shape_Wood_Bg");
                shapeMats[0] = matBound0;                
                shapeMats[1] = mat0;
                shapeMats[2] = matSlice0;                
            }
            // Init runs before isDebugMode is copied onto the shape, so the shape only receives
            // the flag through that argument during setup.
            active.boundaryShape.Init(active, stageData, settings, active.isDebugMode, shapeMats);

            if (active.isDebugMode)
            {
                active.boundaryShape.isDebugMode = active.isDebugMode;
            }

            if (withAnimation)
            {                
                BoundaryShape shape = active.boundaryShape;
                var qSettings = QualityManager.qualitySettings;
                shape.SwipeInAnimation(0.4f, qSettings.gameQuality != QualityManager.QualityLevel.High ? 0.25f : 0f);
            }


            // The slash line sits 0.01 from the shape's front Z, and SetStageUI hands this depth
            // to the slash line controller.
            active.slashLineZ = active.boundaryShape.frontZ - 0.01f;

			// The world depth in front of the perspective camera at which OnTouchStart and
			// HandleTouch draw the slash trail.
			active.slashFxDistanceFromCamera = 8f;

            // Zero switches off the limited-slash rule: SetStageUI and OnShapeSliced only track
            // remaining slashes while targetSlashCount is above 0.
            active.targetSlashCount = 0;

            SetStageUI(stageData, withAnimation);
            SetObstacles(true);
            // Objects are placed with a speed factor of 0, so they stay still until a start path
            // ramps them to 1.
            ChangeAllObjectsSpeedFactor(0f, 0f);
						

            EventManager.StageReady();
        }

        /// <summary>
        /// The bamboo bar is instantiated from the hidden prefab on the first stage and reused
        /// after that, with only a reset. The slash line controller needs the new shape's
        /// fxContainer, so this must run after boundaryShape is created.
        /// </summary>
        private void SetStageUI(CLevelItem stageData, bool withAnimation)
        {
            Utility.CustomSetActive(active.bambooBarPrefab, false);
            if (active.bambooBar == null)
            {
                active.bambooBar = UnityEngine.Object.Instantiate(active.bambooBarPrefab).GetComponent<BambooBar>();
                Utility.CustomSetActive(active.bambooBar.gameObject, true);
                (active.bambooBar.transform as RectTransform).SetParent(active.bambooBarPrefab.transform.parent, false);
				active.bambooBar.Init();
			}
			else
			{
				active.bambooBar.ResetBar();
			}
			
            // The bar starts full (1) and animates there over 0.5, matching leftPercent being 1 at
            // the start of a stage.
            active.bambooBar.SetTargetPercentage(1f, 0.5f);

            var powerUpController = active.powerUpContoller;

            active.slashLineCtrl.Init(
                active.slashType,
                active.slashLineZ,
                active.boundaryShape.fxContainer
            );
            

            if (active.targetSlashCount > 0)
            {
                SetRemainingSlashCount(active.targetSlashCount, false, withAnimation, false);
            }
        }

        private void ReStartStage()
        {
            ReStartStage(0f);
        }

        /// <summary>
        /// Restart after a stage refresh. When the level has not started yet and pre-boosters
        /// exist, it goes through the pre-booster path. Otherwise it ramps all objects to speed 1
        /// over one second and waits for StartStageAfterAllChecks. Music starts only once the
        /// awaited part is done. As an async void method, its exceptions cannot be observed by the
        /// caller.
        /// </summary>
        private async void ReStartStage(float delay)
        {
            active.status = GameStatus.Starting;
            active.gameSpeed = 1f;

            if (!active.hasLevelStarted && ShouldOfferPrebooster())
            {
                if (delay > 0f)
                {
                    await StartStageWithPreBoosterOffer(delay);
                }
                else
                {
                    StartStageWithPreBoosterOffer();
                }
            }
            else
            {
                ChangeAllObjectsSpeedFactor(1f, 1f);
                await StartStageAfterAllChecks(delay);

                // The booster reminder ends once damageToRemindBooster has counted down to 0 or
                // below in BreakTheSword.
                if (active.canShowBoosterReminder && active.damageToRemindBooster <= 0)
                {
                    active.canShowBoosterReminder = false;
                }
            }

            PlayGameMusic();
        }

        /// <summary>
        /// Objects are detached before the swipe-out, so they are not carried off with the leaving
        /// shape. boundaryShape is then nulled so no later call touches the shape being animated
        /// away.
        /// </summary>
        private void ClearStageForNextStage()
        {
            // Clear current stage for next stage.
            if (active.boundaryShape != null)
            {
                UnlinkAllShapeObjects();
                active.boundaryShape.SwipeOutAnimation(0.5f, true);
                active.boundaryShape = null;
            }
        }


        // {{ Touches handling
        private void OnTouchStart(Gesture gesture)
		{            
            if (!active.touchesEnabled)
            {
                return;
            }

            active.touchPosOnScreen = gesture.startPosition;
            active.lastTouchPosOnScreen = active.touchPosOnScreen;
			active.touchPosOnShape = GetShapeTouchPosition(active.lastTouchPosOnScreen);
            active.lastTouchPosOnShape = active.touchPosOnShape;
            active.startSliceTime = Time.time;
            active.isFirstPointOnShapeExtend = false;

            // The trail is drawn at slashFxDistanceFromCamera (8) in front of the perspective
            // camera, not at the shape's depth.
            Vector3 vec = GameController.cameraPerspective.ScreenToWorldPoint(new Vector3(active.touchPosOnScreen.x, active.touchPosOnScreen.y, active.slashFxDistanceFromCamera));
            effect.slashTrail.Draw(vec);
            active.slashSoundHelper.OnTouchStart(active.touchPosOnScreen);
            // Resetting the bonus timestamp to 0 means the 0.15-second block in CheckSlices does
            // not apply to this swipe once the game has run that long.
            active.lastActivityTimeWithoutSlash = 0f;
        }

        private void OnTouchDown(Gesture gesture)
		{
            if (!active.touchesEnabled)
            {
                return;
            }

            // Each move is handled like the release: HandleTouch shifts the previous position into
            // the last slot before using the new one.
            Vector3 screenPosition = gesture.position;
            HandleTouch(screenPosition);
		}        

        /// <summary>
        /// The release position is processed first, so a swipe that ends just outside the shape can
        /// still complete a cut. Positions and slice state are then zeroed. The sound helper
        /// receives the zeroed screen position because it is cleared before that call.
        /// </summary>
        private void OnTouchUp(Gesture gesture)
        {
            if (!active.touchesEnabled)
            {
                return;
            }

            Vector3 screenPosition = gesture.position;
            HandleTouch(screenPosition);

            active.touchPosOnScreen = Vector2.zero;
            active.lastTouchPosOnScreen = Vector2.zero;
            active.touchPosOnShape = Vector2.zero;
            active.lastTouchPosOnShape = Vector2.zero;

            ClearCurrentSliceVariables();

            effect.slashTrail.Stop();
            active.slashSoundHelper.OnTouchEnd(active.touchPosOnScreen);
        }

        // }} 

        // {{ Stage action handlers ---------------------------------------------
        private void UnlinkAllShapeObjects()
        {
            active.starCtrl.DetachAll();
            active.ironCtrl.DetachAll();
			active.obsCtrl.DetachAll();
			active.podCtrl.DetachAll();
            active.winBladeCtrl.DetachAll();
			active.flameCtrl.DetachAll();
			active.ringCtrl.DetachAll();
			active.stickCtrl.DetachAll();
			active.dragonCtrl.DetachAll();
		}

        /// <summary>
        /// Sets Starting, builds the stage, and starts it through the pre-booster check path, whose
        /// own half-second wait leads to Playing. Music begins straight away rather than after that
        /// wait.
        /// </summary>
        private void StartGame(float delay = 0f)
		{
            
            active.status = GameStatus.Starting;
            SetStage();

            StartStageWithPreBoosterCheck();
            PlayGameMusic();
		}

        /// <summary>
        /// True when BoosterController reports at least one pre-booster. A null list counts as
        /// none.
        /// </summary>
        private bool ShouldOfferPrebooster()
        {
            List<BoosterType> preBoosters = BoosterController.GetPreBoosters();
            return preBoosters != null && preBoosters.Count > 0;
        }

        /// <summary>
        /// Waits the given real time with Task.Delay, which ignores Time.timeScale, then takes the
        /// pre-booster start path.
        /// </summary>
        private async System.Threading.Tasks.Task StartStageWithPreBoosterOffer(float delay)
        {
            await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(delay));
            StartStageWithPreBoosterOffer();
        }

        private void StartStageWithPreBoosterOffer()
        {
            StartStageWithPreBoosterCheck();
        }

        /// <summary>
        /// Both pre-booster paths end here. Objects ramp to full speed over one second while play
        /// is enabled after 0.5 seconds.
        /// </summary>
        private async void StartStageWithPreBoosterCheck()
        {
            ChangeAllObjectsSpeedFactor(1f, 1f);
            await StartStageAfterAllChecks(0.5f);
        }

        private async System.Threading.Tasks.Task StartStageWithPreBoosterCheck(float delay)
        {
            await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(delay));
            StartStageWithPreBoosterOffer();
        }

        /// <summary>
        /// Final step of every start path. After the real-time delay the status becomes Playing and
        /// touches are enabled. LevelStart fires only for the first stage of a level, while
        /// StageStart fires on every call. With Unity's synchronization context, the code after the
        /// await runs on the main thread.
        /// </summary>
        private async System.Threading.Tasks.Task StartStageAfterAllChecks(float delay)
        {
            bool wasLevelStarted = active.hasLevelStarted;
            await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(delay));

            active.status = GameStatus.Playing;
            
            SetInteractionEnabled(true);
            if (!active.hasLevelStarted)
            {
                active.hasLevelStarted = true;
                EventManager.LevelStart();
            }

            EventManager.StageStart();
        }

        #region Pause / Resume
        
        /// <summary>
        /// Pause game. All tweens are paused. All the others that do not use tweens must check
        /// the <see cref="GameController.isPaused"/>.
        /// </summary>
        public void Pause()
        {
            active.pauseRetainCount++;
            if (!active.isPaused)
            {
                active.isPaused = true;

                HOTween.Pause(Config.tweenIdGame);

                DOTween.Pause(Config.tweenIdGame);

                SetInteractionEnabled(false);

                // oldGameSpeed keeps the speed in effect before the pause, such as a Buddha
                // slow-down, so Resume can restore it instead of forcing 1.
                active.oldGameSpeed = active.gameSpeed;
                active.gameSpeed = 0f;

                EventManager.GamePaused();
            }
        }

        public bool IsPaused()
        {
            return active.isPaused;
        }

        public bool IsGaming()
        {
            return active.status == GameStatus.Playing;
        }

		/// <summary>
		/// With a count of 0 this does nothing, so an extra Resume cannot drive the counter
		/// negative. Passing false for enableInteractions resumes the game while leaving touches
		/// off.
		/// </summary>
		public void Resume(bool enableInteractions = true)
        {

            if (active.pauseRetainCount != 0)
			{
                active.pauseRetainCount--;
                if (active.pauseRetainCount <= 0)
                {
                    active.isPaused = false;

                    HOTween.Play(Config.tweenIdGame);
                    DOTween.Play(Config.tweenIdGame);

                    if (enableInteractions)
                    {
                        SetInteractionEnabled(true);
                    }

                    active.gameSpeed = active.oldGameSpeed;
                    EventManager.GameResumed();
                }
            }
        }        
        #endregion Pause/Resume

        /// <summary>
        /// Places the level's stars, normal obstacles, electric pods, flamethrowers (from the
        /// lasers data) and death rings onto their controllers.
        /// </summary>
        private void SetObstacles(bool isInit = false)
        {
            CLevelItem data = active.levelData;

            active.starCtrl.SetStars(data);
            active.obsCtrl.SetObstacles(data.obs_normal);
            active.podCtrl.SetElectricPod(data.electricPods);
            active.flameCtrl.SetFlamethrowers(data.lasers);
            active.ringCtrl.SetDeathRings(data.deathRings);
        }

        /// <summary>
        /// 停止游戏, 减慢所有物体的运动.
        /// </summary>
        /// <param name="slowDownTime">减慢所用的时间.</param>
        public void Stop(float slowDownTime = 1.5f, Action callback = null)
        {
            ChangeAllObjectsSpeedFactor(0f, slowDownTime, callback);
			SetInteractionEnabled(false);
        }

        /// <summary>
        /// Reverses Stop. Objects ramp back to speed 1 over speedUpTime, and touches return only
        /// after that much real time, so the player cannot slash half-frozen objects.
        /// </summary>
        public async void ResumeStoppedGame(float speedUpTime = 0.5f)
        {
            await _ResumeStoppedGame(speedUpTime);
        }

        private async System.Threading.Tasks.Task _ResumeStoppedGame(float speedUpTime)
        {
            ChangeAllObjectsSpeedFactor(1f, speedUpTime);
            await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(speedUpTime));

            SetInteractionEnabled(true);
        }

        /// <summary>
        /// 执行几项工作当关卡失败.
        /// </summary>
        public void StageFailed()
        {
			if (active.status != GameStatus.StageFailed && active.status != GameStatus.LevelFailed)
			{
				active.status = GameStatus.StageFailed;
				Stop();

                active.powerUpContoller.StopImpermanentTimers();
                scoreKeeper.CurrentShapeFailed();
                EventManager.StageFailed();
			}
        }


        /// <summary>
        /// 关卡完成.
        /// </summary>
        private void StageCompleted()
        {            
            bonusCtrl.StopNewGeneratedBonuses();
            EventManager.StageCompleted();
            scoreKeeper.CurrentShapeFinished();
            active.levelStats.StageComplete(active.remainingSlashCount, active.leftPercent, active.powerUpContoller.activeBonus, active.powerUpContoller.activeBooster);
            GameController.active.StartCoroutine(LevelCompleted());
        }

        /// <summary>
        /// StageFailed runs first, and does nothing if the stage has already failed. The status
        /// then becomes LevelFailed, so later calls skip everything. UseItem is called with the
        /// same item and count as ExitGame uses when leaving mid-play, and the daily relive counter
        /// is reset.
        /// </summary>
        public void LevelFailed(float actionDelay = 0.25f)
        {
            if (active.status != GameStatus.LevelFailed)
            {
                StageFailed();
                active.status = GameStatus.LevelFailed;
                UIMgr.Get(UUID.Game).Call("PopupFailWindows");
                CSingleton<PlayerData>.Instance.UseItem(1001, 1);
                EventManager.LevelFailed();

                CSingleton<PlayerData>.Instance.data.dailyData.currentRelive = 0;
            }
        }

        /// <summary>
        /// Win sequence with scaled waits. Effect 1 appears at 0 s and effect 2 at 0.14 s. Effect 1
        /// is destroyed at 0.14 + 1.86 = 2.0 s, effect 2 at 2.14 s, and then the win window opens.
        /// The status check at the top stops a second run.
        /// </summary>
        private IEnumerator LevelCompleted()
        {
            if (active.status == GameStatus.LevelCompleted)
            {
                yield break;
            }

            CSingleton<PlayerData>.Instance.data.dailyData.currentRelive = 0;

            active.status = GameStatus.LevelCompleted;

            Stop();

            MusicManager.Instance.Stop(0f);
            SoundManager.Instance.Play("Game_Win");
            EventManager.LevelComplete();

            var time = 1.86f;
            Transform fx1 = null;
            Transform fx2 = null;

            fx1 = EffectTools.new2DEffect("Game_Win_Fx_1");
            fx1.gameObject.AddComponent<UIDepth>().ResetOrder();
            
            yield return new WaitForSeconds(0.14f);

            fx2 = EffectTools.new2DEffect("Game_Win_Fx_2");
            fx2.gameObject.AddComponent<UIDepth>().ResetOrder();
            fx2.GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(time);
            

            GameObject.Destroy(fx1.gameObject);
            yield return new WaitForSeconds(0.14f);
            GameObject.Destroy(fx2.gameObject);

            UIMgr.Get(UUID.Game).Call("PopupWinWindows");
        }

        /// <summary>
        /// Leaving while Playing calls UseItem like a level failure does. Music fades over one
        /// second and the background object is destroyed before GameExit is raised.
        /// </summary>
        public void ExitGame()
        {
            if (active.status == GameStatus.Playing)
            {
                CSingleton<PlayerData>.Instance.UseItem(1001, 1);
            }

            MusicManager.Instance.Stop(1f);

            if (active.gameBackground != null)
            {
                GameObject.Destroy(active.gameBackground.gameObject);
                active.gameBackground = null;
            }

            EventManager.GameExit();
        }

		public void RefreshStage()
		{
			PlayStageRefreshAnimation();
		}
        /// <summary>
        /// Delayed refresh used by BreakTheSword. The delay is real time through Task.Delay, so it
        /// is not affected by the slowed or zero time scale during a failure.
        /// </summary>
        private async void RefreshStage(float delay) {
            await _RefreshStageAsync(delay);
        }

        private async System.Threading.Tasks.Task _RefreshStageAsync(float delay) {
            await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(delay));
            RefreshStage();
        }

        private void OnFailAdClosed()
		{
			active.isAdOpen = false;
            PlayStageRefreshAnimation();
		}

        /// <summary>
        /// Handles a move or release. The screen position always advances, but shape work happens
        /// only while Playing and within one second of the touch start, measured with Time.time as
        /// the start was. Example: a touch that started at 10.0 and moves at 11.2 is ignored.
        /// </summary>
        private void HandleTouch(Vector3 screenPos)
        {
            active.lastTouchPosOnScreen = active.touchPosOnScreen;
            active.touchPosOnScreen = screenPos;
            if (active.status == GameStatus.Playing)
            {
                if (Time.time - active.startSliceTime > 1f)
                {
                    return;
                }
                Vector3 vec = GameController.cameraPerspective.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, active.slashFxDistanceFromCamera));
                effect.slashTrail.Draw(vec);
				active.touchPosOnShape = GetShapeTouchPosition(active.touchPosOnScreen);
				active.slashSoundHelper.OnTouchMove(active.touchPosOnScreen);

                // Very short moves are skipped, so a resting finger does not repeat the
                // intersection test every event.
                if (!Slice_VectorExtend.IsTooSmall(active.touchPosOnShape - active.lastTouchPosOnShape))
                {
                    CheckSlices(active.lastTouchPosOnShape, active.touchPosOnShape);
                }

                // The last shape point only advances while the finger is outside the shape. The
                // tested segment therefore runs from the last outside point, across the shape, to
                // the current point, and a crossing is evaluated as one segment once the finger
                // leaves the shape.
                if (!active.boundaryShape.PointIsInside(active.touchPosOnShape))
                {
                    active.lastTouchPosOnShape = active.touchPosOnShape;
                }
            }
        }

		/// <summary>
		/// Projects a screen point to the world at the shape's distance from the camera. The
		/// implicit bool of a UnityEngine.Object is false for a missing or destroyed shape, and
		/// then the result is the zero vector.
		/// </summary>
		private Vector3 GetShapeTouchPosition(Vector2 touchPosition)
		{
			if (active.boundaryShape)
			{
				return GameController.cameraPerspective.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, active.boundaryShape.distanceFromCamera));
			}

			return Vector3.zero;
		}

        #region Interactions
        /// <summary>
        /// Set interactions on main screen, like colliders, buttons etc.
        /// </summary>
        public void SetInteractionEnabled(bool enabled)
		{
			SetTouchesEnabled(enabled);
            bonusCtrl.SetInteractionEnabled(enabled);

            if (!enabled)
            {
                effect.slashTrail.Stop();
            }
		}              

        /// <summary>
        /// Enabling clears the shape positions and the slice state, so the first swipe after
        /// re-enabling cannot form a segment that reaches back to a point from before the disable.
        /// </summary>
        private void SetTouchesEnabled(bool enabled)
		{
			active.touchesEnabled = enabled;
			if (enabled)
			{
				active.lastTouchPosOnShape = Vector2.zero;
				active.touchPosOnShape = Vector2.zero;
				ClearCurrentSliceVariables();
			}
		}
        #endregion

        /// <summary>
        /// Sends an object to its controller by exact runtime type. Only an object whose type is
        /// exactly IronEdge goes to the iron controller. Anything else is cast to Obstacle_Normal,
        /// which throws InvalidCastException for other types, so callers must pass one of these
        /// two.
        /// </summary>
        public void DetachObject(BaseObstacle obstacle)
        {
            if (obstacle.GetType() == typeof(IronEdge))
            {
                active.ironCtrl.DetachObject((IronEdge)obstacle);
            }
            else
            {
                active.obsCtrl.DetachObject((Obstacle_Normal)obstacle);
            }
        }

        /// <summary>
        /// Applies the same target speed factor and transition time to every star, obstacle, pod,
        /// flamethrower, wind blade, death ring, death stick and dragon. The optional callback runs
        /// after time seconds through a coroutine on the GameController.
        /// </summary>
        private void ChangeAllObjectsSpeedFactor(float speed, float time, Action callback = null)
        {
            foreach (Star star in active.starCtrl.stars)
            {
                star.SetCoreSpeedFactor(speed, time);
            }

            foreach (Obstacle_Normal obstacle in active.obsCtrl.obstacles)
            {
                obstacle.SetCoreSpeedFactor(speed, time);
            }

            foreach (ElectricPod obj in active.podCtrl.electricPods)
            {
                obj.SetCoreSpeedFactor(speed, time);
            }

            foreach (Flamethrower obj in active.flameCtrl.flamethrowers)
            {
                obj.SetCoreSpeedFactor(speed, time);
            }

            foreach (WindBlade obj in active.winBladeCtrl.windBlades)
            {
                obj.SetCoreSpeedFactor(speed, time);
            }

            foreach (DeathRing obj in active.ringCtrl.deathRings)
            {
                obj.SetCoreSpeedFactor(speed, time);
            }

            foreach (DeathStick obj in active.stickCtrl.deathSticks)
            {
                obj.SetCoreSpeedFactor(speed, time);
            }

            foreach (Dragon obj in active.dragonCtrl.dragons)
            {
                obj.SetCoreSpeedFactor(speed, time);
            }

            if (callback != null)
            {
                active.StartCoroutine(DelayCall(time, callback));
            }
        }

        IEnumerator DelayCall(float delay, Action callback)
        {
            yield return new WaitForSeconds(delay);
            callback();
        }
        // }} ----------------------------------------------

        #region Events
        private void OnBonusUsed(Bonus bonus)
		{
			active.lastActivityTimeWithoutSlash = Time.unscaledTime;
            scoreKeeper.AddBonusCaughtScore();
        }

        public void ExplodeStarByPowerUp(Star star, bool isBonus)
        {
            star.Explode();
        }

        public void FreezeStarByPowerUp(Star star)
		{
			star.Freeze();
		}

        public void ChageStarToBambooByPowerUp(Star star)
        {
            star.ChangeTo(Star.enType.Bomb);
        }

        public void OnPowerSlashPowerUpStart()
        {
            boosterController.OnPowerSlashPowerUpStart();
            SetSlashType(SlashType.PowerSlash);
        }

        public void OnPowerSlashPowerUpDidFinished()
        {
            FinishPowerSlashPowerUp();
        }

        public void OnPowerSlashPowerUpInterrupted()
        {
            FinishPowerSlashPowerUp();
        }

        /// <summary>
        /// 当power combo interrupt或power combo自然结束调用.
        /// </summary>
        private void FinishPowerSlashPowerUp()
        {
            boosterController.OnPowerSlashPowerUpDidFinished();

            if (!active.combo.isPowerComboMode)
            {
                SetSlashType(active.defaultSlashType);
            }
        }

        public void DestroyObstacleByThunderbolt(BaseObstacle obstacle)
        {
            if (obstacle == null) return;
            obstacle.DestroyByThunderbolt();
        }

        /// <summary>
        /// The int Random.Range excludes its upper bound, so it returns 0 or 1 and each wind
        /// direction has an even chance. The wind prefab is created with a 3-second delay, and both
        /// the shape and the background shake.
        /// </summary>
        public void OnDragonBreathPowerUpUsed()
        {
            float delay = 3f;
            Direction dir = Random.Range(0, 2) == 1 ? Direction.Bottom : Direction.Top;
            var obj = UnityEngine.Object.Instantiate(Singleton<GameLogicMgr>.Instance.res.GetPrefab("Dragon Breath Wind"));
            obj.GetComponent<DragonBreathWind>().Init(dir, delay);
            Shake(0.03f, 5f, true, 0.4f);
            EventManager.DragonBreathPowerUpUsed(dir);
        }

        /// <summary>
        /// As a pre-booster the extra slashes raise the target and the remaining count is reset to
        /// it. During play they are added to the remaining count and the stopped game resumes.
        /// Example: 0 slashes left with an extra-slash count of 3 gives 3, followed by a 0.5-second
        /// speed-up.
        /// </summary>
        public void OnExtraSlashPowerUpUsed(bool isPreBooster)
        {
            Debug.Log("OnExtraSlashPowerUpUsed: " + isPreBooster);
            if (isPreBooster)
            {
                active.targetSlashCount += BoosterController.extraSlashCount;
                active.remainingSlashCount = active.targetSlashCount;
            }
            else
            {
                SetRemainingSlashCount(active.remainingSlashCount + BoosterController.extraSlashCount, true, true, true);
                ResumeStoppedGame(0.5f);
            }
        }

        public void OnExtraBambooPowerUpUsed()
        {
        }

        /// <summary>
        /// Sets the sword count to the booster amount rather than adding to it. It then either
        /// resumes the stopped game or refreshes the stage, depending on
        /// extraSwordAllowsResumeLevel.
        /// </summary>
        private void UseExtraSwordBooster()
        {
            SetSwordCount(BoosterController.extraSwordCount, true);
            if (BoosterController.extraSwordAllowsResumeLevel)
            {
                ResumeStoppedGame(0.5f);
            }
            else
            {
                RefreshStage();
            }
        }

        /// <summary>
        /// Raises the level's default sword count by one and resets the current count to that
        /// default. Example: a default of 3 with 1 sword left gives 4 swords.
        /// </summary>
        public void OnExtraSwordPowerUpUsed()
        {
            active.defaultSwordCount = active.defaultSwordCount + 1;
            SetSwordCount(active.defaultSwordCount, true);
            
        }
        #endregion

		// {{ Slice handlers ---------------------------------------
        private void CheckSlices(Vector2 lastPointOnShape, Vector2 currentPointOnShape)
        {
            if (Time.unscaledTime - active.lastActivityTimeWithoutSlash < 0.15f)
            {
                return;
            }

            if (active.boundaryShape.PointIsInside(active.touchPosOnShape))
            {
                return;
            }

            Vector2 checkPoint1 = lastPointOnShape;
            Vector2 checkPoint2 = currentPointOnShape;
            active.isFirstPointOnShapeExtend = true;
            UpdateIntersections(checkPoint1, checkPoint2);
            // A cut needs at least an entry and an exit point. A swipe that began inside the shape
            // meets the outline once and cuts nothing. Hazards lying along the whole segment, even
            // outside the shape, can block the cut through CheckCollideOutOfTheShape.
            if (active.intersections.Count > 1)
            {
				bool isCorrectSlice = CSingleton<TutorialMgr>.Instance.IsCorrectSlice(active.intersections[0], active.intersections[1]);

                if (isCorrectSlice && !CheckCollideOutOfTheShape(lastPointOnShape, currentPointOnShape))
                {
                    SliceShape(active.intersections);
                }

                ClearCurrentSliceVariables();
            }

            // The intersection timing is cleared after each judged segment, so the next crossing
            // starts its own timing.
            active.firstIntOccured = false;
            active.firstIntersectionTime = 0f;

			active.slashSoundHelper.OnShapeIntersectionEnd();
        }

        /// <summary>
        /// Fills the shared intersection list for the segment. The first non-empty result starts
        /// the slice timer and the intersection sound, and later results do not restart it until
        /// the flag is cleared.
        /// </summary>
        private void UpdateIntersections(Vector2 lastPoint, Vector2 curPoint)
        {
            active.intersections.Clear();
            active.boundaryShape.GetSegmentIntersectionPoints(lastPoint, curPoint, ref active.intersections);
            if (active.intersections.Count > 0 && !active.firstIntOccured)
            {
                active.firstIntOccured = true;
                active.firstIntersectionTime = Time.unscaledTime;
				active.slashSoundHelper.OnShapeIntersectionStart();
            }
        }

        /// <summary>
        /// Cuts along each chord of the swipe inside the shape. Slice power grows with touch speed
        /// and is clamped between minSlicePower and 1. Example: a minSlicePower of 0.5, a unit
        /// speed of 10 and a touch speed of 5 give 0.5 + 0.5 × 0.5 = 0.75. A zero sliceTime uses a
        /// speed of 1.
        /// </summary>
        private void SliceShape(List<IntersectionPoint> intersectionPoints)
        {
            active.sliceTime = Time.unscaledTime - active.firstIntersectionTime;
            if (CSingleton<TutorialMgr>.Instance.isTutorialEnabled || active.sliceTime < 1f)
            {
				int slices = 0;
                float oldArea = active.boundaryShape.currentArea;

                float touchDistance = Vector2.Distance(active.touchPosOnShape, active.lastTouchPosOnShape);
                float touchSpeed = active.sliceTime != 0f ? touchDistance / active.sliceTime : 1f;
                active.slicePower = active.minSlicePower +
                        Mathf.Clamp(touchSpeed / active.slicePowerUnitSpeed, 0f, 1f) * (1f - active.minSlicePower);


                // Consecutive intersection pairs form candidate chords. A pair is cut only if the
                // two points differ, lie on different outline edges, and their midpoint is inside
                // the shape. Example: a swipe across a U shape yields four points. The middle
                // pair's midpoint falls in the open notch, so only the two arms are cut.
                for (int i = 0; i < intersectionPoints.Count - 1; i++)
                {
                    IntersectionPoint item1 = intersectionPoints[i];
                    IntersectionPoint item2 = intersectionPoints[i + 1];

                    if (!miraTo.IntersectionPoint.EqualToPoint(item1, item2) && item1.index != item2.index &&
                        active.boundaryShape.PointIsInside(new Vector2((item1.x + item2.x) / 2f, (item1.y + item2.y) / 2f)))
                    {
                        Vector2 checkPoint1 = new Vector2(item1.x, item1.y);
                        Vector2 checkPoint2 = new Vector2(item2.x, item2.y);

                        if (!CSingleton<TutorialMgr>.Instance.isTutorialEnabled)
                        {
                            // Any hazard on a chord ends the whole loop. Chords already cut stay
                            // cut, and later chords are left alone.
                            if (active.starCtrl.CheckStarsCollidesSegment(checkPoint1, checkPoint2) ||
                                active.podCtrl.CheckElectricityCollidesSegment(checkPoint1, checkPoint2, false) ||
                                active.flameCtrl.CheckFlamethrowerFlameCollidesSegment(checkPoint1, checkPoint2, false) ||
                                active.winBladeCtrl.CheckWindBladeCollidesSegment(checkPoint1, checkPoint2) ||
                                active.ringCtrl.CheckAndHandleDeathRingCollidesSegment(checkPoint1, checkPoint2) ||
                                active.stickCtrl.CheckAndHandleDeathStickCollidesSegment(checkPoint1, checkPoint2) ||
                                active.dragonCtrl.CheckDragonCollidesSegment(checkPoint1, checkPoint2))
                            {
                                break;
                            }
                        }

                        // An iron edge or obstacle hit only blocks this chord. The empty branches
                        // make the loop move on to the next pair without creating a slice.
                        if (active.ironCtrl.CheckIronEdgesCollide(checkPoint1, checkPoint2))
                        {
                        }
                        else if (CheckObstacleCollide(checkPoint1, checkPoint2))
                        {
                        }
                        else
                        {
                            if (CreateSlices(item1, item2))
                            {
                                slices++;
                            }
                        }
                    }
                }
                // Progress is measured against the area that must be removed. Example: an original
                // area of 100 with PassPercent 0.3 needs 70 removed. At a current area of 44,
                // removedPercent is 56 / 70 = 0.8 and leftPercent is 0.2, and at 30 or less the
                // stage completes. The fraction sent on is this cut's share of the original: going
                // from 60 to 44 sends 0.16.
                if (slices > 0)
                {
                    float removedArea = oldArea - active.boundaryShape.currentArea;

                    float originalArea = active.boundaryShape.originalArea;
                    oldArea = active.boundaryShape.currentArea;
                    float passPercent = active.levelData.PassPercent;
                    float neededArea = originalArea * (1f - passPercent);
                    float removedPercent = (originalArea - oldArea) / neededArea;
                    active.leftPercent = 1f - removedPercent;
                    active.bambooBar.SetPercentageWithSlice(active.leftPercent, active.slicePower);
                    active.isFirstPointOnShapeExtend = false;
                    OnShapeSliced(slices, removedArea / originalArea);
                }
            }
            else
            {
                SliceCanceled();
            }
        }

        /// <summary>
        /// Splits the shape along one chord. It returns false when the split fails, when uncut
        /// stars remain on both sides (a wrong slash), or when the removed part has no width or
        /// height. After the possible swap, part1 is the piece that stays and part2 the piece
        /// thrown away.
        /// </summary>
        private bool CreateSlices(IntersectionPoint item1, IntersectionPoint item2)
        {
            bool sliced = false;

            Vector2 checkPoint1 = new Vector2(item1.x, item1.y);
            Vector2 checkPoint2 = new Vector2(item2.x, item2.y);
            SliceInfo sliceInfo;
            if (!active.boundaryShape.GetSlices(item1, item2, out sliceInfo))
            {
                return false;
            }

            // Stars whose slice radius touches the chord will be cut, so they are excluded from
            // deciding which side stays.
            active.tmpStarsToSlice.Clear();
            var stars = active.starCtrl.stars;
            if (stars != null && stars.Count > 0)
            {
                foreach (Star star in stars)
                {
                    if (star.sliceable && iMath.CircleCollidesSegment(star.position, star.radiusForSlice, checkPoint1,
                            checkPoint2))
                    {
                        active.tmpStarsToSlice.Add(star);
                    }
                }
            }

            bool isRemainingPart1 = false;
            bool isRemainingPart2 = false;

            DecideToRemaningPart(active.tmpStarsToSlice, sliceInfo.part1, sliceInfo.part2, out isRemainingPart1, out isRemainingPart2);
            // Uncut, unfrozen stars on both sides mean any choice would throw a star away. The cut
            // is refused with a warning line, a wrong-slash sound and an interrupted slash sound,
            // and the split data is cleared.
            if (isRemainingPart1 && isRemainingPart2)
            {
                active.slashLineCtrl.ShowWarningLine(checkPoint1, checkPoint2);
                active.soundManager.PlaySlashWrong();
                active.slashSoundHelper.OnSlashInteruppted();
                sliceInfo.Clear();
                return false;
            }

            if (!isRemainingPart1)
            {
                sliceInfo.SwapPart();
            }

            Rect bound2 = iMath.GetBound(sliceInfo.part2);
            if (bound2.width > 0f && bound2.height > 0f)
            {
                float oldArea = active.boundaryShape.currentArea;

                Vector3 force;
                Vector3 torque;
                Vector3 positionOffset;
                RemovedShapeForce(item1, item2, active.slicePower, sliceInfo.part2, out force, out torque, out positionOffset);

                // The slice plane uses the camera's absolute Z distance, and the same plane array
                // is passed on to the ring and star slicing in SliceObjectsOnShape.
                Vector3 cameraPos = GameController.cameraPerspective.transform.position;
                active.tmpSlicePlanes[0] = iMath.MakeSlicePlane(checkPoint1, checkPoint2, Mathf.Abs(cameraPos.z));
                RemovedShape removedShape = active.boundaryShape.CreateSlice2(checkPoint1, checkPoint2, sliceInfo, force, torque, positionOffset, active.tmpSlicePlanes, isRemainingPart1, sliceInfo.isCWCut);

                if (removedShape != null)
                {
                    SliceObjectsOnShape(checkPoint1, checkPoint2, sliceInfo.part2, removedShape, force, torque, positionOffset, active.tmpSlicePlanes);
                }

                float currentArea = active.boundaryShape.currentArea;

                // The first cut since the process started shows its particles a frame later
                // through DelayShowFlash. Every later cut shows them at once, because the flag is
                // static.
                if(m_bFirstRun){
                    m_bFirstRun = false;
                    GameController.active.StartCoroutine(DelayShowFlash(checkPoint1, checkPoint2, force, positionOffset));
                }
                else
                {
                    effect.slashTrail.ShowSlashParticles(checkPoint1, checkPoint2, force, positionOffset);
                }

                float length = Vector2.Distance(checkPoint1, checkPoint2);
                active.slashSoundHelper.OnShapeSliced(length);

                // The shake scales with chord length. Magnitude is length × 0.02, capped at 0.25,
                // and duration is length × 0.05, clamped to 0.1–0.2. Example: a length of 5 gives
                // 0.1 for 0.2 s, and a length of 2 gives 0.04 for 0.1 s.
                this.Shake(Mathf.Min(length * 0.02f, 0.25f), Mathf.Clamp(length * 0.05f, 0.1f, 0.2f), true);

                sliced = true;
            }

            return sliced;
        }

        /// <summary>
        /// A yield of a plain value such as 1 makes Unity resume the coroutine on the next frame,
        /// so the particles appear one frame late.
        /// </summary>
        IEnumerator DelayShowFlash(Vector2 p1, Vector2 p2, Vector3 force, Vector3 positionOffset) {
            yield return 1;
            effect.slashTrail.ShowSlashParticles(p1, p2, force, positionOffset);
        }

        /// <summary>
        /// 判断slice后的哪个部分留在屏幕上.
        /// </summary>
        /// <param name="starsToSlice">用来判断的slice</param>
        /// <param name="isRemainingPart1">判断作为参考是否继续留在屏幕</param>
        /// <param name="isRemainingPart2">判断作为参考是否继续留在屏幕</param>
        private void DecideToRemaningPart(List<Star> starsToSlice, ShapePoint[] shapePoints1, ShapePoint[] shapePoints2, out bool isRemainingPart1, out bool isRemainingPart2)
        {
            isRemainingPart1 = false;
            isRemainingPart2 = false;
            
            var stars= active.starCtrl.stars;
            if (stars != null && stars.Count > 0)
            {
                foreach (Star star in stars)
                {
                    if (starsToSlice.Contains(star) || star.coreStatus == Star.StarStatus.Frozen)
                    {
                        continue;
                    }

                    if (iMath.PointInPolygon(star.position, shapePoints1))
                    {
                        isRemainingPart1 = true;
                    }
                    else
                    {
                        isRemainingPart2 = true;
                    }
                }
            }

            if (!isRemainingPart1 && !isRemainingPart2)
            {
                int part1Flames = 0;
                int part2Flames = 0;
                var flameCtrlFlamethrowers = active.flameCtrl.flamethrowers;
                if (flameCtrlFlamethrowers != null && flameCtrlFlamethrowers.Count > 0)
                {
                    foreach (Flamethrower flame in flameCtrlFlamethrowers)
                    {
                        if (iMath.PointInPolygon(flame.position, shapePoints1))
                        {
                            part1Flames++;
                        }
                        else
                        {
                            part2Flames++;
                        }
                    }
                }

                if (active.podCtrl.electricPods != null && active.podCtrl.electricPods.Count > 0)
                {
                    foreach (ElectricPod pod in active.podCtrl.electricPods)
                    {
                        if (iMath.PointInPolygon(pod.position, shapePoints1))
                        {
                            part1Flames++;
                        }
                        else
                        {
                            part2Flames++;
                        }
                    }
                }

                if (active.winBladeCtrl.windBlades != null && active.winBladeCtrl.windBlades.Count > 0)
                {
                    foreach (WindBlade windblade in active.winBladeCtrl.windBlades)
                    {
                        if (iMath.PointInPolygon(windblade.position, shapePoints1))
                        {
                            part1Flames++;
                        }
                        else
                        {
                            part2Flames++;
                        }
                    }
                }

                if (part1Flames != part2Flames)
                {
                    isRemainingPart1 = part1Flames > part2Flames;
                    isRemainingPart2 = part1Flames < part2Flames;
                }
                else
                {
                    float part1Area = iMath.ShapeArea(shapePoints1);
                    float part2Area = iMath.ShapeArea(shapePoints2);
                    if (part1Area > part2Area)
                    {
                        isRemainingPart1 = true;
                        isRemainingPart2 = false;
                    }
                    else
                    {
                        isRemainingPart1 = false;
                        isRemainingPart2 = true;
                    }
                }
            }
        }

        /// <summary>
        /// Moves or throws the objects in the removed part. Checks use the chord stretched 0.1 at
        /// each end, so objects touching an endpoint are caught. A base force magnitude above 5
        /// kicks whole objects away. Weaker cuts detach them and parent them to the removed shape,
        /// so they fall with it.
        /// </summary>
        private void SliceObjectsOnShape(Vector2 slicePoint1, Vector2 slicePoint2, ShapePoint[] removedShapePoints, RemovedShape removedShape, Vector3 baseForce, Vector3 baseTorque, Vector3 removedShapeOffset, Plane[] slicePlanes)
        {
            float force = baseForce.magnitude;
            Vector2 increase = (slicePoint2 - slicePoint1).normalized * 0.1f;
            Vector2 checkPoint1 = slicePoint1 - increase;
            Vector2 checkPoint2 = slicePoint2 + increase;
            // Frozen stars do not vote on which side stays, so one in the removed part is moved
            // with it and kicked.
            for (int i = 0; i < active.starCtrl.stars.Count; i++)
            {
                Star star = active.starCtrl.stars[i];
                if (star.coreStatus == Star.StarStatus.Frozen && iMath.PointInPolygon(star.position, removedShapePoints))
                {
                    star.transform.Translate(removedShapeOffset);
                    star.Kick(GetRandomForceForKickedObject(baseForce), baseTorque * Random.Range(0.15f, 0.3f));
                }
            }

            List<IronEdge> edges = active.ironCtrl.ironEdges;
            if (edges.Count > 0)
            {
                for (int i = 0; i < edges.Count; i++)
                {
                    IronEdge edge = edges[i];
                    bool kick = false;
                    RemovedObstacle removedEdge;
                    // A cut iron edge throws its removed piece. The edge itself is also kicked
                    // once less than 0.1 of its area remains. The index steps back after a kick or
                    // detach, which relies on those calls removing the object from this list.
                    // Otherwise slot i would be handled again.
                    if (edge.Slice(checkPoint1, checkPoint2, removedShapePoints, true, out removedEdge))
                    {
                        if (edge.shapeAreaPercentage < 0.1f)
                        {
                            kick = true;
                        }

                        removedEdge.transform.Translate(removedShapeOffset);
                        removedEdge.Kick(GetRandomForceForKickedObject(baseForce), baseTorque * Random.Range(0.75f, 1.25f));
                        active.levelStats.ObjectSliced("IronEdge", 1);
                    }
                    else
                    {
                        if (iMath.PointInPolygon(edge.position + edge.center, removedShapePoints))
                        {
                            edge.transform.Translate(removedShapeOffset);
                            if (force > 5f)
                            {
                                kick = true;
                            }
                            else
                            {
                                edge.Detach();
                                edge.enabled = false;
                                removedShape.AddChild(edge.transform);
                                i--;
                            }
                        }
                    }

                    if (kick)
                    {
                        edge.Kick(GetRandomForceForKickedObject(baseForce), baseTorque * Random.Range(0.15f, 0.2f));
                        i--;
                    }
                }
            }

            if (active.obsCtrl.obstacles.Count > 0)
            {
                for (int i = 0; i < active.obsCtrl.obstacles.Count; i++)
                {
                    Obstacle_Normal obstacle = active.obsCtrl.obstacles[i];
                    bool kick = false;
                    RemovedObstacle removedObs;
                    if (obstacle.Slice(checkPoint1, checkPoint2, removedShapePoints, true, out removedObs))
                    {
                        // A moving obstacle that was cut is kicked when it is unbound, outside the
                        // shape, or overlapping the outline. A static one is kicked when less than
                        // 0.1 of its area remains. The removed piece flies off when the obstacle
                        // was moving or the cut was strong, and otherwise rides with the removed
                        // shape.
                        bool isMoving = obstacle.isMoving;
                        if (isMoving)
                        {
                            Vector3 position = obstacle.position;
                            kick = (obstacle.unbinded ||
                                    !active.boundaryShape.PointIsInside((Vector2) position) ||
                                    iMath.CircleCollidesSegments(active.boundaryShape.shapePoints, position, obstacle.collideRadius));
                        }
                        else
                        {
                            if (obstacle.shapeAreaPercentage < 0.1f)
                            {
                                kick = true;
                            }
                        }

                        if (kick)
                        {
                            obstacle.transform.Translate(removedShapeOffset);
                        }

                        if (removedObs != null)
                        {
                            removedObs.transform.Translate(removedShapeOffset);
                            if (isMoving || force > 5f)
                            {
                                removedObs.Kick(GetRandomForceForKickedObject(baseForce), baseTorque * Random.Range(0.15f, 0.2f));
                            }
                            else
                            {
                                removedShape.AddChild(removedObs.transform);
                            }
                        }

                        active.levelStats.ObjectSliced(obstacle.name, 1);
                    }
                    else if (!obstacle.unbinded)
                    {
                        // A rotating obstacle is judged by its position, and any other by position
                        // plus center, when deciding whether it lies in the removed part.
                        var position = obstacle.isRotating ? obstacle.position : (obstacle.position + obstacle.center);
                        if (iMath.PointInPolygon(position, removedShapePoints))
                        {
                            obstacle.transform.Translate(removedShapeOffset);
                            if (force > 5f)
                            {
                                kick = true;
                            }
                            else
                            {
                                obstacle.Detach();
                                obstacle.enabled = false;
                                removedShape.AddChild(obstacle.transform);
                                i--;
                            }
                        }
                    }

                    if (kick)
                    {
                        obstacle.Kick(GetRandomForceForKickedObject(baseForce), baseTorque * Random.Range(0.2f, 0.3f));
                        i--;
                    }
                }
            }

            if (active.podCtrl.electricPods.Count > 0)
            {
                for (int i = 0; i < active.podCtrl.electricPods.Count; i++)
                {
                    ElectricPod pod = active.podCtrl.electricPods[i];
                    // Unbound pods and flamethrowers are skipped. Bound ones in the removed part
                    // are moved with it and then kicked or carried, following the same
                    // force-above-5 rule.
                    if (!pod.unbinded && iMath.PointInPolygon(pod.position, removedShapePoints))
                    {
                        pod.transform.Translate(removedShapeOffset);
                        if (force > 5f)
                        {
                            pod.Kick(GetRandomForceForKickedObject(baseForce), baseTorque * Random.Range(0.2f, 0.3f));
                        }
                        else
                        {
                            pod.Detach();
                            pod.enabled = false;
                            removedShape.AddChild(pod.transform);
                        }
                        i--;
                    }
                }
            }

            if (active.flameCtrl.flamethrowers.Count > 0)
            {
                for (int i = 0; i < active.flameCtrl.flamethrowers.Count; i++)
                {
                    Flamethrower obj = active.flameCtrl.flamethrowers[i];
                    if (!obj.unbinded && iMath.PointInPolygon(obj.position, removedShapePoints))
                    {
                        obj.transform.Translate(removedShapeOffset);
                        if (force > 5f)
                        {
                            obj.Kick(GetRandomForceForKickedObject(baseForce), baseTorque * Random.Range(0.2f, 0.3f));
                        }
                        else
                        {
                            obj.Detach();
                            obj.enabled = false;
                            removedShape.AddChild(obj.transform);
                        }
                        i--;
                    }
                }
            }

            if (active.winBladeCtrl.windBlades.Count > 0)
            {
                for (int i = 0; i < active.winBladeCtrl.windBlades.Count; i++)
                {
                    WindBlade obj = active.winBladeCtrl.windBlades[i];
                    // Wind blades in the removed part are kicked whatever the force, with no
                    // option to carry them.
                    if (iMath.PointInPolygon(obj.position, removedShapePoints))
                    {
                        obj.transform.Translate(removedShapeOffset);
                        obj.Kick(GetRandomForceForKickedObject(baseForce), baseTorque * Random.Range(0.2f, 0.3f));
                        i--;
                    }
                }
            }

            if (active.ringCtrl.deathRings.Count > 0)
            {
                for (int i = 0; i < active.ringCtrl.deathRings.Count; i++)
                {
                    DeathRing ring = active.ringCtrl.deathRings[i];
                    Vector3 intersection;
                    // Death rings are tested against the unstretched chord and sliced with the
                    // shared slice planes.
                    if (ring.IsCollideWithSegment(slicePoint1, slicePoint2, out intersection))
                    {
                        ring.Slice(slicePlanes, baseForce, baseTorque);
                        i--;
                        active.levelStats.ObjectSliced("DeathRing", 1);
                    }
                }
            }


            if (active.stickCtrl.deathSticks.Count > 0)
            {
                for (int i = 0; i < active.stickCtrl.deathSticks.Count; i++)
                {
                    DeathStick stick = active.stickCtrl.deathSticks[i];
                    RemovedObstacle removedObj;
                    if (stick.Slice(checkPoint1, checkPoint2, removedShapePoints, true, out removedObj))
                    {
                        if (removedObj != null)
                        {
                            removedObj.transform.Translate(removedShapeOffset);
                            removedObj.Kick(GetRandomForceForKickedObject(baseForce), baseTorque * Random.Range(0.15f, 0.2f));
                        }

                        stick.transform.Translate(removedShapeOffset);
                        stick.Kick(GetRandomForceForKickedObject(baseForce), baseTorque * Random.Range(0.2f, 0.3f));

                        i--;
                        active.levelStats.ObjectSliced("DeathStick", 1);
                    }
                }
            }

            
            // The stars collected in CreateSlices are sliced last, after being moved by the
            // removed-shape offset, and counted together in the stats.
            if (active.tmpStarsToSlice.Count > 0)
            {
                foreach (Star star in active.tmpStarsToSlice)
                {
                    star.transform.Translate(removedShapeOffset);
                    star.Slice(slicePlanes, baseForce, baseTorque);
                }

                active.levelStats.ObjectSliced("BambooStar", active.tmpStarsToSlice.Count);
            }
        }

        /// <summary>
        /// Randomises a kick around the base force. X and Y are scaled by 1.15–1.4 and Z by 1.5–2.
        /// Example: a base of (2, 4, 1) yields X in 2.3–2.8, Y in 4.6–5.6 and Z in 1.5–2.
        /// </summary>
        private Vector3 GetRandomForceForKickedObject(Vector3 baseForce)
        {
            return new Vector3(baseForce.x * Random.Range(1.15f, 1.4f), baseForce.y * Random.Range(1.15f, 1.4f), baseForce.z * Random.Range(1.5f, 2f));
        }

        /// <summary>
        /// Tests the whole swipe segment, including parts outside the shape, in this order:
        /// electricity, flames, dragon, death rings, death sticks, obstacles. True blocks the cut
        /// in CheckSlices. A ring, stick or obstacle hit that its handler reports as passable is
        /// sliced instead and counted as sliced.
        /// </summary>
        private bool CheckCollideOutOfTheShape(Vector2 point1, Vector2 point2)
        {
            bool collided = false;

            if (active.podCtrl.CheckElectricityCollidesSegment(point1, point2, true))
            {
                collided = true;
            }
            else if (active.flameCtrl.CheckFlamethrowerFlameCollidesSegment(point1, point2, true))
            {
                collided = true;
            }
            else if (active.dragonCtrl.CheckDragonCollidesSegment(point1, point2))
            {
                collided = true;
            }
            else
            {
                DeathRing deathRing;
                Vector3 intersection;
                DeathStick deathStick;
                Obstacle_Normal obstacle;
                miraTo.IntersectionPoint intersectionPoint;
                if (active.ringCtrl.CheckDeathRingCollidesSegment(point1, point2, out deathRing, out intersection))
                {
                    collided = active.ringCtrl.HandleDeathRingCollide(deathRing, point1, point2, intersection);
                    if (!collided)
                    {
                        Vector2 intersection2 = point1;
                        Vector3 cameraPos = GameController.cameraPerspective.transform.position;
                        active.tmpSlicePlanes[0] = iMath.MakeSlicePlane(intersection2, point2, Mathf.Abs(cameraPos.z));

						// Random fling for a passable ring. X is 1–2 with a random sign, Y is 3–6
						// and Z is −1 to −3. The roll is 0–5 on X and Y and 5–15 on Z.
						Vector3 rotationForce = new Vector3((Random.Range(1f, 2f) * (Random.Range(0, 2) != 0 ? -1f : 1f)), Random.Range(3f, 6f), Random.Range(-1f, -3f));
                        Vector3 rotationRoll = new Vector3(Random.Range(0f, 5f), Random.Range(0f, 5f), Random.Range(5f, 15f));
                        deathRing.Slice(active.tmpSlicePlanes, rotationForce, rotationRoll);
						active.levelStats.ObjectSliced("DeathRing", 1);
                    }
                }
                else if (active.stickCtrl.CheckDeathStickCollidesSegment(point1, point2, out deathStick, out intersection))
                {
                    collided = active.stickCtrl.HandleDeathStickCollide(deathStick, point1, point2, intersection);
                    if (!collided)
                    {
                        // The stick is cut along the segment stretched 0.2 at each end. Both the
                        // stick and the removed piece get their own random fling.
                        Vector2 increase = (point2 - point1).normalized * 0.2f;           
						Vector2 checkPoint1 = point1 - increase;
						Vector2 checkPoint2 = point2 + increase;
						RemovedObstacle removed = null;
                        deathStick.Slice(checkPoint1, checkPoint2, null, false, out removed);
						if (removed != null)
						{
							Vector3 rotationForce = new Vector3((Random.Range(1f, 2f) * (Random.Range(0, 2) != 0 ? -1f : 1f)), Random.Range(3f, 6f), Random.Range(-1f, -3f));
							Vector3 rotationRoll = new Vector3(Random.Range(0f, 5f), Random.Range(0f, 5f), Random.Range(5f, 15f));

							deathStick.Kick(rotationForce, rotationRoll);
							rotationForce = new Vector3((Random.Range(1f, 2f) * (Random.Range(0, 2) != 0 ? -1f : 1f)), Random.Range(3f, 6f), Random.Range(-1f, -3f));
							rotationRoll = new Vector3(Random.Range(0f, 5f), Random.Range(0f, 5f), Random.Range(5f, 15f));
							removed.Kick(rotationForce, rotationRoll);
						}
						active.levelStats.ObjectSliced("DeathStick", 1);
					}
		        }
				else if (active.obsCtrl.CheckObstaclesCollidesSegment(point1, point2, out obstacle, out intersectionPoint, true))
                {
                    collided = HandleObstacleCollide(obstacle, point1, point2, intersectionPoint);
                    if (!collided)
                    {
                        if (obstacle.StandCollideWithSegment(point1, point2, out intersection))
                        {
							// Hitting an obstacle's stand counts as an iron hit, and the effect
							// angle is the segment direction in degrees minus 90. Example: an
							// intersection straight to the right of the start point gives atan2 0,
							// so −90, which SliceCollidedWithIron turns into 270.
							SliceCollidedWithIron((Vector2)intersection, Mathf.Atan2(intersection.y - point1.y, intersection.x - point1.x) * 180f / Mathf.PI - 90f);
                            active.levelStats.CollidedWithObject("IronObstacleStand", 1);

                            collided = true;
                        }
                        else
                        {
                            Vector2 increase = (point2 - point1).normalized * 0.2f;
                            Vector2 checkPoint1 = point1 - increase;
                            Vector2 checkPoint2 = point2 + increase;
                            RemovedObstacle removed = null;
                            obstacle.Slice(checkPoint1, checkPoint2, null, false, out removed);
                            if (removed != null)
                            {
                                Vector3 rotationForce = new Vector3((Random.Range(1f, 2f) * (Random.Range(0, 2) != 0 ? -1f : 1f)), Random.Range(3f, 6f), Random.Range(-1f, -3f));
                                Vector3 rotationRoll = new Vector3(Random.Range(0f, 5f), Random.Range(0f, 5f), Random.Range(5f, 15f));
                                removed.Kick(rotationForce, rotationRoll);
                            }
                            active.levelStats.ObjectSliced(obstacle.name + "Obstacle", 1);
                        }
                    }
                }
            }

            return collided;
        }

        /// <summary>
        /// Works out the fling for the removed part from the chord's direction and which side that
        /// part lies on. resultAngle is 90° for a horizontal cut, 180° for a vertical cut going up
        /// and 0° for one going down. A 45° cut up and to the right gives 135°, and down and to the
        /// right gives 45°.
        /// </summary>
        private void RemovedShapeForce(IntersectionPoint sPoint, IntersectionPoint ePoint, float power, ShapePoint[] shapePoints, out Vector3 force, out Vector3 torque, out Vector3 positionOffset)
        {
            positionOffset = Vector3.zero;
            Vector3 direction = new Vector3(ePoint.x - sPoint.x, ePoint.y - sPoint.y, 0);
            direction.Normalize();
            float length = IntersectionPoint.Distance(sPoint, ePoint);
            float difX = Mathf.Abs(sPoint.x - ePoint.x);
            float angle = (Mathf.PI / 2) - Mathf.Acos(difX / length);
            float resultAngle;
            // Unity's Mathf.Sign returns 1 for 0, so a cut with no change in y is treated as
            // having the same sign as a rightward x change.
            short quadrant = (Mathf.Sign(ePoint.x - sPoint.x) != Mathf.Sign(ePoint.y - sPoint.y)) ? (short) 0 : (short) 1;
            if (quadrant == 0)
            {
                resultAngle = angle;
            }
            else
            {
                resultAngle = Mathf.PI - angle;
            }

            float startPartSign = 1f;

            // The sign is +1 when the removed part's center is on or above the line through the
            // chord, and −1 below it. A vertical chord has no slope and keeps +1.
            if (sPoint.x != ePoint.x)
            {
                float m = (ePoint.y - sPoint.y) / (ePoint.x - sPoint.x);
                float n = ePoint.y - m * ePoint.x;

                Vector2 shapeCenter = iMath.GetShapeCenter(shapePoints);
                float centerYOnLine = m * shapeCenter.x + n;
                startPartSign = shapeCenter.y >= centerYOnLine ? 1f : -1f;
            }

			Vector3 forceAxis = Vector3.one;
            
            force = new Vector3();
            float angle2 = resultAngle * Mathf.Rad2Deg;
            // With the removed part above the line, X and Y follow cos and sin of resultAngle
            // scaled by power, with X clamped to the configured range. Z is random and Y torque is
            // switched off. Example: a horizontal cut at power 1 gives X = clamp(sliceForceMin.x)
            // and Y = sliceForceMax.y.
            if (startPartSign > 0f)
            {
                force.x = Mathf.Clamp(startPartSign * (active.sliceForceMin.x + Mathf.Cos(resultAngle) * (active.sliceForceMax.x - active.sliceForceMin.x)), active.sliceForceRangeXmin, active.sliceForceRangeXmax) * power;
                force.y = active.sliceForceMin.y + Mathf.Sin(resultAngle) * (active.sliceForceMax.y - active.sliceForceMin.y) * power;
                force.z = Random.Range(active.sliceForceMin.z, active.sliceForceMax.z);
                forceAxis.y = 0f;

                
            } else {
				// With the part below the line, near-vertical cuts (under 30° or over 150°) get
				// the same fling but with 0.75 of the Z force and a −0.5 Z offset.
				if (angle2 < 30f || angle2 > 150f)
				{
					force.x = Mathf.Clamp(startPartSign * (active.sliceForceMin.x + Mathf.Cos(resultAngle) * (active.sliceForceMax.x - active.sliceForceMin.x)), active.sliceForceRangeXmin, active.sliceForceRangeXmax) * power;
					force.y = active.sliceForceMin.y + Mathf.Sin(resultAngle) * (active.sliceForceMax.y - active.sliceForceMin.y) * power;
					force.z = Random.Range(active.sliceForceMin.z, active.sliceForceMax.z) * 0.75f;
					forceAxis.y = 0f;
					positionOffset.z = -0.5f;

				}
				else if (angle2 < 80 || angle2 > 100)
				{
					float newAngle = angle2 < 90 ? ((angle2 + 90) * Mathf.Deg2Rad) : ((angle2 - 90) * Mathf.Deg2Rad);
					force.x = Mathf.Clamp((active.sliceForceMin.x + Mathf.Cos(newAngle) * (active.sliceForceMax.x - active.sliceForceMin.x)), active.sliceForceRangeXmin, active.sliceForceRangeXmax) * power * 1.5f;
					force.y = active.sliceForceMin.y + Mathf.Sin(newAngle) * active.sliceForceMax.y * power;
					force.z = Random.Range(active.sliceForceMin.z, active.sliceForceMax.z) * 0.75f;
					forceAxis.y = 0f;
					forceAxis.z = 0f;
					positionOffset.z = -0.5f;
				}
				else
				{
					// Near-horizontal cuts (80° to 100°) with the part below keep X at its zeroed
					// start and use half of the Y force. The torque axis gets a random ±0.5 on X
					// and 2 on Y.
					force.y = (active.sliceForceMin.y + Mathf.Sin(resultAngle) * active.sliceForceMax.y * power) * 0.5f;
					force.z = Random.Range(active.sliceForceMin.z, active.sliceForceMax.z) * 0.75f;

					if (sPoint.x > ePoint.x)
					{
						force.x = -force.x;
					}
                    forceAxis.x = Random.Range(0f, 2f) < 1f ? -0.5f : 0.5f;
					forceAxis.y = 2f;
					forceAxis.z = 0f;
					positionOffset.z = -0.5f;
				}
			}

			
			// Torque is built from the configured ranges and masked by forceAxis. X spin flips
			// when the cut goes upward, and Y spin flips when it goes rightward.
			torque = new Vector3();
            torque.x = -(active.sliceTorqueMin.x + (active.sliceTorqueMax.x * power)) * forceAxis.x;
            torque.y = (active.sliceTorqueMin.y + Mathf.Cos(resultAngle) * (active.sliceTorqueMax.y - active.sliceTorqueMin.y) * power) * forceAxis.y;
            torque.z = (active.sliceTorqueMin.z + Mathf.Sin(resultAngle) * (active.sliceTorqueMax.z - active.sliceTorqueMin.z) * power) * forceAxis.z;
            if(sPoint.y < ePoint.y){
                torque.x = -torque.x;
            }
            if(direction.x > 0){
                torque.y = -torque.y;
            }
        }

        /// <summary>
        /// After a successful cut, one slash is taken off when slashes are limited. A leftPercent
        /// at or below 0 completes the stage. Otherwise, running out of limited slashes stops the
        /// game for the extra-slash offer and stops new bonuses.
        /// </summary>
        private void OnShapeSliced(int slices, float slicePercentage)
        {
            if (slices > 0)
            {
                EventManager.ShapeSliced(slicePercentage);

                if (active.targetSlashCount > 0)
                {
                    SetRemainingSlashCount(active.remainingSlashCount - 1, true, false, true);
                }

                if (active.leftPercent <= 0f)
                {
                    StageCompleted();
                }
                else
                {
                    if (active.targetSlashCount > 0 && active.remainingSlashCount == 0)
                    {
						ShowExtraSlashPopup();                        
                        bonusCtrl.StopNewGeneratedBonuses();
                    }
                }
            }
        }

        private void SliceCanceled()
        {
            ClearCurrentSliceVariables();
        }

        private void SliceInterrupted()
		{
			ClearCurrentSliceVariables();
			active.slashSoundHelper.OnSlashInteruppted();
		}
        // }} ------------------------------------------------

		#region Collision Handling ------------------------------------------		
        public void PlayerCollidedWithStar(Star star, Vector3 collidePosition)
        {
            PlayerHadDamage(collidePosition);
            active.levelStats.CollidedWithObject(star.type + "Star", 1);
        }

		/// <summary>
		/// A hit within 0.5 unscaled seconds of the last shield use only interrupts the slash.
		/// Otherwise the damage effect plays, and either a shield absorbs the hit or the game slows
		/// over 3 seconds. It then offers a save-me or breaks a sword. The slash is interrupted in
		/// every case.
		/// </summary>
		public void PlayerHadDamage(Vector3 damagePosition)
		{
            float currentTime = Time.unscaledTime;
			if (currentTime - active.lastShieldUseTime > 0.5f)
			{
				PlayDamageAnimation(damagePosition);

				if (active.powerUpContoller.shieldCount > 0)
				{
					active.powerUpContoller.UseShieldPowerUp();
					active.lastShieldUseTime = currentTime;
				}
				else
                {
				    if (ShouldSaveMe())
				    {
					    Stop(3f, delegate
					    {
						    // Ten or more relives today skips the save-me and fails the level. The
						    // counter goes back to 0 first.
						    if (CSingleton<PlayerData>.Instance.data.dailyData.currentRelive>=10)
					        {
						        CSingleton<PlayerData>.Instance.data.dailyData.currentRelive = 0;
						        LevelFailed(0.25f);       
					        }
					        else
					        {
                                UIMgr.Get(UUID.Game).Call("OnSaveMe");
					        }
					    });
				    }
				    else
				    {
					    Stop(3f, delegate
					    {
						    BreakTheSword(1.5f);
					    });
				    }
                }
                EventManager.PlayerCollided();
			}

			SliceInterrupted();
		}

		private bool ShouldSaveMe()
		{
            return active.bambooBar.ShouldSaveMe();
		}

        /// <summary>
        /// Takes one sword, and SetSwordCount keeps it at 0 or above. Example: 2 swords become 1,
        /// the stage fails and refreshes after actionDelay real seconds. With 1 sword and
        /// extraSwordAllowsResumeLevel set, the count reaches 0 and StageFailed is skipped here.
        /// LevelFailed is then called on the game held by GameLogicMgr.
        /// </summary>
        public void BreakTheSword(float actionDelay = 1.5f)
		{
            SetSwordCount(active.swordCount - 1, true);
            if (active.canShowBoosterReminder)
			{
				active.damageToRemindBooster--;
            }
            
            if (!BoosterController.extraSwordAllowsResumeLevel || active.swordCount > 0)
            {
                StageFailed();
            }

            if (active.swordCount > 0)
            {
                RefreshStage(actionDelay);   
            }
            else
            {
                Singleton<GameLogicMgr>.Instance.game.LevelFailed();
            }
        }

        private void PlayDamageAnimation(Vector3 position)
        {
            active.cameraFade.FadeFrom(0.6f, 0.1f);
            effect.PlayHitStarFx(position);
            active.soundManager.Play("Star Collide");            
        }
    
        /// <summary>
        /// Iron hit effects are limited to one per 0.1 unscaled seconds. The effect is placed in
        /// the shape's fxContainer and removed by a one-shot CTimerManager timer.
        /// </summary>
        public void SliceCollidedWithIron(Vector2 position, float angle)
        {
            float currentTime = Time.unscaledTime;
            if (currentTime - active.lastIronHitPlayTime > 0.1f)
            {
                active.lastIronHitPlayTime = currentTime;
                GameObject obj = Singleton<GameLogicMgr>.Instance.res.GetPrefab("Iron Hit Anim");
                if (obj != null)
                {
                    Transform fxTransform = UnityEngine.Object.Instantiate(obj).transform;
                    fxTransform.parent = active.boundaryShape.fxContainer;

                    // Angles are brought into 0–360. Angles strictly between 90 and 180 or 180 and
                    // 270 are squeezed 40% of the way toward 90 or 270. Example: 150 becomes 90 +
                    // 60 × 0.4 = 114, and 200 becomes 270 − 70 × 0.4 = 242.
                    if (angle < 0f)
                    {
                        angle += 360f;
                    }

                    if (angle > 90f && angle < 180f)
                    {                        
                        angle = 90f + (angle - 90f) * 0.4f;
                    }
                    else if (angle > 180f && angle < 270f)
                    {
                        angle = 270f - (270f - angle) * 0.4f;
                    }
                    fxTransform.localPosition = new Vector3(position.x, position.y, 0f);
                    fxTransform.localRotation = Quaternion.Euler(angle, 0f, 0f);

                    CSingleton<CTimerManager>.Instance.AddTimer(1000, 1, _=>
                    {
                        UnityEngine.Object.Destroy(fxTransform.gameObject);
                    });
                }

                this.Shake(0.075f, 0.2f, true);
                
				active.soundManager.PlayIronCollide();                
            }
        }

        /// <summary>
        /// The level-refresh sound plays and the UI animation starts with a completion callback.
        /// Objects are then reset and time is frozen with SetGameSpeed(0). The callback restarts
        /// the stage and sets the speed back to 1.
        /// </summary>
        private void PlayStageRefreshAnimation(float delay = 0f)
        {
            OnStageRefreshAnimationDidStart();
            
            UIMgr.Get(UUID.Game).Call("PlayStageRefreshAnim", new Action(() => 
            {
                OnStageRefreshAnimationDidFinish(null);
                SetGameSpeed(1f);
            }));

            Reset(true);
            SetGameSpeed(0f);
        }

        private void OnStageRefreshAnimationDidStart()
        {
			active.soundManager.Play("Level Refresh");            
        }

        /// <summary>
        /// A non-null TweenEvent carries a GameObject as its first parameter, which is destroyed
        /// here. Either way the stage restarts.
        /// </summary>
        private void OnStageRefreshAnimationDidFinish(TweenEvent data) {
            if (data!=null)
                UnityEngine.Object.Destroy((GameObject) ((object[])data.parms)[0]);
            ReStartStage(); 
        }
        #endregion

        #region Shape Shaking
        /// <summary>
        /// Shakes the shape and, when asked, the background at half the magnitude. boundaryShape
        /// must exist, because it is used without a null check.
        /// </summary>
        public void Shake(float magnitude, float time, bool shakeBackground = false, float maxMagnitudeTime = 0f, bool useUnsacledTime = false)
        {
            active.boundaryShape.Shake(magnitude, time, maxMagnitudeTime, useUnsacledTime);
            if (shakeBackground)
            {
                
                if (active.gameBackground != null)
                {
                    active.gameBackground.Shake(magnitude * 0.5f, time, maxMagnitudeTime, useUnsacledTime);
                }
            }
        }
        #endregion Shape Shaking

        /// <summary>
        /// Changes Unity's time scale immediately and writes the backing field instead of the
        /// gameSpeed property. fixedDeltaTime scales with it, so the number of physics steps per
        /// real second stays the same. Example: a speed of 0.5 gives a timeScale of 0.5 and a
        /// fixedDeltaTime of 0.008. A speed of 0 sets both to 0.
        /// </summary>
        public void SetGameSpeed(float newSpeed)
        {
            if (newSpeed != active.gameSpeed)
            {
                active._gameSpeed = newSpeed;
                Time.fixedDeltaTime = 0.016f * newSpeed;
                Time.timeScale = 1f * newSpeed;
            }
        }

        public void SetGameSpeed(float newSpeed, float time)
        {
            // Tweens the controller's gameSpeed property under the game tween id. Pause and Resume
            // therefore pause and resume the tween, and Reset kills it.
            HOTween.To(active, time, new TweenParms().IntId(Config.tweenIdGame).Prop("gameSpeed", newSpeed));
        }

        #region Counters -------------------------------------------------------------
        private void SetRemainingSlashCount(int slashCount, bool withShake, bool withCountAnimation, bool withWarningFadeAnimation)
        {
            // Stores the new count only when it differs.
            if (active.remainingSlashCount != slashCount)
            {
                active.remainingSlashCount = slashCount;
            }
        }

        /// <summary>
        /// Negative counts become 0, and the UI is told only when the value changed. The comparison
        /// runs before clamping, so passing −1 while swordCount is 0 still stores 0 and notifies
        /// the UI.
        /// </summary>
        public void SetSwordCount(int count, bool withAnimation)
        {
            if (active.swordCount != count)
            {
                if (count < 0)
                {
                    count = 0;
                }

                active.swordCount = count;
                UIMgr.Get(UUID.Game).Call("SetSwordCount", withAnimation);
            }
        }
        #endregion Counters -----------------------------------------------------------

        /// <summary>
        /// Update slash type for next slash.
        /// </summary>
        private void SetSlashType(SlashType type)
        {
            if (active.slashType != type)
            {
                active.slashType = type;
                effect.slashTrail.SetSlashType(type);
            }
        }
        #region Popup和Power Ups

        private void OnPowerComboStart()
        {
            SetSlashType(SlashType.PowerSlash);
        }

        private void OnPowerComboEnd()
        {
            if (active.powerUpContoller.activeBooster != BoosterType.PowerSlash)
            {
                SetSlashType(active.defaultSlashType);
            }
        }

		/// <summary>
		/// Marks the iron edge count to be recomputed whenever an object's visibility changes.
		/// </summary>
		private void OnObjectActionVisibilityChanged(MoveableObject obj, bool visible)
		{
			active.ironCtrl.willUpdateIronEdgeCount = true;
		}
        #endregion

        private void OnPauseButtonPressed()
        {
        }

        /// <summary>
        /// The flag stops repeated calls from stopping the game again, and OnPopupLayerInvisible
        /// clears it. The slow-down takes 1.5 × gameSpeed seconds. Example: at a gameSpeed of 0.5
        /// it takes 0.75 s.
        /// </summary>
        private void ShowExtraSlashPopup()
        {
            if (!active.isHelperPopupOpen)
            {
                active.isHelperPopupOpen = true;

                float delay = 1.5f;
                
                Stop(delay * active.gameSpeed);
            }
        }

        private void ShowExtraSwordBuyPopup()
        {
            UIMgr.Get(UUID.Game).Call("OnShowExtraSwordBuyPopup");
        }

        #region Events
        /// <summary>
        /// Pauses the game and leaves Camera.main as the only EasyTouch touch camera while a popup
        /// is shown.
        /// </summary>
        private void OnPopupLayerVisible()
		{
			Pause();
            active.easyTouch.touchCameras.Clear();
            EasyTouch.AddCamera(Camera.main, false);
        }

        /// <summary>
        /// After a stage or level failure the matching Resume is skipped, so the pause count stays
        /// raised until Reset zeroes it.
        /// </summary>
        private void OnPopupLayerInvisible()
        {
            if (active.status != GameStatus.StageFailed && active.status != GameStatus.LevelFailed)
            {
                Resume();
            }

            active.isHelperPopupOpen = false;        
        }
        #endregion Events

        private async System.Threading.Tasks.Task GoBackToMap(int levelToShow, bool openNewLevel, float delay)
        {
             await _GoBackToMap(levelToShow, openNewLevel, delay);
        }

        /// <summary>
        /// Waits the given real time through Task.Delay before calling GoBackToMap.
        /// </summary>
        private async System.Threading.Tasks.Task _GoBackToMap(int levelToShow, bool openNewLevel, float delay)
        {
            await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(delay));
            GoBackToMap(levelToShow, openNewLevel);
        }

        public void GoBackToMap(int levelToShow, bool openNewLevel)
        {

        }        

        #region  New Boosters

        /// <summary>
        /// Clears the intersection flag, its timestamp, the measured slice time and the slice
        /// power, so the next swipe starts its timing from scratch.
        /// </summary>
        private void ClearCurrentSliceVariables()
        {
            active.firstIntOccured = false;
            active.firstIntersectionTime = 0f;
            active.sliceTime = 0f;
            active.slicePower = 0f;
        }
        #endregion

        #region Music
        private void PlayGameMusic()
        {
            // Plays the Game_BGM clip from GameLogicMgr resources through MusicManager.
            AudioClip audioClip = Singleton<GameLogicMgr>.Instance.res.GetAudio("Game_BGM");
			MusicManager.Instance.Play(audioClip, -1f, 0f, true);
        }

        private void DoStatisticsJobs()
        {
            if (active.levelStats != null)
            {
                active.levelStats.SendStatistics();                
            }
        }
        #endregion

        public void OnPowerUpShowStart()
        {

        }

        /// <summary>
        /// When the game was waiting on the pre-booster show, it starts right away with no delay.
        /// The returned task is not awaited.
        /// </summary>
        private void OnPowerUpShowEnd()
        {
            if (active.isGameWaitPreBoostersForStart)
            {
                active.isGameWaitPreBoostersForStart = false;
                StartStageAfterAllChecks(0f);
            }
        }

        /// <summary>
        /// Sends the statistics when the app moves to the background, except while an ad is open.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                if (!active.isAdOpen)
                {
                    DoStatisticsJobs();
                }
            }
        }

        private void OnApplicationQuit()
        {
            if (active.levelStats != null)
            {
                active.levelStats.Dispose();
            }
        }

        private void OnRewardedVideoStart()
        {
            MusicManager.Instance.Mute();
        }


        #region Score


        /// <summary>
        /// Checks obstacles (through HandleObstacleCollide), then electric pod bodies, flamethrower
        /// bodies and wind blade pods, and stops at the first hit. Update uses it on the live
        /// segment and SliceShape on each chord.
        /// </summary>
        private bool CheckObstacleCollide(Vector2 point1, Vector2 point2)
        {
            bool collided = false;

            Obstacle_Normal obstacle;
            IntersectionPoint intersection;
            if (active.obsCtrl.CheckObstaclesCollidesSegment(point1, point2, out obstacle, out intersection, false))
            {                
                collided = HandleObstacleCollide(obstacle, point1, point2, intersection);
            }            
            else if (active.podCtrl.CheckElectricPodCollidesSegment(point1, point2))
            {
                collided = true;
            }
            else if (active.flameCtrl.CheckFlamethrowerCollidesSegment(point1, point2))
            {
                collided = true;
            }
            else if (active.winBladeCtrl.CheckWindBladePodCollidesSegment(point1, point2))
            {
                collided = true;
            }
            return collided;
        }

        /// <summary>
        /// A burning obstacle damages the player at the hit point, placed by the obstacle's local z
        /// minus its size. Other obstacles block every slash except PowerSlash and play an iron
        /// hit. Under PowerSlash a non-burning obstacle returns false, so the chord is cut.
        /// </summary>
        private bool HandleObstacleCollide(Obstacle_Normal obstacle, Vector2 slicePoint1, Vector2 slicePoint2, IntersectionPoint intersection)
        {
            if (obstacle.isBurning)
            {
                float x = intersection.x;
                float y = intersection.y;
                float z = obstacle.transform.localPosition.z;                
                Vector3 size = obstacle.size;
                PlayerHadDamage(new Vector3(x, y, (z - size.z)));
                active.levelStats.CollidedWithObject("FireObstacle", 1);

                return true;
            } 

            if (active.slashType != SlashType.PowerSlash)
            {
                SliceCollidedWithIron(intersection.ToVector2(), (Mathf.Atan2(intersection.y - slicePoint1.y, intersection.x - slicePoint1.x) * 180f / Mathf.PI - 90f));
                active.levelStats.CollidedWithObject("IronObstacle", 1);
                return true;
            }            

            return false;
        }
        #endregion

        #region IronEdgeCountUpdate

        /// <summary>
        /// Recounts the iron objects. Sliceable counts visible iron edges, all obstacles and
        /// visible rings and sticks. Removable counts visible iron edges and all obstacles.
        /// Example: 2 visible edges, 1 hidden edge, 3 obstacles and 1 visible ring give 6 sliceable
        /// and 5 removable. Events fire only on change.
        /// </summary>
        public void UpdateIronObjectCount()
        {
            int sliceableObjectCount = 0;
            int removeObjectCount = 0;



            foreach (IronEdge edge in active.ironCtrl.ironEdges)
            {
                if (!edge.isInvisible)
                {
                    sliceableObjectCount++;
                    removeObjectCount++;
                }
            }


            foreach (Obstacle_Normal obstacle in active.obsCtrl.obstacles)
            {
                sliceableObjectCount++;
                removeObjectCount++;
            }

            foreach (DeathRing obj in active.ringCtrl.deathRings)
            {
                if (!obj.isInvisible)
                {
                    sliceableObjectCount++;
                }
            }

            foreach (DeathStick obj in active.stickCtrl.deathSticks)
            {
                if (!obj.isInvisible)
                {
                    sliceableObjectCount++;
                }
            }

            if (sliceableObjectCount != active.sliceableIronObjectCount)
            {
                active.sliceableIronObjectCount = sliceableObjectCount;
                EventManager.SliceableIronObjectCountChanged();
            }

            if (removeObjectCount != active.removeableIronObjectCount)
            {
                active.removeableIronObjectCount = removeObjectCount;
                EventManager.RemoveableIronObjectCountChanged();
            }
        }
        #endregion IronEdgeCountUpdate

        private void InitScoreKeeper(CLevelItem levelData)
		{
			// With null level data, the previous score keeper stays in place.
			if (levelData != null)
			{
				scoreKeeper = new NewScoreKeeper();
				UIMgr.Get(UUID.Game).Call("InitWithStarScores");
			}
		}
        
        #region Buddha        
        /// <summary>
        /// Buddha slows the game by multiplying the current speed by buddhaTimeFactor and lowers
        /// the music pitch to 0.7 over 0.2 s. On a normal finish both ease back to 1 over 0.2 s. On
        /// an interrupt both snap back to 1.
        /// </summary>
        public void OnBuddhaPowerUpStart()
        {
            active.gameSpeed *= PowerUpController.buddhaTimeFactor;
            MusicManager.Instance.SetPitch(0.7f, 0.2f);

            ShowBuddhaBonusWarning();
        }

        public void OnBuddhaPowerUpDidFinish()
        {
            SetGameSpeed(1f, 0.2f);
            MusicManager.Instance.SetPitch(1f, 0.2f);
            HideBuddhaBonusWarning();
        }

        public void OnBuddhaPowerUpTimerRewinded()
        {
        }

        public void OnBuddhaPowerUpInterrupted()
        {
            active.gameSpeed = 1f;
            MusicManager.Instance.SetPitch(1f, 0f);
            HideBuddhaBonusWarning();
        }

        /// <summary>
        /// Zen mode restores normal pitch and switches to the Zen Mode track, and game music
        /// returns when it ends or is interrupted.
        /// </summary>
        public void OnBuddhaPowerUpZenModeStart()
        {
            MusicManager.Instance.SetPitch(1f, 0f);            
            MusicManager.Instance.Play("Zen Mode", -1f, 0f, false);
        }

        public void OnBuddhaPowerUpZenModeDidFinish()
        {
            PlayGameMusic();            
        }

        public void OnBuddhaPowerUpZenModeInterrupted()
        {
            PlayGameMusic();
        }

        private void ShowBuddhaBonusWarning()
        {
            effect.ShowBuddhaFx();
        }

        private void HideBuddhaBonusWarning()
        {
            effect.HidBuddhaFx();
        }

        private void OnBuddhaWarningAnimDidFinish()
        {

        }
        #endregion Buddha

        private void ShowGrade(int stageScore, float delay)
        {
            UIMgr.Get(UUID.Game).Call("OnShowGrade", stageScore, delay);
        }

        #region Utility Functions
		/// <summary>
		/// Returns the world width and height the perspective camera sees at the transform's depth.
		/// Depth is the difference in z, which equals the view distance when the camera faces along
		/// the world z axis.
		/// </summary>
		public Vector2 GetScreenSize(Transform transform)
		{
			Camera cam = GameController.cameraPerspective;
			float z = transform.position.z - cam.transform.position.z;
			Vector3 min = cam.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, z));
			Vector3 max = cam.ViewportToWorldPoint(new Vector3(1f, 1f, z));

			float width = max.x - min.x;
			float height = max.y - min.y;

			return new Vector2(width, height);
		}
        #endregion
        /// <summary>
        /// Static, so it is shared by every wrapper and persists across levels for the life of the
        /// process. Only the first cut ever has its particles delayed a frame.
        /// </summary>
        private static bool m_bFirstRun = true;
    }
}
