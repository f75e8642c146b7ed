/*
 * Holds the tutorial window's parts, looked up by node name when the view loads, for TutorialCtrl
 * to drive.
 */
using UnityEngine;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;

namespace GameLogic
{
    public class TutorialView : UIView
    {
        public CanvasGroup touchMaskRoot;
        public UIMask_Touch touchMask;

        public Image fadeMask;
        public Image hintMaskImg;
        public CanvasGroup dlgRoot;

        public RectTransform imgRole;
        public RectTransform dlgMsgUp;
        public RectTransform dlgMsgDown;
        public Text txtDlgMsgUp;
        public Text txtDlgMsgDown;
        public Image arrowUp;
        public Image arrowDown;
        public Image arrowHand;

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            touchMaskRoot = Get<CanvasGroup>("@Tutorial");
            // The touch mask is the child named Mask under the @Tutorial canvas group, whose alpha
            // the touch-mask fades animate.
            touchMask = touchMaskRoot.transform.Find("Mask").GetComponent<UIMask_Touch>();
            fadeMask = Get<Image>("@FadeMask"); 
            hintMaskImg = Get<Image>("@HintMaskImg");
            dlgRoot = Get<CanvasGroup>("@Dialog");
            imgRole = Get<RectTransform>("@dlgRole");
            dlgMsgUp = Get("@DialogMsg_Up") as RectTransform;
            dlgMsgDown = Get("@DialogMsg_Down") as RectTransform;
            txtDlgMsgUp = Get<Text>("@txtDialogMsgUp");
            txtDlgMsgDown = Get<Text>("@txtDialogMsgDown");
            arrowUp = Get<Image>("@Arrow_Up");
            arrowDown = Get<Image>("@Arrow_Down");
            arrowHand = Get<Image>("@Arrow_Hand");

            // The touch mask, fade mask and dialog start inactive; the hint image and the arrows
            // keep whatever active state they load with.
            Utility.CustomSetActive(touchMask.gameObject, false); 
            Utility.CustomSetActive(fadeMask.gameObject, false);
            Utility.CustomSetActive(dlgRoot.gameObject, false);
        }
    }
}
