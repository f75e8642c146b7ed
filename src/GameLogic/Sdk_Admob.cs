/*
 * Drives mobile ads through the GoogleMobileAds API: a banner, an interstitial and a rewarded
 * video. Startup initializes the SDK, wires the rewarded-video events, starts the first
 * interstitial and video loads, and sets a timer that reloads any banner or video not yet loaded.
 * The banner is built only on demand, with a position chosen from the screen shape and a
 * per-device offset list in PlayerData. Load callbacks set the _hasBannerAd and _hasVideoAd flags.
 * The interstitial is rate-limited by level, by a 60-second cooldown and by a play counter. Other
 * code reaches this class through SdkMgr using string keys in SendMessage and Call<T>.
 */
using System;
using UnityEngine;
using DG.Tweening;
using GameCore;
using GoogleMobileAds.Api;
namespace GameLogic
{
    public class Sdk_Admob : SdkController
    {
        public static readonly string appId = "YOUR_ADMOB_APP_ID";
        public static readonly string bannerId = "YOUR_ADMOB_BANNER_UNIT_ID";
        public static readonly string interstitialId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
        public static readonly string videoId = "YOUR_ADMOB_REWARDED_VIDEO_UNIT_ID";

        /// <summary>
        /// One cached request per ad type, indexed by the enAdType int value, so those values must
        /// stay within 0–2.
        /// </summary>
        private AdRequest[] m_adRequest = new AdRequest[3];
        private BannerView bannerView;
        private InterstitialAd interstitial;
        private RewardBasedVideoAd rewardBasedVideo;
        #region SdkController

        private bool _hasBannerAd = false;
        private bool _hasVideoAd = false;

        /// <summary>
        /// Holds the caller's reward callback from ShowRewardBasedVideo until a rewarded or
        /// failed-to-load event consumes it.
        /// </summary>
        Action<bool> _onRewardBasedViedoComplete = null;
        
        int m_playCounter;
        /// <summary>
        /// Stays 0 until an interstitial is shown, so the first show also waits until 60 seconds of
        /// real time have passed since startup.
        /// </summary>
        float m_showInterstitialTimer = 0;

        public override void OnRegister()
        {
        }

        public BannerView GetBannerView()
        {
            return bannerView;
        }

        public override void OnUnregister()
        {
        }

        public override void Startup()
        {
            // Both SDK calls must come before any load, because RequestInterstitial and
            // RequestRewardBasedVideo below depend on an initialized SDK.
            MobileAds.SetiOSAppPauseOnBackground(true);

            MobileAds.Initialize(appId);

            // rewardBasedVideo is assigned only here, so ShowRewardBasedVideo and
            // RequestRewardBasedVideo dereference null if they are called before Startup. Calling
            // Startup twice would also subscribe every handler twice.
            rewardBasedVideo = RewardBasedVideoAd.Instance;

            rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

            RequestInterstitial();
            RequestRewardBasedVideo();
            // Retries loads on the 10000 timer argument. A banner is reloaded only when one has
            // been built and has not loaded, and the video is reloaded only while no video load
            // has succeeded.
            GameCore.CSingleton<CTimerManager>.Instance.AddTimer(10000, 0, delegate (int _)
                {
                    if (bannerView != null && !_hasBannerAd)
                    {
                        bannerView.LoadAd(CreateAdRequest(enAdType.eBanner));
                    }
                    if (rewardBasedVideo != null && !_hasVideoAd)
                    {
                        RequestRewardBasedVideo();
                    }
                }
            );
        }


        /// <summary>
        /// Builds the request once per type and then reuses it, so the targeting options below
        /// apply to every later load of that type.
        /// </summary>
        AdRequest CreateAdRequest(enAdType type)
        {
            int iType = (int)type;
            if(m_adRequest[iType] == null)
            {
                var builder = new AdRequest.Builder()
                    .AddKeyword("game")
                    .SetGender(Gender.Male)
                    .SetBirthday(new DateTime(1985, 1, 1))
                    .TagForChildDirectedTreatment(false)
                    .AddExtra("color_bg", "9B30FF");

                m_adRequest[iType] = builder.Build();
            }
            return m_adRequest[iType];
        }

        /// <summary>
        /// Builds the banner view the same way RequestBanner does for a tall screen, but matches a
        /// fixed model name and neither subscribes to events nor loads an ad.
        /// </summary>
        public void EditorTest()
        {
            AdSize size = AdSize.Banner;
            string strModeName = "Xiaomi Redmi 6 Pro"; //挖孔机型
            bool bSpecialMode = false;
            int SpecialPosY = 0;

            //遍历获取当前机型对no应的高度
            for (int index = 0; index < GameCore.CSingleton<PlayerData>.Instance.web.m_listSpecialDeviceType.Count; index++)
            {
                if (GameCore.CSingleton<PlayerData>.Instance.web.m_listSpecialDeviceType[index].strType == strModeName)
                {
                    bSpecialMode = true;
                    SpecialPosY = GameCore.CSingleton<PlayerData>.Instance.web.m_listSpecialDeviceType[index].posY;
                    break;
                }
            }

            //如果当前机型适配广告位，就创建偏移的广告
            if (bSpecialMode)
            {
                bannerView = new BannerView(bannerId, size, 40, SpecialPosY);
            }
            else
            {
                bannerView = new BannerView(bannerId, size, AdPosition.Bottom);
            }
        }

        public void RequestBanner()
        {
            // This gate covers only the server-side banner switch; the no-ads check sits in the
            // SendMessage case, so a direct call skips it.
            if (!GameCore.CSingleton<PlayerData>.Instance.web.m_bEnableBanner)
                return;

            if(bannerView != null)
            {
                // The old view is destroyed before a new one replaces it, so repeated requests do
                // not leave banners stacked on screen.
                bannerView.Destroy();
            }

            //判断手机屏幕形状，如果是电视屏，就调用偏移的底部banner接口
            UGUIForm form = UIMgr.Get(UUID.Game).GetView().uiform;
            form.GetScale();
            // Height over width, for example 2340/1080 ≈ 2.17 goes through the device lookup,
            // while 1920/1080 ≈ 1.78 falls straight to the bottom banner.
            float radio = (float)Screen.height / (float)Screen.width;

            AdSize size = AdSize.Banner;
            string strModeName = SystemInfo.deviceModel;

            // Only screens taller than 1.9 search the device list; a listed model gets a banner at
            // x 40 and the listed y, and any other model gets the standard bottom position.
            if (radio > 1.9f)
            {
                bool bSpecialMode = false;
                int SpecialPosY = 0;

                //遍历获取当前机型对no应的高度
                for (int index = 0; index < GameCore.CSingleton<PlayerData>.Instance.web.m_listSpecialDeviceType.Count; index++)
                {
                    if (GameCore.CSingleton<PlayerData>.Instance.web.m_listSpecialDeviceType[index].strType == strModeName)
                    {
                        bSpecialMode = true;
                        SpecialPosY = GameCore.CSingleton<PlayerData>.Instance.web.m_listSpecialDeviceType[index].posY;
                        break;
                    }
                }

                //如果当前机型适配广告位，就创建偏移的广告
                if (bSpecialMode)
                {
                    bannerView = new BannerView(bannerId, size, 40, SpecialPosY);
                }
                else
                {
                    bannerView = new BannerView(bannerId, size, AdPosition.Bottom);
                }
            }
            else
            {
                bannerView = new BannerView(bannerId, size, AdPosition.Bottom);
            }

            // Handlers are attached to each new view, because the previous view and its
            // subscriptions were destroyed above.
            bannerView.OnAdLoaded += HandleAdLoaded;
            bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
            bannerView.OnAdOpening += HandleAdOpened;
            bannerView.OnAdClosed += HandleAdClosed;
            bannerView.OnAdLeavingApplication += HandleAdLeftApplication;

            bannerView.LoadAd(CreateAdRequest(enAdType.eBanner));
        }

        public void RequestInterstitial()
        {

            // Destroys any previous interstitial before building a fresh one, since a new
            // InterstitialAd object is created for each load.
            if(interstitial != null)
            {
                interstitial.Destroy();
            }

            interstitial = new InterstitialAd(interstitialId);
            interstitial.OnAdLoaded += HandleInterstitialLoaded;
            interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
            interstitial.OnAdOpening += HandleInterstitialOpened;
            interstitial.OnAdClosed += HandleInterstitialClosed;
            interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;

            interstitial.LoadAd(CreateAdRequest(enAdType.eInterstitial));
        }

        public void RequestRewardBasedVideo()
        {
            rewardBasedVideo.LoadAd(CreateAdRequest(enAdType.eVideo), videoId);
        }

        #region Banner callback handlers

        public void HandleAdLoaded(object sender, EventArgs args)
        {
            // This flag is read by the Startup retry timer and returned by Call("HasBannerAd").
            _hasBannerAd = true;
            // The UI notification is queued through CTimerManager rather than run inside the SDK
            // callback, the same pattern the other handlers use.
            GameCore.CSingleton<CTimerManager>.Instance.AddTimer(0, 1, delegate (int _)
            {
                UIMgr.Get(UUID.Game).Call("OnBannerAdLoaded");
            }
            );
        }

        public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            // Clearing the flag lets the Startup timer reload this banner.
            _hasBannerAd = false;
        }

        public void HandleAdOpened(object sender, EventArgs args)
        {
            GameCore.CSingleton<CTimerManager>.Instance.AddTimer(0, 1, delegate (int _)
            {
                SdkMgr.Get(SdkID.AppsFlyer).SendMessage("af_banner_click");
            }
            );
        }

        public void HandleAdClosed(object sender, EventArgs args)
        {
        }

        public void HandleAdLeftApplication(object sender, EventArgs args)
        {
        }

        #endregion

        #region Interstitial callback handlers

        public void HandleInterstitialLoaded(object sender, EventArgs args)
        {
            GameCore.CSingleton<CTimerManager>.Instance.AddTimer(0, 1, delegate (int _)
            {
            }
            );
        }

        public void HandleInterstitialFailedToLoad(object sender,
            AdFailedToLoadEventArgs args)
        {

            // A failed interstitial load is retried on the 10000 timer argument, the same value
            // the Startup retry timer uses.
            GameCore.CSingleton<CTimerManager>.Instance.AddTimer(10000, 1, delegate (int _)
            {
                RequestInterstitial();
            }
        );
        }

        public void HandleInterstitialOpened(object sender, EventArgs args)
        {
            GameCore.CSingleton<CTimerManager>.Instance.AddTimer(0, 1, delegate (int _)
            {
                // Starts loading the next interstitial as soon as this one opens, and reports the
                // open to the AppsFlyer controller.
                RequestInterstitial();
                SdkMgr.Get(SdkID.AppsFlyer).SendMessage("af_interstitial_click");
            }
        );
        }

        public void HandleInterstitialClosed(object sender, EventArgs args)
        {

            GameCore.CSingleton<CTimerManager>.Instance.AddTimer(0, 1, delegate (int _)
            {
            }
        );
        }

        public void HandleInterstitialLeftApplication(object sender, EventArgs args)
        {

            GameCore.CSingleton<CTimerManager>.Instance.AddTimer(0, 1, delegate (int _)
            {
            }
            );
        }

        #endregion
        #region RewardBasedVideo callback handlers

        public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            _hasVideoAd = true;
            GameCore.CSingleton<CTimerManager>.Instance.AddTimer(0, 1, delegate (int _)
            {
            }
            );
        }

        public void HandleRewardBasedVideoFailedToLoad(object sender,
            AdFailedToLoadEventArgs args)
        {
            _hasVideoAd = false;
            // A pending reward callback receives false, so a caller waiting on a video hears about
            // a failed load.
            GameCore.CSingleton<CTimerManager>.Instance.AddTimer(0, 1, delegate (int _)
                {
                    CallRewardBasedVideoEvent(false);
                }
        );
        }

        public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
        {

            GameCore.CSingleton<CTimerManager>.Instance.AddTimer(0, 1, delegate (int _)
            {
            }
        );
        }

        public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
        {
            GameCore.CSingleton<CTimerManager>.Instance.AddTimer(0, 1, delegate (int _)
            {
                SdkMgr.Get(SdkID.AppsFlyer).SendMessage("af_video_click");
            }
        );
        }

        public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {

            // Each close starts the next video load, so the next ShowRewardBasedVideo can find a
            // loaded ad.
            GameCore.CSingleton<CTimerManager>.Instance.AddTimer(0, 1, delegate (int _)
            {
                //重新请求
                RequestRewardBasedVideo();
            }
        );
        }

        public void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {

            GameCore.CSingleton<CTimerManager>.Instance.AddTimer(0, 1, delegate (int _)
            {
                string type = args.Type;
                double amount = args.Amount;

                // The reward itself is not forwarded; the caller only learns that the video
                // succeeded.
                CallRewardBasedVideoEvent(true);
            }
            );
        }

        public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
        {

            GameCore.CSingleton<CTimerManager>.Instance.AddTimer(0, 1, delegate (int _)
            {
            }
            );
        }
        #endregion
        public void DestroyBanner()
        {
            // The flag is cleared even when there is no view, and nulling the field stops the
            // Startup timer from reloading a destroyed banner.
            _hasBannerAd = false;
            if (bannerView != null)
            {
                bannerView.Destroy();
            }
            bannerView = null;
        }
        public void DestroyInterstitial()
        {
            // interstitial is created by RequestInterstitial from Startup, so this relies on
            // Startup having run.
            interstitial.Destroy();
        }

        public void ShowInterstitial()
        {
            if(GameCore.CSingleton<PlayerData>.Instance.IsNoAD())
            {
                return;
            }

            // Players whose highest passed level is 10 or below never see interstitials; level 11
            // and above pass this gate.
            if (GameCore.CSingleton<PlayerData>.Instance.data.GetMaxPassLv() <= 10) return;

            // Cooldown of 60 seconds of real time: a show at 100 s blocks a call at 150 s and
            // allows one at 161 s.
            if (Time.realtimeSinceStartup - m_showInterstitialTimer < 60)
                return;

            if (interstitial.IsLoaded())
            {
                m_showInterstitialTimer = Time.realtimeSinceStartup;
                // A show resets the counter that AddPlayCount uses, so the next interstitial again
                // needs two plays.
                m_playCounter = 0;
                SdkMgr.Get(SdkID.AppsFlyer).SendMessage("af_interstitial_show");
                interstitial.Show();
            }
        }

        public void ShowRewardBasedVideo(Action<bool> callback)
        {
            if (rewardBasedVideo.IsLoaded())
            {
                // The callback is stored only when a video is ready; otherwise it is dropped and
                // never called, while a tip popup is shown and a new load starts.
                _onRewardBasedViedoComplete = callback;
                SdkMgr.Get(SdkID.AppsFlyer).SendMessage("af_video_show");
                rewardBasedVideo.Show();
            }
            else
            {
                UIMgr.Get(UUID.PopupTips).Call("PopupTips", TextManager.Instance.GetText("10074"));
                RequestRewardBasedVideo();
            }
        }

        void CallRewardBasedVideoEvent(bool bSuc)
        {
            if(_onRewardBasedViedoComplete != null)
            {
                // The field is cleared before the call, so only the first of rewarded or failed
                // reaches the callback, and the callback can start another video without being
                // wiped.
                Action<bool> curCallback = _onRewardBasedViedoComplete;
                _onRewardBasedViedoComplete = null;
                curCallback(bSuc);
            }
        }

        public override void SendMessage(string msgKey, params object[] args)
        {
            switch (msgKey)
            {
                case "ShowRewardBasedVideo":
                    // args[0] must be an Action<bool>; any other value makes the cast throw.
                    ShowRewardBasedVideo((Action<bool>)args[0]);
                    break;
                case "ShowInterstitial":
                    ShowInterstitial();
                    break;
                case "DestroyInterstitial":
                    DestroyInterstitial();
                    break;
                case "RequestBanner":
                    {
                        // Players flagged as no-ads get no banner at all through this path.
                        if (GameCore.CSingleton<PlayerData>.Instance.IsNoAD())
                        {
                            return;
                        }
                        RequestBanner();
                    }
                    break;
                case "DestroyBanner":
                    DestroyBanner();
                    break;
                case "AddPlayCount":
                    AddPlayCount();
                    break;
                default:
                    break;
            }
        }

        public override T Call<T>(string msgKey)
        {
            // The bool is boxed and then unboxed, so T must be bool or the cast throws.
            if (msgKey == "HasBannerAd")
                return (T)(object)_hasBannerAd;
            // Any other key falls back to the base controller.
            return base.Call<T>(msgKey);
        }
        #endregion

        #region other function
        private void AddPlayCount()
        {
            m_playCounter++;
            // Every second play tries an interstitial. A show resets the counter to 0, but a
            // blocked show leaves it at 2 or more, so each later play tries again.
            if(m_playCounter >= 2)
            {
                ShowInterstitial();
            }
        }
        #endregion
    }
}
