/*
 * Runs the settings panel. It binds inverted sound and music toggles to the saved flags, wires
 * close, Esc, Facebook login, rate and contact buttons, shows the Facebook avatar or a
 * placeholder, and fills the language dropdown. InitView registers an Esc handler at Setting
 * priority, and OnClose removes it. Language changes go to TextManager and are then pushed to
 * every screen through UIMgr.SetLanguage.
 */
namespace GameLogic
{
    using GameCore;
    using GameCore.UGUI;
    using UnityEngine;

    using Application = UnityEngine.Application;

    public class SettingsCtrl : UIController
    {

        public SettingsView view { get; private set; }
        public override void SetView(UIView v)
        {
            base.SetView(v);
            view = v as SettingsView;
        }

        public override void InitView()
        {
            base.InitView();

            // The toggles are inverted: a checked toggle means the sound or music is turned off,
            // and the change handlers apply the same negation.
            view.pause_btnSounds.isOn = !CSingleton<GameDataMgr>.Instance.isSoundEnabled;
            view.pause_btnMusic.isOn = !CSingleton<GameDataMgr>.Instance.isMusicEnabled;

            view.pause_btnSounds.onValueChanged.AddListener(OnSoundsChange);
            view.pause_btnMusic.onValueChanged.AddListener(OnMusicChange);

            view.btnClose.onClick.AddListener(OnCloseClick);
            view.btnFbLogin.onClick.AddListener(OnFbClick);
            view.btnConnectUs.onClick.AddListener(OnConnectUsClick);
            view.btnRate.onClick.AddListener(OnRateClick);
            SetFbHead();
            SetLanugae();
            CSingleton<EscKeyHandlerMgr>.Instance.RegisterBackupKey(OnKeyCodeBack, enumEscKeyHandlerSort.enumEscKeyHandlerSort_Setting);
        }

        private void OnCloseClick()
        {
            Close();
        }

        public override void OnClose()
        {
            CSingleton<EscKeyHandlerMgr>.Instance.UnRegisterBackupKey(enumEscKeyHandlerSort.enumEscKeyHandlerSort_Setting);
        }

        /// <summary>
        /// Always reports the key as handled and closes the panel.
        /// </summary>
        public bool OnKeyCodeBack()
        {
            OnCloseClick();
            return true;
        }

        void OnSoundsChange(bool isOn)
        {
            CSingleton<GameDataMgr>.Instance.isSoundEnabled = !isOn;
        }

        void OnMusicChange(bool isOn)
        {
            CSingleton<GameDataMgr>.Instance.isMusicEnabled = !isOn;
        }

        void OnFbClick()
        {
            SdkMgr.Get(SdkID.Facebook).SendMessage("SDK_Login", new System.Action<bool, string>(OnLoginCallback));
        }

        /// <summary>
        /// On success, the avatar is fetched again. On failure, the SDK message is appended and
        /// shown as a floating tip through the PopupTips controller.
        /// </summary>
        void OnLoginCallback(bool IsLoggedIn, string strMsg)
        {
            if (IsLoggedIn)
            {
                SetFbHead();
            }
            else
            {
                //登录失败
                UIMgr.Get(UUID.PopupTips).Call("PopupTips", "Facebook Login failed:" + strMsg);
            }
        }

        /// <summary>
        /// Asks the SDK for the profile picture. A non-null texture becomes a full-size sprite with
        /// a centred pivot and replaces the placeholder, while null brings the placeholder back.
        /// </summary>
        void SetFbHead()
        {
            SdkMgr.Get(SdkID.Facebook).SendMessage("Get_FB_Head", new System.Action<Texture2D>((tex) =>
            {
                if (tex != null)
                {
                    Utility.CustomSetActive(view.imgFbHead_No.gameObject, false);
                    Utility.CustomSetActive(view.imgFbHead_User.gameObject, true);
                    view.imgFbHead_User.sprite = Sprite.Create(tex,
                        new Rect(0, 0,
                                 tex.width,
                                 tex.height),
                        new Vector2(0.5f, 0.5f));
                }
                else
                {

                    Utility.CustomSetActive(view.imgFbHead_No.gameObject, true);
                    Utility.CustomSetActive(view.imgFbHead_User.gameObject, false);
                }
            }));
        }

        void SetLanugae()
        {
            var option = view.dpLanguage.options;
            // The option list is rebuilt on each call, so it ends up with exactly these two
            // entries.
            option.Clear();
            option.Add(new CUIDropdown.OptionData("English"));
            option.Add(new CUIDropdown.OptionData("简体中文"));
            view.dpLanguage.options = option;

            view.dpLanguage.onValueChanged.AddListener((int v) => {
                // Index 1 or 2 selects zh_cn and anything else selects en_us, so 0 (English) maps
                // to en_us.
                switch (v)
                {
                    case 1:
                    case 2:
                        Singleton<TextManager>.Instance.SetCurrentLanguage("zh_cn");
                        break;
                    default:
                        Singleton<TextManager>.Instance.SetCurrentLanguage("en_us");
                        break;
                }
                UIMgr.SetLanguage();
            } );

            // The selection starts on English unless the current language is zh_cn, which selects
            // index 1.
            var getLanugae = 0;
            string text = Singleton<TextManager>.Instance.GetCurrentLanguage();
            if (text == "zh_cn")
            {
                getLanugae = 1;
            }

            view.dpLanguage.value = getLanugae;
           
        }

        void OnRateClick()
        {
            // Opens the app's store listing in an external browser.
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.torrivo.sliceup");
        }

        void OnConnectUsClick()
        {

        }
    } 
}
