/*
 * Runs the main menu: sets up a pulsing play button, the play and Facebook handlers, the effect's
 * scale and a back-key exit prompt, and starts a delayed local login when the player is not logged
 * in. Play is ignored until game logic reports init done; a logged-in player goes straight to the
 * map, otherwise RequestLogin shows a waiting UI and acts on the login result after a short delay.
 * A failed login shows a message box whose confirm retries play, and a successful Facebook login
 * also leads into play. Two flags keep the enter-game steps from running twice.
 */
using GameCore;
using GameCore.UGUI;
using DG.Tweening;
using UnityEngine;

namespace GameLogic
{
    internal class MainCtrl : UIController
    {
        /// <summary>
        /// Set by OnPlayClick before a login request; RequestLogin only enters the game while it is
        /// set.
        /// </summary>
        private bool isClickLogin = false;
        /// <summary>
        /// Once true, later successful login results skip the enter-game steps.
        /// </summary>
        private bool isAlreadyLogin = false;

        public MainView view
        {
            get;
            private set;
        }

        public override void InitView()
        {
            base.InitView();
            view = baseView as MainView;

            // 动画
            var trsPlayBtn = view.btnPlay.transform;
            trsPlayBtn.localScale = Vector3.one;
            // Adds 0.1 to the scale over 1 second and plays back and forth forever (-1 loops),
            // pulsing the button between 1 and 1.1.
            trsPlayBtn.DOBlendableScaleBy(Vector3.one * 0.1f, 1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).Play();

            // 事件
            view.btnPlay.onClick.AddListener(OnPlayClick);
            view.btnFB.onClick.AddListener(OnFBClick);

            // 背景图...
            var scale = view.uiform.GetScale();
            // z is forced to 1 so only the form's x and y scale carry over to the effect.
            scale.z = 1f;
            view.fx.localScale = scale;

            // 回退按键
            CSingleton<EscKeyHandlerMgr>.Instance.RegisterBackupKey(OnKeyCodeBack, enumEscKeyHandlerSort.enumEscKeyHandlerSort_MainUI);
            if (!CSingleton<PlayerData>.Instance.login)
            {
                // Local login waits for a delay of 200, while the time manager is also initialized
                // right away below.
                CTimerManager.Instance.AddTimer(200, 1, _ =>
                {
                    TimeManager.Instance.Init();
                    CSingleton<PlayerData>.Instance.LocalLogin();
                });
            }
            TimeManager.Instance.Init();
        }

        private bool OnKeyCodeBack()
        {
            // Confirm calls a static Android method to request exit; cancel does nothing.
            UIMgr.Get(UUID.PopupTips).Call("ShowMessageBox", Singleton<TextManager>.Instance.GetText("10095"), Singleton<TextManager>.Instance.GetText("10096"), (System.Action)(() => { AndroidHelper.CallStaticMethod("com.game.google.GoogleSdk", "OnExitRequest"); }), Singleton<TextManager>.Instance.GetText("10097"), (System.Action)(() => { }));
            return true;
        }

        public override void OnClose()
        {
            // Unregisters the same sort key the back handler was registered under in InitView.
            CSingleton<EscKeyHandlerMgr>.Instance.UnRegisterBackupKey(enumEscKeyHandlerSort.enumEscKeyHandlerSort_MainUI);
            base.OnClose();
        }

        private void RequestLogin()
        {
            UIMgr.Open(UUID.Waiting);
            CSingleton<PlayerData>.Instance.RequestLogin((bool bSuc) =>
            {
                // The result is handled after a delay of 300, and the waiting UI is closed first
                // whichever way login went.
                CTimerManager.Instance.AddTimer(300, 1, _ =>
                {
                    UIMgr.Close(UUID.Waiting);
                    if (bSuc)
                    {
                        TimeManager.Instance.Init();
                        // A repeated success after the game was entered only refreshes the time
                        // manager.
                        if (isAlreadyLogin) return;
                        if (isClickLogin)
                        {
                            Singleton<GameStateMgr>.Instance.GotoState(MapState.StateName);
                            UIMgr.Get(UUID.Singin).Call("OnEnterGame");
                            SdkMgr.Get(SdkID.GooglePay).SendMessage("CheckCosume");
                        }
                        isClickLogin = false;
                        isAlreadyLogin = true;
                        return;
                    }
                    UIMgr.Get(UUID.PopupTips).Call("ShowMessageBox", Singleton<TextManager>.Instance.GetText("10102"), Singleton<TextManager>.Instance.GetText("10103"), (System.Action)(() =>
                    {
                        // Retrying goes through OnPlayClick after a delay of 500, so init and
                        // login state are checked again.
                        CTimerManager.Instance.AddTimer(500, 1, __ => { OnPlayClick(); });
                    }));
                });
            });
        }
        private void OnPlayClick()
        {
            if (!Singleton<GameLogicMgr>.Instance.isInitOk)
            {
                return;
            }
            isClickLogin = true;
            // Already logged in: enters the map at once, with no waiting UI or request.
            if (CSingleton<PlayerData>.Instance.login)
            {
                Singleton<GameStateMgr>.Instance.GotoState(MapState.StateName);//进入地图.
                UIMgr.Open(UUID.Map);
                UIMgr.Close(UUID.Main);
                UIMgr.Get(UUID.Singin).Call("OnEnterGame");
                SdkMgr.Get(SdkID.GooglePay).SendMessage("CheckCosume");
                isAlreadyLogin = true;
                CSingleton<PlayerData>.Instance.data.Check();
                return;
            }
            RequestLogin();
        }

        private void OnFBClick()
        {
            // Facebook login is ignored until game logic init is done, the same as play.
            if (!Singleton<GameLogicMgr>.Instance.isInitOk) return;

            // FB Login
            SdkMgr.Get(SdkID.Facebook).SendMessage("SDK_Login", (System.Action<bool, string>)OnLoginCallback);
        }

        void OnLoginCallback(bool IsLoggedIn, string strMsg)
        {
            if (IsLoggedIn)
            {
                // Success reuses the play path, so entering the game still depends on PlayerData's
                // login state.
                OnPlayClick();
            }
            else
            {
                UIMgr.Get(UUID.PopupTips).Call("PopupTips", "Facebook Login failed:" + strMsg);
            }
        }
    }
}
