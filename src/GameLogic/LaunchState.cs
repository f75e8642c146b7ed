/*
 * Start-up state. On entry it records the tick count, sets up logging for debug or release,
 * initialises DOTween, applies the higher quality preset and installs the button click sound. It
 * then loads text and user settings, opens the main UI and initialises the game logic. Once the
 * main view has loaded, it loads the launch scene from a bundle and opens the popup tips UI. In
 * debug mode it also loads the device console and opens the debug canvas asynchronously.
 */
using System;


using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using UberLogger;
using GameCore;
using GameCore.UI;
using GameCore.UGUI;
using DG.Tweening;

namespace GameLogic
{
    public class LaunchState : GameStateBase
    {
        public static string StateName = "LaunchState";
        private int t;

        public override void OnStateEnter()
        {
            // Milliseconds since system start at the moment of entry.
            t = Environment.TickCount;

            // GameMain decides whether UberLogger also forwards messages to Unity's console.
            UberLogger.Logger.s_forwardMessages = GameMain.Instance.IsDebugForwardToUnity();

            // In debug mode the logger is only switched on; otherwise the Warning filter drops
            // plain Debug.Log messages while warnings, errors, asserts and exceptions still pass.
            if (GameUtility.isDebugMode)
            {
                Debug.unityLogger.logEnabled = true;
            }
            else
            {
                Debug.unityLogger.filterLogType = LogType.Warning;
            }
            // DOTween starts with tween recycling on and safe mode off.
            DOTween.Init(true, false);
            
            SetHighQuality();
            InitUI();
            
            OnLoadFinish(true);
        }
        
        public override void OnStateLeave()
        {
        }

        /// <summary>
        /// Lower preset: compared with SetHighQuality it turns off pixel lights and shadows and
        /// uses StableFit projection, a shadow distance of 15, low shadow resolution, lod bias 0.3,
        /// a particle raycast budget of 4 and one-bone skinning; all other settings match.
        /// </summary>
        void SetLowQuality() {
            QualitySettings.pixelLightCount = 0;
            QualitySettings.shadows = ShadowQuality.Disable;
            QualitySettings.shadowProjection = ShadowProjection.StableFit;
            QualitySettings.shadowCascades = 1;
            QualitySettings.shadowDistance = 15;
            QualitySettings.shadowResolution = ShadowResolution.Low;
            QualitySettings.shadowNearPlaneOffset = 2;
            QualitySettings.shadowCascade2Split = 0.3333333f;
            QualitySettings.shadowCascade4Split = new Vector3(0.1f, 0.2f, 0.5f);
            QualitySettings.shadowmaskMode = ShadowmaskMode.Shadowmask;
            QualitySettings.masterTextureLimit = 0;
            QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
            QualitySettings.lodBias = 0.3f;
            QualitySettings.maximumLODLevel = 0;
            QualitySettings.particleRaycastBudget = 4;
            QualitySettings.softParticles = false;
            QualitySettings.softVegetation = false;
            QualitySettings.realtimeReflectionProbes = false;
            QualitySettings.billboardsFaceCameraPosition = false;
            QualitySettings.maxQueuedFrames = 0;
            QualitySettings.vSyncCount = 0;
            QualitySettings.antiAliasing = 0;
            QualitySettings.blendWeights = BlendWeights.OneBone;
            QualitySettings.asyncUploadTimeSlice = 2;
            QualitySettings.asyncUploadBufferSize = 4;
            QualitySettings.resolutionScalingFixedDPIFactor = 1.0f;

        }

        /// <summary>
        /// Higher preset: one pixel light, hard shadows only with CloseFit projection up to
        /// distance 20 at medium resolution, lod bias 0.7 and two-bone skinning; both presets set
        /// vsync, anti-aliasing and queued frames to 0.
        /// </summary>
        void SetHighQuality() {
            QualitySettings.pixelLightCount = 1;
            QualitySettings.shadows = ShadowQuality.HardOnly;
            QualitySettings.shadowProjection = ShadowProjection.CloseFit;
            QualitySettings.shadowCascades = 1;
            QualitySettings.shadowDistance = 20;
            QualitySettings.shadowResolution = ShadowResolution.Medium;
            QualitySettings.shadowNearPlaneOffset = 2;
            QualitySettings.shadowCascade2Split = 0.3333333f;
            QualitySettings.shadowCascade4Split = new Vector3(0.1f, 0.2f, 0.5f);
            QualitySettings.shadowmaskMode = ShadowmaskMode.Shadowmask;
            QualitySettings.masterTextureLimit = 0;
            QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
            QualitySettings.lodBias = 0.7f;
            QualitySettings.maximumLODLevel = 0;
            QualitySettings.particleRaycastBudget = 64;
            QualitySettings.softParticles = false;
            QualitySettings.softVegetation = false;
            QualitySettings.realtimeReflectionProbes = false;
            QualitySettings.billboardsFaceCameraPosition = false;
            QualitySettings.maxQueuedFrames = 0;
            QualitySettings.vSyncCount = 0;
            QualitySettings.antiAliasing = 0;
            QualitySettings.blendWeights = BlendWeights.TwoBones;
            QualitySettings.asyncUploadTimeSlice = 2;
            QualitySettings.asyncUploadBufferSize = 4;
            QualitySettings.resolutionScalingFixedDPIFactor = 1.0f;
        }
        
        void OnLoadFinish(bool bSuc)
        {
            if (GameUtility.isDebugMode)
            {
                Tiinoo.DeviceConsole.DeviceConsoleLoader.Load();
                // The debug canvas bundle loads asynchronously, and the form opens only in the
                // load callback.
                ABSystem.Instance.LoadAsync(AbTag.Debug, enResType.UI, CUIID.Canvas_Debug,
                    (CAsset _) => { CSingleton<CUIManager>.Instance.OpenForm(CUIID.Canvas_Debug, true, false, false); }
                    );
            }
            
            // Text is loaded before the main UI opens, because each view's load path calls
            // SetLanguage, which reads from TextManager.
            Singleton<TextManager>.Instance.LoadTextDefault();
            CSingleton<GameDataMgr>.Instance.LoadUserSettings();
            
            // CallViewLoadEvent holds OnViewLoaded until the main form exists, or runs it at once
            // if the form is already there.
            UIMgr.Open(UUID.Main).CallViewLoadEvent(OnViewLoaded);
            Singleton<GameLogicMgr>.Instance.InitGame();
        }

        private void OnViewLoaded(UIController uiCtrl) {
            // The launch scene is requested only after the main view is ready, and the popup tips
            // screen opens right after the request.
            CSingleton<UnitySceneMgr>.Instance.LoadBundleSceneSync("abc", "assets/bundle/scenes/LaunchScene" + ".unity", "LaunchScene", (Scene arg0, LoadSceneMode eloadMode) => {
                OnSceneLoaded(arg0, eloadMode);
            });
            UIMgr.Open(UUID.PopupTips);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        }

        void InitUI() {
            // Sets CUIButton's static defaultSounds handler to this state's click-sound method.
            CUIButton.defaultSounds = OnPlayButtonSounds;
        }
        
        void OnPlayButtonSounds(CUIButton btn)
        {
            // Until a SoundManager instance exists, clicks play nothing instead of throwing.
            if (SoundManager.Instance == null)
                return;
                
            SoundManager.Instance.Play("button_click");
        }
    }
}
