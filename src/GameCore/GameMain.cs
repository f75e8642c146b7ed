/*
 * Drives the game's lifecycle and per-frame hooks on top of GameMainBase by calling into a set of
 * CSingleton managers. Init publishes the static Instance, and PrepareGameSystem then creates the
 * managers in Initialize and starts HotfixMgr through OnSystemPreparedDone. OnUpdate and
 * OnLateUpdate forward each frame to those managers and poll the Escape key, while
 * OnApplicationQuit tears the managers down. Pause and resume compare server times to decide
 * whether TimeManager must resync.
 */
using System;
using UnityEngine;

namespace GameCore
{
    public class GameMain : GameMainBase
    {
        public static GameMain Instance {
            get ;
            private set ;
        }

        private readonly bool _debugForwardToUnity;
        public bool IsDebugForwardToUnity()
        {
           return _debugForwardToUnity;
        }

        public static GameMain getInstance()
        {
            return Instance;
        }
        /// <summary>
        /// GameOptions start-up runs first. Instance is set before base.Init, so code reached from
        /// base.Init already sees a non-null GameMain.Instance.
        /// </summary>
        protected override void Init()
        {
            global::GameOptions.OnGameStartUp();
            Instance = this;
            base.Init();
        }


        protected override void PrepareGameSystem()
        {
            Initialize();
            OnSystemPreparedDone();
        }

        protected override void OnApplicationQuit()
        {
            base.OnApplicationQuit();
            TearDown();
        }


        /// <summary>
        /// Managers tick after base.OnUpdate in a fixed order: UI, timers, pool, hotfix,
        /// coroutines, then the Escape check. Reordering changes what each one sees within the same
        /// frame.
        /// </summary>
        protected override void OnUpdate()
        {
            base.OnUpdate();
            CSingleton<GameCore.UI.CUIManager>.Instance.Update();
            CSingleton<global::CTimerManager>.Instance.Update();
            CSingleton<global::MonoPool>.Instance.Update();
            CSingleton<global::HotfixMgr>.Instance.Update();
            CSingleton<global::CCoroutineManager>.Instance.Update();
            OnEscClick();
        }
		
        protected override void OnLateUpdate()
        {
            base.OnLateUpdate();
            CSingleton<GameCore.UI.CUIManager>.Instance.LateUpdate();
            CSingleton<global::HotfixMgr>.Instance.LateUpdate();

        }

        public void OnEscClick()
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				CSingleton<EscKeyHandlerMgr>.Instance.HandlerESC();
			}
		}

        [NonSerialized]
        public bool isShowDebugPanel = false;

        [NonSerialized]
        public bool isGameDebug = false;

        /// <summary>
        /// Creates the manager instances that the update hooks, OnEscClick and TearDown later reach
        /// through CSingleton. AndroidUtils.Init runs after all of them.
        /// </summary>
        public void Initialize()
        {
            CSingleton<CCoroutineManager>.CreateInstance();
            CSingleton<BuglySdkMgr>.CreateInstance();
            CSingleton<EventRouter>.CreateInstance();
            CSingleton<CTimerManager>.CreateInstance();
            CSingleton<GameCore.UI.CUIEventManager>.CreateInstance();
            CSingleton<GameCore.UI.CUIManager>.CreateInstance();
            CSingleton<global::MonoPool>.CreateInstance();
            CSingleton<UnitySceneMgr>.CreateInstance();
            CSingleton<global::AudioMgr>.CreateInstance();
            CSingleton<global::HotfixMgr>.CreateInstance();
            CSingleton<EscKeyHandlerMgr>.CreateInstance();
            CSingleton<global::TutorialMgr>.CreateInstance();
			AndroidUtils.Init();
        }

        /// <summary>
        /// HotfixMgr gets OnDestroy while its instance still exists, before the other managers are
        /// destroyed.
        /// </summary>
        public void TearDown()
        {
            CSingleton<HotfixMgr>.Instance.OnDestroy();

            CSingleton<EventRouter>.DestroyInstance();
            CSingleton<CTimerManager>.DestroyInstance();
            CSingleton<GameCore.UI.CUIManager>.DestroyInstance();
            CSingleton<GameCore.UI.CUIEventManager>.DestroyInstance();
            CSingleton<global::MonoPool>.DestroyInstance();
            CSingleton<UnitySceneMgr>.DestroyInstance();
            CSingleton<global::AudioMgr>.DestroyInstance();
            CSingleton<global::CCoroutineManager>.DestroyInstance();
        }

        /// <summary>
        /// Sets the prepared flag and only then starts HotfixMgr, which Initialize has already
        /// created within PrepareGameSystem.
        /// </summary>
        public void OnSystemPreparedDone()
        {
            m_isSystemPrepared = true;
            CSingleton<global::HotfixMgr>.Instance.Start();
        }

        bool isShowQuitComfirm = false;

        /// <summary>
        /// Static snapshot taken at pause: the server time when the app last paused, where 0 means
        /// no pause has been recorded yet.
        /// </summary>
        static int m_nLastLostFocusTime = 0;
        static float m_fLastFocusTime = 0f;
        protected override void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                m_nLastLostFocusTime = TimeManager.Instance.GetServerCurTime();
                m_fLastFocusTime = Time.time;
            }
            else
            {
                // Without a recorded pause there is no baseline to compare against, so nothing is
                // checked.
                if (m_nLastLostFocusTime == 0)
                    return;

                //媒体库打开不会经过onFocus次数时间会突然变化，这里采用时间异常就矫正
                int nCurTime = TimeManager.Instance.GetServerCurTime();
                int nOffset = nCurTime - m_nLastLostFocusTime;
                // Resyncs when the gap since pausing exceeds 1000 or the clock went backwards. For
                // example, pausing at 5000 and resuming at 6500 gives 1500, so TimeManager clears
                // and refetches its time. Resuming at 5400 gives 400, so the time is kept.
                if (nOffset > 1000 || nOffset < 0)
                {
                    TimeManager.Instance.ClearTime();
                    TimeManager.Instance.GetTime();
                }
            }
        }

    }
}
