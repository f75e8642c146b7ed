/*
 * Runs the in-level screen. It wires the pause and booster buttons, sizes the board around an
 * optional banner ad, and turns string-keyed Call messages from game code into six nested popups
 * (pause, fail, win, save-me, add-sword, skip) and into effects such as flying reward stars and a
 * screen-snapshot slide. InitView assigns view before it builds the popups, because each popup
 * constructor looks up its widgets through that view. Every popup hides its container on Reset,
 * drops its "win" root in from high above with a bounce on Show, and slides it back up on Close.
 * Popup buttons call back into GameCtrl's OnExitClick, NextLevel and Replay. The back-key handler
 * and item-update listener registered in InitView are removed again in OnClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine.Events;
using DG.Tweening;
using GameCore;
using GameCore.UGUI;

namespace GameLogic
{
    /// <summary>
    /// Controller for the level UI. Game state, player data, ads and analytics are reached through
    /// singletons and SdkMgr rather than stored here; only the view, the model, the popups and the
    /// booster wrappers are kept as fields.
    /// </summary>
    class GameCtrl : UIController
    {
        UIPausePopup pausePopup;
        UIFailPopup failPopup;
        UIWinPopup winPopup;
        UISaveMePopup savePopup;
        UIAddHpPopup addHpPopup;
        UISkipPopup skipPopup;
        /// <summary>
        /// One wrapper per booster button, built in InitView with the same length as
        /// view.btnBooster, so index i in both arrays refers to the same button.
        /// </summary>
        BoosterItem[] boosterItems;

        public GameView view { get; private set; }
        public GameModel model { get; private set; }

        /// <summary>
        /// Keeps a typed GameModel reference next to the base model; it is null if the model passed
        /// in is not a GameModel.
        /// </summary>
        public override void SetModel(UIModel m)
        {
            base.SetModel(m);
            model = baseModel as GameModel;
        }

        /// <summary>
        /// Sets up the screen once: it assigns the typed view, builds every popup, attaches button
        /// listeners, lays out the board, registers the back key and the item-update event, and
        /// then asks the ad SDK for a banner.
        /// </summary>
        public override void InitView()
        {
            base.InitView();
            // This must come before the popups are built, since their constructors call
            // uiCtrl.view.Get and would fail with a null view.
            view = (GameView)this.baseView;
            pausePopup = new UIPausePopup (this);
            failPopup = new UIFailPopup(this);
            winPopup = new UIWinPopup(this);
            savePopup = new UISaveMePopup(this);
            addHpPopup = new UIAddHpPopup(this);
            skipPopup = new UISkipPopup(this);

            (view.btnPause).onClick.AddListener(OnPauseClick);
            for (var i = 0; i < view.btnBooster.Length; i++)
            {
                // A per-iteration copy is captured because a C# for-loop variable is shared by all
                // iterations. Without it, every lambda would see i equal to Length when clicked
                // and index out of range.
                int idx = i;
                view.btnBooster[i].onClick.AddListener(() => { OnBoosterClick(idx); });
            }

            boosterItems = new BoosterItem[view.btnBooster.Length];
            for (var i = 0; i < view.btnBooster.Length; i++)
            {
                // Button i is bound to item ID 2001 + i, so button 0 is item 2001 and button 3 is
                // item 2004. These IDs select the booster type in BoosterItem.Use.
                boosterItems[i] = (new BoosterItem(2001 + i, view.btnBooster[i]));
            }

            // Lays out the board for the current banner state. If the banner loads later, the
            // "OnBannerAdLoaded" message runs SetBoardView again.
            SetBoardView();
            // Registered here and removed in OnClose with the same sort key, so the back key
            // reaches OnKeyCodeBack only while this screen is open.
            CSingleton<EscKeyHandlerMgr>.Instance.RegisterBackupKey(OnKeyCodeBack, enumEscKeyHandlerSort.enumEscKeyHandlerSort_Game);
            CSingleton<EventRouter>.Instance.AddEventHandler(EventID.ON_ITEM_UPDATE, OnItemUpdate);
            UpdateUI();
            SdkMgr.Get(SdkID.Admob).SendMessage("RequestBanner");
        }

        /// <summary>
        /// Refreshes every booster count label; it runs after InitView and whenever ON_ITEM_UPDATE
        /// fires.
        /// </summary>
        void UpdateUI()
        {
            for (var i = 0; i < view.btnBooster.Length; i++)
            {
                boosterItems[i].RefreshUI();
            }
        }

        void OnItemUpdate()
        {
            UpdateUI();
        }

        /// <summary>
        /// Undoes the two registrations made in InitView before the base close runs, so neither
        /// callback fires after the screen is gone.
        /// </summary>
        public override void OnClose()
        {
            CSingleton<EscKeyHandlerMgr>.Instance.UnRegisterBackupKey(enumEscKeyHandlerSort.enumEscKeyHandlerSort_Game);
            CSingleton<EventRouter>.Instance.RemoveEventHandler(EventID.ON_ITEM_UPDATE, OnItemUpdate);
            base.OnClose();
        }

        /// <summary>
        /// Handles the back key by trying a fixed priority. A paused game swallows the key; next
        /// come the pause, fail, win, save-me, add-sword and skip popups in that order, and only
        /// the first visible one reacts. After that, a running game is paused. The method returns
        /// false only when no popup is shown and the game is not in play.
        /// </summary>
        bool OnKeyCodeBack()
        {
            // While the game is already paused the key is consumed but nothing else happens.
            if (Singleton<GameLogicMgr>.Instance.game.IsPaused())
            {
                return true;
            }

            if (pausePopup.isShow)
            {
                pausePopup.Close();
                return true;
            }
            // On the fail popup, back both closes it and leaves the level, as the popup's exit
            // button does.
            if (failPopup.isShow)
            {
                failPopup.Close();
                OnExitClick();
                return true;
            }
            // On the win popup, back leaves the level without closing the popup first.
            if (winPopup.isShow)
            {
                OnExitClick();
                return true;
            }
            // Routes through the popup's own exit path, which closes it and then breaks the sword.
            if (savePopup.isShow)
            {
                savePopup.OnExitClick();
                return true;
            }
            if (addHpPopup.isShow)
            {
                addHpPopup.Close();
                return true;
            }
            if (skipPopup.isShow)
            {
                skipPopup.Close();
                return true;
            }

            if (Singleton<GameLogicMgr>.Instance.game.IsGaming())
            {
                // On screens at least twice as tall as they are wide the key is consumed without
                // pausing. For example, 2340x1080 gives 2.17 and returns here, while 1920x1080
                // gives 1.78 and pauses.
                if ((float)Screen.height / (float)Screen.width >= 2f)
                {
                    return true;
                }
                Singleton<GameLogicMgr>.Instance.game.Pause();
                pausePopup.Show();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the board and bottom mask heights from the scaled reference height and whether a
        /// banner is present. It does nothing if the view or its form is missing.
        /// </summary>
        void SetBoardView()
        {
            if (view == null || view.uiform == null)
            {
                return;
            }

            // Reference resolution multiplied by the form scale; only its y is used below.
            var referenceResolution = view.uiform.GetScale() * view.uiform.m_referenceResolution;
            var isBanner = SdkMgr.Get(SdkID.Admob).Call<bool>("HasBannerAd");
            

            // With a banner, 110 units at the bottom go to the mask. With a scaled height of 1920
            // the board becomes 1810 and the mask 110; without a banner they become 1910 and 0.
            if (isBanner)
            {
                var height = 110f;
                var rectTransform = view.board;
                var sizeDelta = rectTransform.sizeDelta;
                sizeDelta.y = referenceResolution.y - height;
                rectTransform.sizeDelta = sizeDelta;

                rectTransform = view.bottomMask;
                sizeDelta = rectTransform.sizeDelta;
                sizeDelta.y = height;
                rectTransform.sizeDelta = sizeDelta;
            }
            else
            {
                var rectTransform = view.board;
                var sizeDelta = rectTransform.sizeDelta;
                sizeDelta.y = referenceResolution.y - 10;
                rectTransform.sizeDelta = sizeDelta;

                rectTransform = view.bottomMask;
                sizeDelta = rectTransform.sizeDelta;
                sizeDelta.y = 0;
                rectTransform.sizeDelta = sizeDelta;
            }
        }

        /// <summary>
        /// Leaves the level for the map. The daily relive counter is cleared here, so the save-me
        /// diamond price in UISaveMePopup starts from 10 again on the next level played.
        /// </summary>
        public void OnExitClick()
        {
            Singleton<GameLogicMgr>.Instance.game.ExitGame();
            
            Singleton<GameStateMgr>.Instance.GotoState(MapState.StateName);
            CSingleton<PlayerData>.Instance.data.dailyData.currentRelive = 0;
            SdkMgr.Get(SdkID.Admob).SendMessage("ShowInterstitial");
        }

        /// <summary>
        /// Same pause path as the back key, but without the aspect-ratio check, so the pause button
        /// works on tall screens too.
        /// </summary>
        void OnPauseClick()
        {
            if (Singleton<GameLogicMgr>.Instance.game.IsPaused())
            {
                return;
            }
            if (Singleton<GameLogicMgr>.Instance.game.IsGaming())
            {
                Singleton<GameLogicMgr>.Instance.game.Pause();
                pausePopup.Show();
                return;
            }
        }

        /// <summary>
        /// Message entry point used by game code. Each key casts its args to fixed types, so a
        /// missing argument or a wrong type throws. Unknown keys are ignored.
        /// </summary>
        public override void Call(string msgKey, params object[] args)
        {
            switch (msgKey)
            {
                case "StageBar_Init": StageBar_Init((CLevelItem)args[0], (int)args[1]); break;
                case "Pause": OnPauseClick(); break;
                // Win and fail both save player data and report the level ID to AppsFlyer before
                // showing their popup.
                case "PopupWinWindows":
                    CSingleton<PlayerData>.Instance.Save();
                    SdkMgr.Get(SdkID.AppsFlyer).SendMessage("af_level_achieved", model.lvCfg.levelID);
                    winPopup.Show();
                    break;
                case "PopupFailWindows":
                    CSingleton<PlayerData>.Instance.Save();
                    SdkMgr.Get(SdkID.AppsFlyer).SendMessage("af_level_failed", model.lvCfg.levelID);
                    failPopup.Show();
                    break;
                case "SetSwordCount": SetSwordCount((bool)args[0]); break;
                case "InitWithStarScores": InitWithStarScores(); break;
                // Saves before resetting the popups and the reward-star row.
                case "ResetLevel": CSingleton<PlayerData>.Instance.Save(); ResetLevel(); break;
                case "OnSaveMe": CSingleton<PlayerData>.Instance.Save(); savePopup.Show(); break;
                case "OnShowExtraSwordBuyPopup": addHpPopup.Show(); break;
                case "Update_Reward_Star": OnRewardStar((int)args[0], (Vector3)args[1]); break;
                case "Shield_Use_Animation": PlayShieldUseAnimation(); break;
                case "PlayStageRefreshAnim": PlayStageRefreshAnim((Action)args[0]); break;
                // Runs the board layout again once the banner exists, because the first layout in
                // InitView may have run before it loaded.
                case "OnBannerAdLoaded": SetBoardView(); break;
                case "AddSaveMeNm": model.AddSaveMeCount(); break;
            }
        }

        /// <summary>
        /// Typed queries. Results go through object because a concrete value cannot be cast
        /// straight to a generic T; a T that does not match throws InvalidCastException. Unknown
        /// keys fall through to the base controller.
        /// </summary>
        public override T Call<T>(string msgKey, params object[] args)
        {
            switch (msgKey)
            {
                case "getSliceBar": return (T)(object)GameController.active.bambooBar.bar;
                case "CanUseAds": return (T)(object)model.CanUseAds();
                case "GetSaveMeNm": return (T)(object)model.GetSaveMeCount();
            }
            return base.Call<T>(msgKey);
        }

        /// <summary>
        /// Stores the level config in the model, then clears popups and reward stars for the new
        /// level.
        /// </summary>
        void StageBar_Init(CLevelItem lvCfg, int currentStage)
        {
            model.SetCfg(lvCfg);
            ResetLevel();
        }

        
        /// <summary>
        /// idx comes from the copy captured in InitView, so it matches the booster button that was
        /// clicked.
        /// </summary>
        void OnBoosterClick(int idx)
        {
            boosterItems[idx].Use();
        }

        /// <summary>
        /// Updates the sword counter, either at once or after a 1.5 s effect.
        /// </summary>
        void SetSwordCount(bool withAnimation)
        {
            if(withAnimation)
            {
                var fxAsset = Singleton<GameLogicMgr>.Instance.res.beakenHeartAsset;

                var objFx = fxAsset.Instantiate();
                var tranFx = objFx.transform;

                // The effect is parented under the head item with worldPositionStays false, so the
                // local position that follows is relative to that item, 140 units above it.
                tranFx.SetParent(view.Get<RectTransform>("@Item_Head", false), false);
                tranFx.localPosition = new Vector3(0, 140, 0);

                // Runs once after 1500 ms. The Unity null check also catches an effect that was
                // already destroyed, and the label is updated only when the effect is removed, so
                // the count changes as the effect ends.
                CSingleton<CTimerManager>.Instance.AddTimer(1500, 1, (_) =>
                {
                    if (objFx == null)
                        return;
                    MonoBehaviour.Destroy(objFx);
                    var num = view.Get<Text>("@Hear_Num", false);
                    num.text = Singleton<GameLogicMgr>.Instance.game.active.swordCount + "";
                });
            }else
            {                
                var num = view.Get<Text>("@Hear_Num", false);
                num.text = Singleton<GameLogicMgr>.Instance.game.active.swordCount + "";
            }
        }

        void InitWithStarScores()
        {
        }

        /// <summary>
        /// Pins both anchors to one point at horizontal fraction f and vertical middle; f = 0.5
        /// centres the element on its parent.
        /// </summary>
        void SetScoreStar(string ui, float f)
        {
            var rect = view.Get<RectTransform>(ui, false);
            rect.anchorMin = new Vector2(f, 0.5f);
            rect.anchorMax = new Vector2(f, 0.5f);
        }
        /// <summary>
        /// Returns every popup to hidden without animation and rebuilds the reward-star row for the
        /// current level.
        /// </summary>
        void ResetLevel()
        {
            pausePopup.Reset();
            failPopup.Reset();
            winPopup.Reset();
            savePopup.Reset();
            addHpPopup.Reset();
            skipPopup.Reset();

            // Only the first scoreStarNum toggles are shown, all unchecked. With 2 and three
            // toggles, [0] and [1] are visible and [2] is hidden. OnRewardStar relies on this
            // layout.
            int num = GameController.active.starCtrl.scoreStarNum;
            for (int i=0;i<view.reward_stars.Length;i++)
            {
                Toggle t= view.reward_stars[i];
                t.isOn=false;
                Utility.CustomSetActive(t.gameObject, (i<num));
            }
        }

        /// <summary>
        /// Moves the map selection forward one level, rolls over into the next chapter when the
        /// current one runs out, and shows a message box when no chapter follows.
        /// </summary>
        public void NextLevel()
        {
            SdkMgr.Get(SdkID.Admob).SendMessage("AddPlayCount");
            // The game is resumed before the next level loads, which matters when this is reached
            // from the paused pause popup.
            Singleton<GameLogicMgr>.Instance.game.Resume(true);
            var mapModel = ((MapCtrl)UIMgr.Get(UUID.Map)).model;
            var chapterDict = mapModel.GetLevelsData();
            var currentIndex = mapModel.curSelectLvIdx;
            var curChapterList = chapterDict[mapModel.curSelectChapter];
            // Example: in a chapter of 10 levels at index 9, the index becomes 10, fails the bound
            // check and moves on to the next chapter at index 0.
            currentIndex++;
            if (currentIndex < curChapterList.Count)
            {
                mapModel.curSelectLvIdx = currentIndex;
                Singleton<GameLogicMgr>.Instance.PlayNextLevel(mapModel.curSelectLvData);
            }
            else
            {
                int nextChapter = mapModel.curSelectChapter + 1;
                if (chapterDict.ContainsKey(nextChapter))
                {
                    var game = Singleton<GameLogicMgr>.Instance.game;
                    mapModel.curSelectChapter = nextChapter;
                    mapModel.curSelectLvIdx = 0;
                    // The background object is destroyed only when the chapter changes, and
                    // shapeMats is cleared only if there was a background to destroy.
                    if (game.bgObj != null) {
                        UnityEngine.Object.Destroy(game.bgObj);
                        if(game.shapeMats != null) {
                            game.shapeMats = null;
                        }
                    }
                    Singleton<GameLogicMgr>.Instance.PlayNextLevel(mapModel.curSelectLvData);
                }
                else
                {
                    // When no chapter follows, the message box's action is OnExitClick, which
                    // returns to the map.
                    UIMgr.Get(UUID.PopupTips).Call("ShowMessageBox",  Singleton<TextManager>.Instance.GetText("10063"), Singleton<TextManager>.Instance.GetText("10052"),  (Action)(() => { OnExitClick(); }));
                }
            }
        }

        /// <summary>
        /// Flies a star from pos to its slot in the reward row, then lights the slot with an
        /// effect.
        /// </summary>
        void OnRewardStar(int num, Vector3 pos)
         {
             // Shifts num into the visible part of the row built by ResetLevel. With scoreStarNum
             // 2, correct is 1 and num 3 becomes 2, which picks reward_stars[1], the last visible
             // slot. num must exceed 3 - scoreStarNum or the index goes negative.
             var correct = 3 - GameController.active.starCtrl.scoreStarNum;
             num -= correct;
             var perfab = view.starScorePfb;
             // The copy is parented beside the prefab with worldPositionStays false, and only
             // after that is its world position set to pos.
             var starImg = GameObject.Instantiate(perfab.gameObject);
             Utility.CustomSetActive(starImg, true);

             var rect = starImg.transform;
             rect.SetParent(perfab.parent, false);
             rect.position = pos;
             Toggle target = view.reward_stars[num-1];

             // A 0.75 s move to the slot. On arrival the flying star is destroyed, a sound plays
             // and a sparkle is spawned; 750 ms later the toggle is checked and the sparkle
             // removed.
             DG.Tweening.Tweener tweener= rect.DOMove(target.transform.position, 0.75f)
                 .OnComplete(() =>
             {
                if (starImg == null)
                    return;
                MonoBehaviour.Destroy(starImg);
                SoundManager.Instance.Play("fx_sf_starin", 1f);

                 var go = EffectTools.new2DEffect("xing_dianliang");
                 var goTiger = go;
                 goTiger.position = target.transform.position;
                 CSingleton<CTimerManager>.Instance.AddTimer(750, 1, (_) =>
                 {
                     // A sparkle that was already destroyed compares equal to null under Unity's
                     // overload, so the toggle is left alone.
                     if (goTiger == null)
                         return;
                     target.isOn = true;
                     GameObject.Destroy(goTiger.gameObject);
                 });
             });
             // Tags the tween with the game tween ID, so DOTween calls that act on that ID also
             // reach it.
             tweener.SetId(miraTo.Config.tweenIdGame);
             tweener.Play();
         }

        /// <summary>
        /// Plays the shield-break sound and effect, and removes the effect after 1100 ms unless it
        /// is already gone.
        /// </summary>
        protected void PlayShieldUseAnimation()
        {
            SoundManager.Instance.Play("fx_shield_break", 1);
            var t = EffectTools.new2DEffect("hudun");

            CSingleton<CTimerManager>.Instance.AddTimer(1100, 1, (_) =>
            {
                if (t == null)
                    return;
                GameObject.Destroy(t.gameObject);
            });
        }

        /// <summary>
        /// Freezes the current frame into view.transition and slides it off to the left, running
        /// action once it is out of sight.
        /// </summary>
        void PlayStageRefreshAnim(Action action)
        {
            var width = Screen.width;
            var height = Screen.height;

            // Each call makes a new screen-sized texture and assigns it to the transition image.
            var texture = this.Snapshoot(width, height);
            view.transition.texture = texture;

            Utility.CustomSetActive(view.transition.gameObject, true);

            var rect = view.transition.rectTransform;
            // Starts at the centre so the old frame covers the screen exactly.
            rect.anchoredPosition = Vector2.zero;
            var scale = view.uiform.GetScale();
            // The target is one reference width plus 10 units to the left, just past the edge.
            // SetUpdate(true) runs the tween on unscaled time, so it still plays if Time.timeScale
            // is zero.
            rect.DOLocalMoveX(-view.uiform.m_referenceResolution.x - 10f, 1.75f)
                 .SetEase(Ease.InOutExpo)
                 .OnComplete(() => {
                     Utility.CustomSetActive(view.transition.gameObject, false);

                     if(action != null)
                        action();
                 })
                 .SetUpdate(true)
                 .Play();
        }

        /// <summary>
        /// Renders both game cameras into one temporary render texture and copies the result into a
        /// new ARGB32 texture without mipmaps.
        /// </summary>
        public Texture2D Snapshoot(int w, int h)
        {
            var rt = RenderTexture.GetTemporary(w, h, 24);
            var t2d = new Texture2D(w, h, TextureFormat.ARGB32, false);
            // The perspective camera renders first and the orthographic one second into the same
            // render texture. The second ReadPixels overwrites the first, so the texture holds the
            // render texture's contents after both passes.
            CaptureCamera(GameController.cameraPerspective, rt, t2d);
            CaptureCamera(GameController.cameraOrthographic, rt, t2d);

            // The temporary texture is released only after the pixels have been copied out of it.
            RenderTexture.ReleaseTemporary(rt);
            return t2d;
        }

        /// <summary>
        /// Renders one camera into temporary and reads it back into texture2D, restoring both the
        /// camera's target and the active render texture afterwards.
        /// </summary>
        private void CaptureCamera(Camera camera, RenderTexture temporary, Texture2D texture2D)
        {
            // Saves the camera's own target so it can be restored right after the forced render.
            RenderTexture targetTexture = camera.targetTexture;
            camera.targetTexture = temporary;
            camera.Render();
            camera.targetTexture = targetTexture;
            // The same local variable is reused to hold the previously active render texture while
            // temporary is made active.
            targetTexture = RenderTexture.active;
            RenderTexture.active = temporary;
            // ReadPixels reads from RenderTexture.active, hence the swap just above; Apply uploads
            // the copied pixels to the GPU.
            texture2D.ReadPixels(new Rect(0, 0, texture2D.width, texture2D.height), 0, 0);
            texture2D.Apply();
            RenderTexture.active = targetTexture;
        }

        /// <summary>
        /// Called by the save-me popup after a successful rewarded video; the count is what
        /// model.CanUseAds is later asked about.
        /// </summary>
        void AddUseAdsCount()
        {
            this.model.AddUseAdsCount();
        }

        /// <summary>
        /// Restarts the level only while item 1001 has a positive count. Otherwise it shows a
        /// message; energy buying lives on the map, so it opens only while the map is open and the
        /// count is below its maximum.
        /// </summary>
        void Replay()
        {
            // It only checks the count; no item is spent in this method.
            var needUseItem = CSingleton<PlayerData>.Instance.GetItemById(1001);
            int currentCount = needUseItem.num;
            if (currentCount > 0)
            {
                SdkMgr.Get(SdkID.Admob).SendMessage("ShowInterstitial");
                // The level is reset before StartGame is called, so the restarted run begins from
                // the reset state.
                Singleton<GameLogicMgr>.Instance.game.ResetLevel();
                Singleton<GameLogicMgr>.Instance.game.StartGame();
            }
            else
            {
                UIMgr.Get(UUID.PopupTips).Call("PopupTips", "Energy is not enough!");
                ItemData energyData = CSingleton<PlayerData>.Instance.GetItemById(1001);
                if (energyData.num < energyData.maxNum && UIMgr.Get(UUID.Map).isOpen)
                {
                    UIMgr.Get(UUID.Map).Call("BuyEnergy");
                }
            }
        }

        #region UIPausePopup
        /// <summary>
        /// Pause menu: resume, close, exit, skip, and sound and music toggles. Closing it resumes
        /// the game.
        /// </summary>
        class UIPausePopup : UIPopup
        {
            public RectTransform container;
            public RectTransform root;
            public CUIButton btnResume;
            public CUIButton btnExit;
            public CUIButton btnClose;
            public Toggle btnMusic;
            public Toggle btnSounds;
            public CUIButton btnSkip;
            /// <summary>
            /// Starts false and is set true by the first Show or Close, then never cleared. It
            /// makes the toggle callbacks skip writes only during the first Show.
            /// </summary>
            bool isPausePopup;
            GameCtrl uiCtrl;
            Vector2 originPos;
            /// <summary>
            /// Hides at once without a tween and clears isShow. ResetLevel uses it, as do the other
            /// popups' Reset methods.
            /// </summary>
            public void Reset()
            {
                Utility.CustomSetActive(container.gameObject, false);
                isShow = false;
            }
            public UIPausePopup(GameCtrl uiCtrl)
            {
                this.uiCtrl = uiCtrl;
                this.container = uiCtrl.view.Get<RectTransform>("@Popup_Pause", false);
                Utility.CustomSetActive(this.container.gameObject, false);
                // Every popup's sliding panel is the child named "win" under its container.
                this.root = this.container.Find("win").transform as RectTransform;

                btnResume = this.root.Find("BtnResume").GetComponent<CUIButton>();
                btnExit = this.root.Find("BtnExit").GetComponent<CUIButton>();
                btnClose = this.root.Find("BtnClose").GetComponent<CUIButton>();
                btnSkip = this.root.Find("BtnSkip").GetComponent<CUIButton>();
                btnResume.onClick.AddListener(OnCloseClick);
                btnExit.onClick.AddListener(uiCtrl.OnExitClick);
                btnClose.onClick.AddListener(OnCloseClick);
                btnSkip.onClick.AddListener(OnSkipClick);

                btnSounds = this.root.Find("Sounds").GetComponent<Toggle>();
                btnMusic = this.root.Find("Music").GetComponent<Toggle>();
                btnSounds.onValueChanged.AddListener(OnSoundsChange);
                btnMusic.onValueChanged.AddListener(OnMusicChange);
                // Stores the layout position as the target each Show tween returns to.
                originPos = root.anchoredPosition;
            }

            /// <summary>
            /// Slides the panel up and resumes the game only when the slide ends. SetUpdate(true)
            /// lets the slide run while the game is paused.
            /// </summary>
            public override void Close(Action callback = null)
            {
                var scale = uiCtrl.view.uiform.GetScale();
                isPausePopup = true;
                var tweener = root.DOLocalMoveY(2000 * scale.y, 0.6f)
                       .SetEase(Ease.OutBack)
                       .OnComplete(() =>
                       {
                           Utility.CustomSetActive(container.gameObject, false);
                           
                           Singleton<GameLogicMgr>.Instance.game.Resume(true);
                           callback?.Invoke();
                       })
                       .SetUpdate(true)
                       .Play();

                // Null goes to the base, so the caller's callback runs only from the tween's
                // completion, after the resume.
                base.Close(null);
            }
            /// <summary>
            /// Places the panel above the screen, syncs the toggles with the stored settings, and
            /// bounces the panel into place on unscaled time.
            /// </summary>
            public override void Show(Action callback = null)
            {
                var scale = uiCtrl.view.uiform.GetScale();
                var localPos = root.localPosition;
                localPos.y = 1900 * scale.y;
                root.localPosition = localPos;
                // The toggles are inverted: on means disabled. Setting isOn raises onValueChanged,
                // which writes the same value back, or does nothing on the first Show because
                // isPausePopup is still false.
                btnSounds.isOn = !CSingleton<GameDataMgr>.Instance.isSoundEnabled;
                btnMusic.isOn = !CSingleton<GameDataMgr>.Instance.isMusicEnabled;

                Utility.CustomSetActive(container.gameObject, true);
                var tweener = root.DOLocalMoveY(originPos.y, 0.6f)
                       .SetEase(Ease.OutBounce)
                       .SetUpdate(true)
                       .Play();
                isPausePopup = true;
                base.Show(null);
            }

            void OnCloseClick()
            {
                Close();
            }

            /// <summary>
            /// Writes the inverse of the toggle to the stored sound setting; OnMusicChange does the
            /// same for music.
            /// </summary>
            void OnSoundsChange(bool isOn)
            {
                if (!isPausePopup)
                {
                    return;
                }
                CSingleton<GameDataMgr>.Instance.isSoundEnabled = !isOn;
            }

            void OnMusicChange(bool isOn)
            {
                if (!isPausePopup)
                {
                    return;
                }
                CSingleton<GameDataMgr>.Instance.isMusicEnabled = !isOn;
            }

            /// <summary>
            /// A level already passed moves on directly; otherwise the skip popup opens, and its
            /// tweens also run on unscaled time.
            /// </summary>
            void OnSkipClick()
            {
                if (CSingleton<PlayerData>.Instance.data.GetLvDataByID(Singleton<GameLogicMgr>.Instance.curLvData.levelID).isPass)
                {
                    uiCtrl.NextLevel();
                }
                else
                {
                    uiCtrl.skipPopup.Show();
                }
            }
        }
        #endregion

        #region UIFailPopup
        /// <summary>
        /// Shown when a level fails. It offers retry, skip and exit, shows the best combo, and
        /// plays an energy effect once it has landed.
        /// </summary>
        class UIFailPopup : UIPopup
        {
            bool isPausePopup;
            GameCtrl uiCtrl;
            Vector2 originPos;
            Text txtTitle;
            Text txtMaxCombo;
            public RectTransform container;
            public RectTransform root;
            CUIButton btnSkip;
            CUIButton btnRetry;
            CUIButton btnExit;
            CUIButton btnClose;

            Transform fxRoot;

            /// <summary>
            /// Hidden on every Show and revealed when the energy particle finishes, so each showing
            /// replays the reveal.
            /// </summary>
            GameObject imgEnergy;


            public void Reset()
            {
                Utility.CustomSetActive(container.gameObject, false);
                isShow = false;
            }

            /// <summary>
            /// The exit and close buttons both leave the level through OnExitClick.
            /// </summary>
            public UIFailPopup(GameCtrl uiCtrl)
            {
                this.uiCtrl = uiCtrl;
                this.container = uiCtrl.view.Get<RectTransform>("@Popup_Fail", false);
                Utility.CustomSetActive(this.container.gameObject, false);
                this.root = this.container.Find("win").transform as RectTransform;

                btnSkip = this.root.Find("BtnSkip").GetComponent<CUIButton>();
                btnRetry = this.root.Find("BtnRetry").GetComponent<CUIButton>();
                btnExit = this.root.Find("BtnExit").GetComponent<CUIButton>();
                btnClose = this.root.Find("BtnClose").GetComponent<CUIButton>();
                imgEnergy = this.root.Find("imgEnergy").gameObject;
                fxRoot = this.root.Find("fx");
                btnExit.onClick.AddListener(uiCtrl.OnExitClick);
                btnClose.onClick.AddListener(uiCtrl.OnExitClick);
                btnRetry.onClick.AddListener(OnRetryClick);
                btnSkip.onClick.AddListener(OnSkipClick);
                originPos = root.anchoredPosition;
                txtTitle = root.Find("WinTitle").GetComponent<Text>();
                txtMaxCombo = root.Find("Panel_Reward_Combo/txtMaxCombo").GetComponent<Text>();
            }

            /// <summary>
            /// Slides up on scaled time and hides the container when done; the callback runs after
            /// hiding.
            /// </summary>
            public override void Close(Action callback = null)
            {
                var scale = uiCtrl.view.uiform.GetScale();
                var tweener = root.DOLocalMoveY(2600 * scale.y, 0.6f)
                     .SetEase(Ease.Linear)
                     .OnComplete(() =>
                     {
                         Utility.CustomSetActive(container.gameObject, false);
                         callback?.Invoke();
                     })
                     .Play();

                base.Close(null);
            }

            public override void Show(Action callback = null)
            {
                var scale = uiCtrl.view.uiform.GetScale();
                // Placed 2000 scaled units up, then bounced back to the stored layout y; OnShow
                // runs after the landing.
                root.anchoredPosition = new Vector2(0, 2000 * scale.y);

                Utility.CustomSetActive(container.gameObject, true);
                var tweener = root.DOLocalMoveY(originPos.y, 0.6f)
                       .SetEase(Ease.OutBounce)
                       .OnComplete(() => { OnShow(); })
                       .Play();

                var starNum = Singleton<GameLogicMgr>.Instance.game.scoreKeeper.numStars;

                txtMaxCombo.text = Combo.Instance.MaxCombo + "";
                Utility.CustomSetActive(imgEnergy, false);
                base.Show(null);
            }

            /// <summary>
            /// Spawns the energy particle under fxRoot, gives it a UIDepth order reset, and reveals
            /// imgEnergy when the ParticleDestroyer with a 0.5 s lifetime completes.
            /// </summary>
            void OnShow()
            {
                var go = GameObject.Instantiate(Singleton<GameLogicMgr>.Instance.res.GetPrefab("fx_energy"));
                go.transform.SetParent(fxRoot, false);
                var un = go.AddComponent<UIDepth>();
                un.ResetOrder();          

                var element = go.AddComponent<ParticleDestroyer>();
                element.lifetime = 0.5f;
                element.Run(() =>
                {
                    Utility.CustomSetActive(imgEnergy, true);
                });
            }

            /// <summary>
            /// The combo is cleared before Replay, so a restarted level starts a fresh max combo.
            /// The win popup does the same.
            /// </summary>
            void OnRetryClick()
            {
                Combo.Instance.Clear();
                uiCtrl.Replay();
            }

            void OnSkipClick()
            {
                if(CSingleton<PlayerData>.Instance.data.GetLvDataByID(Singleton<GameLogicMgr>.Instance.curLvData.levelID).isPass)
                {
                    uiCtrl.NextLevel();
                }else
                {
                    uiCtrl.skipPopup.Show();
                }
            }
        }
        #endregion

        #region UIWin
        /// <summary>
        /// Shown when a level is won. It animates up to three stars one after another, shows reward
        /// and combo, saves level progress and offers next, retry and close.
        /// </summary>
        class UIWinPopup : UIPopup
        {
            public RectTransform container;
            public RectTransform root;
            public CUIButton btnClose;
            public CUIButton btnRetry;
            public CUIButton btnNext;
            bool isPausePopup;
            GameCtrl uiCtrl;

            private Vector2 originPos;
            private Text txtTitle;

            private GameObject[] starsAnim = new GameObject[3];
            private Toggle[] winStars = new Toggle[3];

            public void Reset()
            {
                Utility.CustomSetActive(container.gameObject, false);
                isShow = false;
            }

            public UIWinPopup(GameCtrl uiCtrl)
            {
                this.uiCtrl = uiCtrl;
                this.container = uiCtrl.view.Get<RectTransform>("@Popup_Win", false);
                Utility.CustomSetActive(this.container.gameObject, false);
                this.root = this.container.Find("win").transform as RectTransform;

                btnClose = this.root.Find("BtnClose").GetComponent<CUIButton>();
                btnRetry = this.root.Find("BtnRetry").GetComponent<CUIButton>();
                btnNext = this.root.Find("BtnNext").GetComponent<CUIButton>();

                btnClose.onClick.AddListener(uiCtrl.OnExitClick);
                btnRetry.onClick.AddListener(OnRetryClick);
                btnNext.onClick.AddListener(OnNextClick);
                originPos = root.anchoredPosition;

                for (int i=1;i<=3;i++) {
                    winStars[i - 1] = uiCtrl.view.Get<Toggle>("@win_star_0" + i, false);
                }
                starsAnim[0] = uiCtrl.view.Get("@xing_da1", false).gameObject;
                starsAnim[1] = uiCtrl.view.Get("@xing_da2", false).gameObject;
                starsAnim[2] = uiCtrl.view.Get("@xing_da3", false).gameObject;

                txtTitle = root.Find("WinTitle").GetComponent<Text>();
            }

            public override void Close(Action callback = null)
            {
                // Returns without animating if the form is gone, so Close can run during teardown
                // without touching the scale.
                if (uiCtrl.view.uiform == null)
                {
                    return;
                }
                var scale = uiCtrl.view.uiform.GetScale();
                var tweener = root.DOLocalMoveY(2600 * scale.y, 0.6f)
                      .SetEase(Ease.Linear)
                      .OnComplete(() =>
                      {
                          Utility.CustomSetActive(container.gameObject, false);
                          callback?.Invoke();
                      })
                      .Play();

                base.Close(null);
            }

            /// <summary>
            /// Clears all stars and hides the bursts first, so nothing is left over from the last
            /// win before the panel drops in.
            /// </summary>
            public override void Show(Action callback = null)
            {
                var scale = uiCtrl.view.uiform.GetScale();

                for (int i=0;i<winStars.Length;i++)
                {
                    winStars[i].isOn = false;
                    Utility.CustomSetActive(starsAnim[i], false);
                }
                root.anchoredPosition = new Vector2(0, 2000 * scale.y);

                Utility.CustomSetActive(container.gameObject, true);
                var tweener = root.DOLocalMoveY(originPos.y, 0.6f)
                       .SetEase(Ease.OutBounce)
                       .OnComplete(() =>
                       {
                           // The star sequence runs as a coroutine on the active GameController,
                           // started only after the panel has landed.
                           GameController.active.StartCoroutine(OnWinShow());
                          
                       })
                       .Play();
                base.Show(null);
            }

            /// <summary>
            /// Marks the selected level as passed and keeps its best star count, so replaying with
            /// fewer stars does not lower it.
            /// </summary>
            void SaveLevelData()
            {
                var mapModel = ((MapCtrl)UIMgr.Get(UUID.Map)).model;
                LevelData levelData = CSingleton<PlayerData>.Instance.data.GetLvDataByID(mapModel.curSelectLvData.levelID);
                if(!levelData.isPass)
                {
                    levelData.isPass = true;
                }
                levelData.maxStar = Mathf.Max(levelData.maxStar, Singleton<GameLogicMgr>.Instance.game.scoreKeeper.numStars);
                CSingleton<PlayerData>.Instance.Save();
            }

            void OnRetryClick()
            {
                Combo.Instance.Clear();
                uiCtrl.Replay();
            }

            /// <summary>
            /// Needs a positive count of item 1001 to continue, the same check Replay makes. It
            /// closes the popup before loading the next level.
            /// </summary>
            void OnNextClick()
            {
                int currentCount = CSingleton<PlayerData>.Instance.GetItemById(1001).num;
                if (currentCount > 0)
                {
                    Close();
                    uiCtrl.NextLevel();
                }else
                {
                    UIMgr.Get(UUID.PopupTips).Call("PopupTips", "Energy is not enough!");
                    ItemData energyData = CSingleton<PlayerData>.Instance.GetItemById(1001);
                    if (energyData.num < energyData.maxNum && UIMgr.Get(UUID.Map).isOpen)
                    {
                        UIMgr.Get(UUID.Map).Call("BuyEnergy");
                    }
                }
            }

            /// <summary>
            /// Fills in reward and combo, schedules one timer per star and saves level data. With
            /// no yield before the end, the whole body runs when the coroutine starts.
            /// </summary>
            protected IEnumerator OnWinShow()
            {
                NewScoreKeeper scoreKeeper = Singleton<GameLogicMgr>.Instance.game.scoreKeeper;
                int starNum = scoreKeeper.numStars;
                string rwd = scoreKeeper.CalculationReward() + "";
                uiCtrl.view.Get<Text>("@txtCoint", false).text = rwd;
                uiCtrl.view.Get<Text>("@txtMaxCombo", false).text = Combo.Instance.MaxCombo + "";
                
                for (int i=0;i<winStars.Length;i++)
                {
                    // idx, isOn, star and go are declared inside the loop, so each timer closure
                    // keeps its own star's values.
                    int idx = i + 1;
                    bool isOn = i < starNum;
                    var star = winStars[i];
                    var go = starsAnim[i];
                    // The burst's "xing_baozha" child gets order 2 through a UIDepth component,
                    // which is added if missing.
                    var fx = go.transform.Find("xing_baozha");
                    UIDepth ud = fx.gameObject.GetComponent<UIDepth>();
                    if (ud == null)
                    {
                        ud = fx.gameObject.AddComponent<UIDepth>();
                    }
                    ud.order = 2;
                    ud.ResetOrder();
                    // Stars fire at 0, 700 and 1400 ms. With 2 stars earned, bursts and sounds
                    // play at 0 and 700 ms, toggles are set at 1000 and 1700 ms, and star 3 stays
                    // unchecked at 2400 ms.
                    CSingleton<CTimerManager>.Instance.AddTimer(i * 700,1,(_) =>
                    {
                        if (GameController.active == null)
                        {
                            return;
                        }
                        // Skips the star if the game has left the completed state, for example
                        // after a retry during the sequence.
                        if (GameController.active.status != GameStatus.LevelCompleted)
                        {
                            return;
                        }
                        Utility.CustomSetActive(go, isOn);
                        if (isOn)
                        {
                            SoundManager.Instance.Play("Slice_Star"+ idx, 1f);
                            // Shakes the panel for 0.7 s with strength 20, then snaps it back to
                            // anchored (0, 0).
                            root.DOShakeAnchorPos(0.7f, 20f).OnComplete(() =>
                            {
                                root.anchoredPosition = Vector2.zero;
                            }).Play();
                        }
                        // One second after the burst, the toggle takes its final state and the
                        // burst is hidden, whether or not the star was earned.
                        CSingleton<CTimerManager>.Instance.AddTimer(1000, 1, (__) =>
                         {
                             star.isOn = isOn;
                             Utility.CustomSetActive(go, false);
                         });
                    });

                }
                // Runs right after the timers are scheduled, before any star appears, so progress
                // is stored even if the popup is left early.
                SaveLevelData();
                yield break;
            }

            /// <summary>
            /// Null means no shake is running. StartShaking fills it and StopShaking kills and
            /// clears it.
            /// </summary>
            private Holoville.HOTween.Sequence[] tweenSeqs = null;
            /// <summary>
            /// Starts looping HOTween shakes on the view root once; later calls do nothing until
            /// StopShaking.
            /// </summary>
            public void StartShaking(bool fromButtom = true, float delayBetweenAnimation = 1f)
            {
                if (tweenSeqs == null)
                {
                    RectTransform content = uiCtrl.view.root;
                    tweenSeqs = new Holoville.HOTween.Sequence[2];
                    // Only the bottom variant adds a bob: 0.1 up in 0.2 s, back in 0.5 s, then a 1
                    // s pause. Otherwise slot 0 stays null.
                    if (fromButtom)
                    {
                        Vector3 to = content.localPosition;
                        Holoville.HOTween.Tweener tween1 = HOTween.To(content, 0.2f, new TweenParms().Prop("localPosition", new Vector3(to.x, to.y + 0.1f, to.z)).Ease(EaseType.EaseOutQuad));
                        Holoville.HOTween.Tweener tween2 = HOTween.To(content, 0.5f, new TweenParms().Prop("localPosition", to).Ease(EaseType.EaseOutBack));

                        tweenSeqs[0] = new Holoville.HOTween.Sequence();
                        tweenSeqs[0].Append(tween1);
                        tweenSeqs[0].Append(tween2);
                        tweenSeqs[0].AppendInterval(1f);
                        // Loops -1 repeats forever, each time restarting from the first tween.
                        tweenSeqs[0].loops = -1;
                        tweenSeqs[0].loopType = Holoville.HOTween.LoopType.Restart;
                        tweenSeqs[0].Play();
                    }

                    Vector3 localScale = content.localScale;
                    // Squash then restore: the bottom variant goes to 0.9 x, 1.1 y, the other to
                    // 1.1 x, 1.15 y, with z set to 1. The delay then spaces the repeats.
                    Holoville.HOTween.Tweener tween3 = HOTween.To(content, 0.2f, new TweenParms().Prop("localScale", !fromButtom ? new Vector3(localScale.x * 1.1f, localScale.y * 1.15f, 1f) : new Vector3(localScale.x * 0.9f, localScale.y * 1.1f, 1f)).Ease(EaseType.EaseOutQuad));
                    Holoville.HOTween.Tweener tween4 = HOTween.To(content, 0.5f, new TweenParms().Prop("localScale", localScale).Ease(EaseType.EaseOutBack));

                    tweenSeqs[1] = new Holoville.HOTween.Sequence();
                    tweenSeqs[1].Append(tween3);
                    tweenSeqs[1].Append(tween4);
                    tweenSeqs[1].AppendInterval(delayBetweenAnimation);
                    tweenSeqs[1].loops = -1;
                    tweenSeqs[1].loopType = Holoville.HOTween.LoopType.Restart;
                    tweenSeqs[1].Play();
                }
            }

            /// <summary>
            /// Kills both sequences and clears the array so StartShaking can build fresh ones.
            /// </summary>
            public void StopShaking()
            {
                if (tweenSeqs != null)
                {
                    Holoville.HOTween.Sequence[] array = tweenSeqs;
                    foreach (Holoville.HOTween.Sequence sequence in array)
                    {
                        Holoville.HOTween.HOTween.Kill(sequence);
                    }
                    tweenSeqs = null;
                }
            }
        }
        #endregion

        #region UISaveMe
        /// <summary>
        /// Offered when the player can be revived. The revive is paid for with item 1002, at a
        /// price that grows with daily revives, or with a rewarded video; declining breaks the
        /// sword.
        /// </summary>
        class UISaveMePopup : UIPopup
        {
            public RectTransform container;
            public RectTransform root;
            public CUIButton btnClose;
            public CUIButton btnUseDiamonds;
            public CUIButton btnUseVideo;
            public Text tips;
            public Text txtUseDiamonds;

            GameCtrl uiCtrl;

            private Vector2 originPos;

            /// <summary>
            /// Recomputed on every Show from the daily relive count and spent in
            /// OnUseDiamondsClick.
            /// </summary>
            private int needDiamond = 10;

            public void Reset()
            {
                Utility.CustomSetActive(container.gameObject, false);
                isShow = false;
            }

            public UISaveMePopup(GameCtrl uiCtrl)
            {
                this.uiCtrl = uiCtrl;
                this.container = uiCtrl.view.Get<RectTransform>("@Popup_SaveMe", false);
                Utility.CustomSetActive(this.container.gameObject, false);
                this.root = this.container.Find("win").transform as RectTransform;

                btnClose = this.root.Find("BtnClose").GetComponent<CUIButton>();
                btnUseDiamonds = this.root.Find("Btns/BtnUse1").GetComponent<CUIButton>();
                txtUseDiamonds = this.root.Find("Btns/BtnUse1/Text").GetComponent<Text>();
                btnUseVideo = this.root.Find("Btns/BtnUse2").GetComponent<CUIButton>();
                tips = this.root.Find("Tips").GetComponent<Text>();
                originPos = root.anchoredPosition;
                btnClose.onClick.AddListener(OnExitClick);
                btnUseDiamonds.onClick.AddListener(OnUseDiamondsClick);
                btnUseVideo.onClick.AddListener(OnUseVideoClick);
            }

            /// <summary>
            /// Declining closes the popup and breaks the sword with 1.5 only after the slide has
            /// ended.
            /// </summary>
            public void OnExitClick()
            {
                Close(() =>
                {
                    Singleton<GameLogicMgr>.Instance.game.BreakTheSword(1.5f);
                });
            }

            /// <summary>
            /// Stops the game, drops the panel in, fills the tip with the remaining percentage, and
            /// sets the video button and the price.
            /// </summary>
            public override void Show(Action callback = null)
            {
                Singleton<GameLogicMgr>.Instance.game.Stop(GameController.active.gameSpeed * 1.5f, null);
                var scale = uiCtrl.view.uiform.GetScale();
                root.anchoredPosition = new Vector2(0, 2000 * scale.y);

                Utility.CustomSetActive(container.gameObject, true);
                root.DOLocalMoveY(originPos.y, 0.6f)
                     .SetEase(Ease.OutBounce)
                     .Play();

                // A percentage at or below zero shows as 100, and one that rounds down to 0 shows
                // as 1. For example 0.374 gives 37 and 0.004 gives 1.
                var percent = GameController.active.leftPercent;
                if(percent <= 0)
                {
                    percent = 1.0f;
                }
                int d = (int)(percent * 100);
                if (d == 0)
                {
                    d = 1;
                }
                tips.text = Singleton<TextManager>.Instance.GetText("10008", d);
                // These keys are answered by Call<T> on the controller UIMgr returns for
                // UUID.Game; GameCtrl's own Call<T> answers both from its model.
                var isUseAds = UIMgr.Get(UUID.Game).Call<bool>("CanUseAds");
                var saveMeCount = UIMgr.Get(UUID.Game).Call<int>("GetSaveMeNm");
                Utility.CustomSetActive(btnUseVideo.gameObject, isUseAds);
                // The price is 10 for counts 0 and 1, then 10 + (count - 1) * 20, so count 2 costs
                // 30 and count 3 costs 50.
                int count = CSingleton<PlayerData>.Instance.data.dailyData.currentRelive;
                if (count < 2)
                {
                    needDiamond = 10;
                }else
                {
                    needDiamond = 10 + (count - 1) * 20;
                }
                txtUseDiamonds.text = needDiamond.ToString();
                base.Show(null);
            }

            public override void Close(Action callback = null)
            {
                var scale = uiCtrl.view.uiform.GetScale();
                var tweener = root.DOLocalMoveY(2600 * scale.y, 0.6f)
                       .SetEase(Ease.Linear)
                       .OnComplete(() =>
                       {
                           Utility.CustomSetActive(container.gameObject, false);
                           callback?.Invoke();
                       })
                       .Play();
                base.Close(null);
            }

            /// <summary>
            /// A failed or skipped video leaves the popup open. On success the ad use is counted
            /// and the stopped game resumes after the slide ends.
            /// </summary>
            void OnUseVideoClick()
            {
                SdkMgr.Get(SdkID.Admob).SendMessage("ShowRewardBasedVideo", new Action<bool>((bool bSuc) =>{
                    if (bSuc)
                    {
                        Close(() =>
                        {
                            uiCtrl.AddUseAdsCount();
                            Singleton<GameLogicMgr>.Instance.game.ResumeStoppedGame(0.5f);
                        });
                    }
                }));
            }

            void OnUseDiamondsClick()
            {                
                // On success the relive count goes up, which raises the next price, the model's
                // save-me count goes up, and the game resumes after closing. If the item cannot be
                // spent, the shop opens at "BuyCoins" and the popup stays.
                CSingleton<PlayerData>.Instance.UseItem(1002, needDiamond, () =>
                {
                    CSingleton<PlayerData>.Instance.data.dailyData.currentRelive++;
                    uiCtrl.model.AddSaveMeCount();
                    Close(() =>
                        {
                            Singleton<GameLogicMgr>.Instance.game.ResumeStoppedGame(0.5f);
                        });
                }, () =>
                {
                    UIMgr.Open(UUID.Shop, null).Call("BuyCoins");
                });
            }
        }
        #endregion

        #region UIAddHp
        /// <summary>
        /// Offered to buy more swords: a rewarded video gives 3 and 10 of item 1002 gives 5.
        /// Declining fails the level.
        /// </summary>
        class UIAddHpPopup : UIPopup
        {
            public RectTransform container;
            public RectTransform root;
            public CUIButton btnClose;
            public CUIButton btnUseDiamonds;
            public CUIButton btnUseVideo;
            
            bool isPausePopup;
            GameCtrl uiCtrl;
            Vector2 originPos;

            public void Reset()
            {
                Utility.CustomSetActive(container.gameObject, false);
                isShow = false;
            }

            public UIAddHpPopup(GameCtrl uiCtrl)
            {
                this.uiCtrl = uiCtrl;
                this.container = uiCtrl.view.Get<RectTransform>("@Popup_AddHp", false);
                Utility.CustomSetActive(this.container.gameObject, false);
                this.root = this.container.Find("win").transform as RectTransform;

                btnClose = this.root.Find("BtnClose").GetComponent<CUIButton>();
                btnUseDiamonds = this.root.Find("BtnUse1").GetComponent<CUIButton>();
                btnUseVideo = this.root.Find("BtnUse2").GetComponent<CUIButton>();
                originPos = root.anchoredPosition;
                btnClose.onClick.AddListener(OnExitClick);
                btnUseDiamonds.onClick.AddListener(OnUseDiamondsClick);
                btnUseVideo.onClick.AddListener(OnUseVideoClick);
            }
            /// <summary>
            /// Stops the game the same way the save-me popup does, then bounces the panel in.
            /// </summary>
            public override void Show(Action callback = null)
            {
                Singleton<GameLogicMgr>.Instance.game.Stop(GameController.active.gameSpeed * 1.5f, null);
                var scale = uiCtrl.view.uiform.GetScale();
                root.anchoredPosition = new Vector2(0, 2000 * scale.y);
                Utility.CustomSetActive(container.gameObject, true);
                root.DOLocalMoveY(originPos.y, 0.6f)
                       .SetEase(Ease.OutBounce)
                       .Play();

                base.Show(null);
            }

            public override void Close(Action callback = null)
            {
                var scale = uiCtrl.view.uiform.GetScale();
                var tweener = root.DOLocalMoveY(2600 * scale.y, 0.6f)
                       .SetEase(Ease.Linear)
                       .OnComplete(() =>
                       {
                           Utility.CustomSetActive(container.gameObject, false);
                           callback?.Invoke();
                       })
                       .Play();

                base.Close(null);
            }

            /// <summary>
            /// The level fails 0.25 after the panel finishes sliding away.
            /// </summary>
            void OnExitClick()
            {
                Close(() =>
                {
                    Singleton<GameLogicMgr>.Instance.game.LevelFailed(0.25f);
                });
            }

            void OnUseVideoClick()
            {
                SdkMgr.Get(SdkID.Admob).SendMessage("ShowRewardBasedVideo", new Action<bool>((bool bSuc) =>
                {
                    // Only a video that reports success closes the popup and grants the swords.
                    if (bSuc)
                    {
                        Close(() =>
                        {
                            Singleton<GameLogicMgr>.Instance.game.SetSwordCount(3,false);
                            Singleton<GameLogicMgr>.Instance.game.RefreshStage();
                        });
                    }
                }));
            }

            /// <summary>
            /// Spends a fixed 10 of item 1002. If that cannot be paid, the shop opens and the popup
            /// stays.
            /// </summary>
            void OnUseDiamondsClick()
            {
                CSingleton<PlayerData>.Instance.UseItem(1002, 10, () =>
                {
                    Close(() =>
                    {
                        // The count is set, not added, to 5, and the stage refreshes after the
                        // popup has gone.
                        Singleton<GameLogicMgr>.Instance.game.SetSwordCount(5,false);
                        Singleton<GameLogicMgr>.Instance.game.RefreshStage();
                    });
                }, () =>
                {
                    UIMgr.Open(UUID.Shop, null).Call("BuyCoins");
                });
            }
        }
        #endregion

        #region UISkipPopup
        /// <summary>
        /// Offers to skip the current level with a rewarded video. It opens from the pause and fail
        /// popups for levels not yet passed.
        /// </summary>
        class UISkipPopup : UIPopup
        {
            public RectTransform container;
            public RectTransform root;
            public CUIButton btnClose;
            public CUIButton btnUseMoney;
            public CUIButton btnUseVideo;

            bool isPausePopup;
            GameCtrl uiCtrl;
            Vector2 originPos;

            public void Reset()
            {
                Utility.CustomSetActive(container.gameObject, false);
                isShow = false;
            }

            public UISkipPopup(GameCtrl uiCtrl)
            {
                this.uiCtrl = uiCtrl;
                this.container = uiCtrl.view.Get<RectTransform>("@Popup_Skip", false);
                Utility.CustomSetActive(this.container.gameObject, false);
                this.root = this.container.Find("win").transform as RectTransform;

                btnClose = this.root.Find("BtnClose").GetComponent<CUIButton>();
                btnUseMoney = this.root.Find("BtnUseMoney").GetComponent<CUIButton>();
                btnUseVideo = this.root.Find("BtnUseVideo").GetComponent<CUIButton>();
                originPos = root.anchoredPosition;
                btnClose.onClick.AddListener(OnExitClick);
                btnUseMoney.onClick.AddListener(OnUseMoneyClick);
                btnUseVideo.onClick.AddListener(OnUseVideoClick);
            }
            /// <summary>
            /// SetUpdate(true) runs the slide on unscaled time, as the pause popup does, since this
            /// popup can open on top of it.
            /// </summary>
            public override void Show(Action callback = null)
            {
                var scale = uiCtrl.view.uiform.GetScale();
                root.anchoredPosition = new Vector2(0, 2000 * scale.y);
                Utility.CustomSetActive(container.gameObject, true);
                root.DOLocalMoveY(originPos.y, 0.6f)
                       .SetUpdate(true)
                       .SetEase(Ease.OutBounce)
                       .Play();

                base.Show(null);
            }

            public override void Close(Action callback = null)
            {
                var scale = uiCtrl.view.uiform.GetScale();
                var tweener = root.DOLocalMoveY(2600 * scale.y, 0.6f)
                       .SetUpdate(true)
                       .SetEase(Ease.Linear)
                       .OnComplete(() =>
                       {
                           Utility.CustomSetActive(container.gameObject, false);
                           callback?.Invoke();
                       })
                       .Play();

                base.Close(null);
            }

            /// <summary>
            /// Only closes; nothing else about the game is changed.
            /// </summary>
            void OnExitClick()
            {
                Close();
            }

            /// <summary>
            /// A successful video goes straight to NextLevel, which also resumes the game.
            /// </summary>
            void OnUseVideoClick()
            {
                SdkMgr.Get(SdkID.Admob).SendMessage("ShowRewardBasedVideo", new Action<bool>((bool bSuc) =>
                {
                    // Only a video that reports success skips the level.
                    if (bSuc)
                    {
                        uiCtrl.NextLevel();
                    }
                }));
            }

            void OnUseMoneyClick()
            {

            }
        }
        #endregion

        #region Booster
        /// <summary>
        /// Connects one booster button to a player item: it shows the item's count and triggers the
        /// booster on click.
        /// </summary>
        class BoosterItem
        {
            CUIButton btnBooster;
            ItemData itemData;
            int itemID;
            Text txtNum;

            /// <summary>
            /// The count is drawn at once, and the label is found at "Num/Text" under the button.
            /// </summary>
            public BoosterItem(int itemID, CUIButton btnBooster)
            {
                this.itemID = itemID;
                this.btnBooster = btnBooster;
                this.itemData = CSingleton<PlayerData>.Instance.GetItemById(itemID);
                this.txtNum = btnBooster.transform.Find("Num/Text").GetComponent<Text>();
                RefreshUI();
            }

            /// <summary>
            /// Reads the item again from PlayerData each time instead of using the cached field, so
            /// the label shows the current count. A missing item leaves the text as it was.
            /// </summary>
            public void RefreshUI()
            {
                var itemData = CSingleton<PlayerData>.Instance.GetItemById(itemID);
                if (itemData == null)
                {
                    return;
                }
                // Counts below 999 are shown as they are; 998 shows "998", and 999 or more shows
                // "999+".
                if (itemData.num < 999)
                {
                    txtNum.text = itemData.num + "";
                }
                else
                {
                    txtNum.text = "999+";
                }
            }

            /// <summary>
            /// Does nothing while touches are disabled. Otherwise IDs 2001 to 2004 select
            /// PowerSlash, Bomb, Buddha and Shield, and the label is refreshed.
            /// </summary>
            public void Use()
            {
                if (!GameController.active.touchesEnabled)
                {
                    return;
                }
                var boosterController = Singleton<GameLogicMgr>.Instance.game.boosterController;
                switch (itemID)
                {
                    case 2001:
                        boosterController.UseBooster(BoosterType.PowerSlash, false);
                        break;
                    case 2002:
                        boosterController.UseBooster(BoosterType.Bomb, false);
                        break;
                    case 2003:
                        boosterController.UseBooster(BoosterType.Buddha, false);
                        break;
                    case 2004:
                        // The shield is used only while fewer than 99 shields are held; at 99 the
                        // click only refreshes the label.
                        if (boosterController.powerUpController.shieldCount < 99)
                        {
                            boosterController.UseBooster(BoosterType.Shield, false);
                        }
                        break;
                }
                RefreshUI();
            }
        }
        #endregion
    }
}
