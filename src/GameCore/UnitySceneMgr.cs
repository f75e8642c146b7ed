/*
 * Loads Unity scenes directly, asynchronously or from an asset bundle, and reports completion and
 * progress. Every load first calls Reset, then adds the caller's finish delegate to the private
 * sceneLoaded event. The SceneManager.sceneLoaded handler registered in Init sets IsDone and fires
 * those delegates once. Only the latest load is tracked, because Reset drops earlier delegates and
 * handles.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

namespace GameCore
{
    public class UnitySceneMgr : CSingleton<UnitySceneMgr>
    {
        public const string EmptyScene = "EmptyScene";
        public const string EmptySceneWithCamera = "EmptySceneWithCamera";
        public const string SplashScene = "assets/Z_Unity/bundle/Scenes/SplashScene.unity";
        public const string LaunchScene = "assets/Z_Unity/bundle/Scenes/LaunchScene.unity";

        AsyncOperation mAsync = null;
        CBundle bundle = null;

        public bool IsDone { get; private set; }

        private event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged = null;
        private event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded = null;
        private event UnityEngine.Events.UnityAction<Scene> sceneUnloaded = null;

        /// <summary>
        /// Drops the previous load's handles and pending finish delegates, so they neither fire for
        /// the new load nor affect its progress.
        /// </summary>
        void Reset()
        {
            IsDone = false;
            mAsync = null;
            bundle = null;
            sceneLoaded = null;
        }

        protected override void Init()
        {
            base.Init();
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        protected override void UnInit()
        {
            base.UnInit();
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            IsDone = true;
            if (sceneLoaded != null)
            {
                // The event is cleared before it is invoked, so each delegate runs only once. A
                // load started inside a delegate keeps the delegate it registers.
                var tmp = sceneLoaded;
                sceneLoaded = null;
                tmp.Invoke(scene, mode);
            }
        }

        public void LoadSceneImme(string sceneName, UnityEngine.Events.UnityAction<Scene, LoadSceneMode> finishDelegate = null)
        {
            Reset();
            if (finishDelegate != null)
            {
                sceneLoaded += finishDelegate;
            }
            SceneManager.LoadScene(sceneName);
        }

        public void LoadSceneSync(string sceneName, UnityEngine.Events.UnityAction<Scene, LoadSceneMode> finishDelegate = null)
        {
            Reset();
            if (finishDelegate != null)
            {
                sceneLoaded += finishDelegate;
            }
            mAsync = SceneManager.LoadSceneAsync(sceneName);
        }

        public void LoadBundleSceneSync(string tag, string sceneAssetName, string levelName, UnityEngine.Events.UnityAction<Scene, LoadSceneMode> finishDelegate = null)
        {
            Reset();
            if (finishDelegate != null)
            {
                sceneLoaded += finishDelegate;
            }
            // Without bundles this returns before any load starts, which leaves the delegate
            // registered and IsDone false.
            if (!ABSystemBase.Instance.isUseAssetBundle)
            {
                return;
            }

            sceneAssetName = AbUtility.NormalizerAbName(sceneAssetName);
            AbResItem tConfig = ABSystem.game.resConfig.GetConfigItemByAssetName(sceneAssetName);
            bundle = CBundle.Get(ABSystem.game, tConfig, false);
            bundle.Retain(tag);
            // The scene load starts only from the callback given to AddCall, so mAsync stays null
            // until then.
            bundle.AddCall((_) =>
            {
                mAsync = SceneManager.LoadSceneAsync(levelName);
            });
        }

        public float progress
        {
            get
            {
                // The bundle phase is scaled by half and the scene phase is shifted into the upper
                // half. For example, bundle progress 0.6 reads 0.3, then scene progress 0.4 reads
                // 0.7. With neither handle set, as after LoadSceneImme, it reads 1.
                if (bundle == null && mAsync == null) return 1;
                if (bundle == null) return mAsync.progress;
                if (mAsync == null)
                    return bundle.Progress(true) * 0.5f;
                return 0.5f + mAsync.progress * 0.5f;
            }
        }
    }
}
