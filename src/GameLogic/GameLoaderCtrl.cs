/*
 * Drives a loading screen: opening its view subscribes a per-frame Update, opens the Game UI and
 * fills in a level tip. While the resource preloader runs, Update hands a target to DoProgress,
 * which tweens the stored progress toward it; once preload reports done, the tween's completion
 * marks loading finished. The screen closes only after both the Game UI's open callback and that
 * finish have arrived, in either order. At that point preload is ended, the registered completion
 * callback runs and the GameLoading UI is closed, while Load restarts the preload and clears the
 * finish flags.
 */
using GameCore;
using GameCore.UGUI;
using pb2;
using DG.Tweening;

namespace GameLogic
{
    class GameLoaderCtrl : UIController
    {
        /// <summary>
        /// Set by the Game UI open callback; it is one of the two flags CheckGameStart waits for.
        /// </summary>
        private bool isGameInted = false;
        /// <summary>
        /// Set only by loadFinish after the final tween completes; it is the other flag
        /// CheckGameStart waits for.
        /// </summary>
        private bool isLoaded = false;

        private GameLoaderView view;

        public float LoadDuration = 0.5f;

        Tweener tweener;
        float m_progress;
        float m_toProgress;
        /// <summary>
        /// True once preload reports done; while false, Update keeps feeding DoProgress and
        /// DoProgress skips repeated targets.
        /// </summary>
        bool m_isComplete = true;

        System.Action _onGameLoadingComplete;

        public override void OnOpen()
        {
            base.OnOpen();
            isGameInted = false;
            isLoaded = false;
            m_isComplete = false;
        }

        public override void OnClose()
        {
            base.OnClose();
            HotfixMgr.Instance.onUpdate -= Update;
        }

        public override void InitView()
        {
            base.InitView();
            // Removing first keeps a repeated InitView from subscribing Update twice.
            HotfixMgr.Instance.onUpdate -= Update;
            HotfixMgr.Instance.onUpdate += Update;
            view = baseView as GameLoaderView;
            // Forced so the stored progress resets to 0, since SetProgress otherwise never lets it
            // go down.
            SetProgress(0f, true);

            UIMgr.Open(UUID.Game, (_) => OnGameInited());

            LoadTips();
        }

        private void Update()
        {
            if (!m_isComplete && Singleton<GameLogicMgr>.Instance.res.preLoader.isPreLoad)
            {
                var p = Singleton<GameLogicMgr>.Instance.res.preLoader.GetPreLoadProgress();
                if (Singleton<GameLogicMgr>.Instance.res.preLoader.IsPreLoadDone())
                {
                    m_isComplete = true;
                }
                p = 1f;
                DoProgress(p);
            }
        }

        void DoProgress(float p)
        {
            // While loading is ongoing, a repeated target would restart the tween every frame, so
            // it is ignored; once complete, the call always proceeds so the finishing handler gets
            // attached.
            if (!m_isComplete && m_toProgress == p)
            {
                return;
            }
            m_toProgress = p;
            if (tweener != null)
            {
                tweener.Kill();
                tweener = null;
            }
            // Any running tween is killed above so only one tween writes m_progress; the new one
            // is tagged with the view's game object as its DOTween id.
            tweener = DOTween.To(() => m_progress, value => SetProgress(value), m_toProgress, LoadDuration).SetId(view.uiform.gameObject);
            if (m_isComplete)
            {
                tweener.OnComplete(() =>
                {
                    SetProgress(1f);
                    // loadFinish runs through the timer manager rather than directly inside the
                    // tween callback.
                    CTimerManager.Instance.AddTimer(0, 1, _ => loadFinish());
                });
            }
            tweener.Play();
        }

        void SetProgress(float p, bool bForce = false)
        {
            if (bForce)
            {
                m_progress = p;
                return;
            }
            // Max keeps progress from moving backward: at 0.6, a value of 0.4 leaves it at 0.6.
            m_progress = UnityEngine.Mathf.Max(m_progress, p);
        }

        void loadFinish()
        {
            isLoaded = true;
            CheckGameStart();
        }

        public void OnComplete(System.Action onGameLoadingComplete)
        {
            // Only one callback is kept; a later call replaces the earlier one.
            _onGameLoadingComplete = onGameLoadingComplete;
        }

        public void Load()
        {
            isLoaded = false;
            m_isComplete = false;
            Singleton<GameLogicMgr>.Instance.res.BeginPreLoad();
        }

        private void OnGameInited()
        {
            isGameInted = true;
            CheckGameStart();
        }

        private void CheckGameStart()
        {
            if (!isGameInted) return;
            if (!isLoaded) return;

            // Preload ends before the callback runs and before the GameLoading UI closes.
            Singleton<GameLogicMgr>.Instance.res.EndPreLoad();

            if (_onGameLoadingComplete != null) _onGameLoadingComplete();
            UIMgr.Close(UUID.GameLoading);
        }

        private void LoadTips()
        {
            var lvData = Singleton<GameLogicMgr>.Instance.curLvData;
            var tipItem = CSingleton<GameDataMgr>.Instance.cfg.GetGuideTips(lvData.guideID);
            var textMsg = Singleton<TextManager>.Instance.GetText(tipItem.message);
            // Tip texts mark line breaks with the literal two characters "/n", which are turned
            // into real newlines here.
            view.tipsMsg.text = textMsg.Replace("/n", "\n");
            CSingleton<CAtlasMgr>.Instance.SetSprite(view.tipsIcon, enAtlas.GameLoading, "icon_" + tipItem.icon);
        }
    }
}
