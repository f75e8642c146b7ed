/*
 * Binds the settings panel's toggles, buttons, avatar images and language dropdown from "@"-named
 * children once the view loads. SettingsCtrl then wires their events in InitView.
 */
namespace GameLogic
{
    using GameCore.UGUI;
    using UnityEngine.UI;

    public class SettingsView : UIView
    {
       
        public Toggle pause_btnSounds;
        public Toggle pause_btnMusic;

        public CUIButton btnClose;
        public CUIButton btnFbLogin;
        public Image imgFbHead_No;
        public Image imgFbHead_User;

        public CUIDropdown dpLanguage;

        public CUIButton btnConnectUs;
        public CUIButton btnRate;

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            pause_btnSounds = Get<Toggle>("@Sounds");

            pause_btnMusic = Get<Toggle>("@Music");

            btnClose = Get<CUIButton>("@BtnClose");
            btnFbLogin = Get<CUIButton>("@BtnFbLogin");
            // SettingsCtrl shows exactly one of these two avatar images at a time, depending on
            // whether a profile picture arrived.
            imgFbHead_No = Get<Image>("@Fb_Head_No");
            imgFbHead_User = Get<Image>("@Fb_Head_User");
            dpLanguage = Get<CUIDropdown>("@Dropdown");

            btnConnectUs = Get<CUIButton>("@BtnConnectUs");
            btnRate = Get<CUIButton>("@BtnRate");
        }
    }
}
