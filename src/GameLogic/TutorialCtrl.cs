/*
 * Drives the tutorial overlay through string messages sent to Call: dialog bubbles with a role
 * image, a darkening fade mask, and a touch mask that cuts a rectangle or circle over a game-UI
 * target with a looping arrow or hand pointer beside it. Other code queues one-shot click
 * callbacks with the OnMaskClick and OnTargetClick messages, and the mask buttons fire and clear
 * them. InitView must run after SetView, because it wires buttons on the view and builds the item
 * popup from it. OnOpen and OnClose add and remove the back-key handler under the tutorial sort
 * slot.
 */
using UnityEngine;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;
using DG.Tweening;
using GameCore.UGUI;
using UnityEngine.Events;
using GameCore;

namespace GameLogic
{
    public partial class TutorialCtrl : UIController
    {
        public TutorialView view { get; private set; }
        public TutorialModel model { get; private set; }

        private UIGetItemPopup getPopup;
        /// <summary>
        /// Set to true by ShowDialog_Begin and Point_SliceBar_Begin, and to false by
        /// ShowDialog_End.
        /// </summary>
        private bool m_bShowTutorial;

        public override void SetModel(UIModel m)
        {
            base.SetModel(m);
            this.model = this.baseModel as TutorialModel;
        }
        public override void OnOpen()
        {
            base.OnOpen();

            CSingleton<EscKeyHandlerMgr>.Instance.RegisterBackupKey(OnKeyCodeBack, enumEscKeyHandlerSort.enumEscKeyHandlerSort_Tutorial);
        }
        public override void OnClose()
        {
            base.OnClose();
            CSingleton<EscKeyHandlerMgr>.Instance.UnRegisterBackupKey(enumEscKeyHandlerSort.enumEscKeyHandlerSort_Tutorial);
        }
        /// <summary>
        /// Reports true whenever the touch mask or the fade mask is active, which includes mid
        /// fade-out, because each mask is deactivated only when its fade-out completes.
        /// </summary>
        public bool OnKeyCodeBack()
        { 
            if (view.touchMask.gameObject.activeSelf)
            {
                return true;
            }
            if (view.fadeMask.gameObject.activeSelf)
            {
                return true;
            }

            return false;
        }

        public override void SetView(UIView m)
        {
            base.SetView(m);
            this.view = this.baseView as TutorialView;
        }

        public override void InitView()
        {
            base.InitView();
            // Both masks share one handler, so a click on either one runs whatever was queued with
            // OnMaskClick. The touch mask's target button runs the OnTargetClick queue instead.
            view.fadeMask.GetComponent<CUIButton>().onClick.AddListener(OnMaskClick);
            view.touchMask.GetComponent<CUIButton>().onClick.AddListener(OnMaskClick);
            view.touchMask._target.GetComponent<CUIButton>().onClick.AddListener(OnTargetClick);
            // Built here because its constructor looks up its nodes on the view set by SetView.
            getPopup = new UIGetItemPopup(this);
        }

        /// <summary>
        /// Unknown keys fall through the switch and do nothing. Arguments are cast straight from
        /// args, so an entry that is missing or has the wrong type throws.
        /// </summary>
        public override void Call(string msgKey, params object[] args)
        {
            switch (msgKey)
            { 
                // Expects args in this order: string text, role position, bubble position, bubble
                // size, and an optional bool that chooses the upper bubble. Both positions are
                // multiplied component-wise by the form scale but the size is not: with scale
                // (0.5, 0.5), a role position of (200, 100) lands at (100, 50).
                case "ShowDialog_Begin":
                    Utility.CustomSetActive(view.dlgRoot.gameObject, true); 
                    // Killing without completing drops an earlier ShowDialog_End fade together
                    // with its hide callback, and the fade restarts from alpha 0.
                    view.dlgRoot.DOKill();
                    view.dlgRoot.alpha = 0;
                    view.dlgRoot.DOFade(1, 0.5f).SetUpdate(true).Play();
                    m_bShowTutorial = true;

                    Vector2 uiscale = GetView().uiform.GetScale();
                    string content = (string)args[0];
                    Vector2 rolepos     = (Vector2)args[1] * uiscale;
                    Vector2 popuppos    = (Vector2)args[2] * uiscale;
                    Vector2 popupsize   = (Vector2)args[3];
                    bool isup = true;
                    // Only an argument count of exactly five reads the direction; four or six
                    // arguments keep the upper bubble.
                    if (args.Length == 5)
                    {
                        isup = (bool)args[4];
                    }
                    view.imgRole.anchoredPosition = rolepos;
                    Utility.CustomSetActive(view.dlgMsgUp.gameObject, isup);
                    Utility.CustomSetActive(view.dlgMsgDown.gameObject, !isup);
                    if (isup)
                    {
                        view.dlgMsgUp.anchoredPosition = popuppos;
                        view.dlgMsgUp.sizeDelta = popupsize;
                        view.txtDlgMsgUp.text = content;
                    }
                    else
                    {
                        view.dlgMsgDown.anchoredPosition = popuppos;
                        view.dlgMsgDown.sizeDelta = popupsize;
                        view.txtDlgMsgDown.text = content;
                    }
                    
                    break;
                case "ShowDialog_End": 
                    // The root is hidden only after the fade ends; a ShowDialog_Begin within that
                    // half second stops the old fade before it completes.
                    view.dlgRoot.DOFade(0, 0.5f).SetUpdate(true).OnComplete(() => { 
                        Utility.CustomSetActive(view.dlgRoot.gameObject, false);
                    }).Play();
                    m_bShowTutorial = false;
                    break;

                // Handlers are combined with +=, so several can be queued. The next mask click
                // runs them all and clears the list.
                case "OnMaskClick":
                    System.Action callback2 = (System.Action)args[0];
                    m_maskClick += callback2;
                    break;
                case "OnTargetClick":
                    System.Action callback3 = (System.Action)args[0];
                    m_targetClick += callback3;
                    break;

                // The mask becomes active at once and its root fades in. Killing first cancels a
                // pending fade-out whose completion would otherwise hide it again.
                case "TouchMask_FadeIn": 
                    view.touchMaskRoot.DOKill();
                    view.touchMaskRoot.alpha = 0;
                    view.touchMaskRoot.DOFade(1, 0.5f).SetUpdate(true).Play();
                    Utility.CustomSetActive(view.touchMask.gameObject, true); 
                    break;
                case "TouchMask_FadeOut":
                    //遮罩淡出
                    view.touchMaskRoot.DOFade(0, 0.5f).SetUpdate(true).OnComplete(() =>
                    {
                        Utility.CustomSetActive(view.touchMask.gameObject, false);
                    }).Play();
                    break;
                // Shows the mask at alpha 0 and fades it to a fixed partial alpha over half a
                // second, so it stays partly transparent.
                case "FadeMask_FadeIn":
                    {
                        var bg = view.fadeMask;
                        bg.DOKill();
                        Utility.CustomSetActive(bg.gameObject, true);
                        Color c = bg.color;
                        c.a = 0;
                        bg.color = c;
                        bg.DOFade(0.7372549f, 0.5f).SetUpdate(true).OnComplete(() =>
                        {

                        }).Play();
                    }
                    break;
                case "FadeMask_FadeOut":
                    {
                        //遮罩淡出
                        var imgMask = view.fadeMask;
                        imgMask.DOFade(0, 0.5f).SetUpdate(true).OnComplete(() =>
                        {
                            Utility.CustomSetActive(imgMask.gameObject, false);
                        }).Play();
                    }
                    break;
                // Spotlights the slice bar in the game window. The bar's world position is mapped
                // into this form's anchor space using the game form's camera. The cut is 10 units
                // narrower than the bar, the hint image shows the SliceBar sprite at native size
                // over it, and the arrow anchor sits at the bar's bottom edge. For a bar of size
                // (300, 40) at (0, -200), the cut is (290, 40) and the arrow anchor y is -220.
                case "Point_SliceBar_Begin":
                    {
                        UIController gameUiCtrl = UIMgr.Get(UUID.Game);

                        UIMask_Touch mask = Call<UIMask_Touch>("getTouchMask");

                        RectTransform slicebar = gameUiCtrl.Call<GameObject>("getSliceBar").transform as RectTransform;

                        Vector3 pos = World2Anchor(slicebar.position, gameUiCtrl.GetView().uiform.GetCamera());

                        Utility.CustomSetActive(mask.gameObject, true);
                        Vector2 size = slicebar.rect.size;
                        mask.SetMaskRectangle(pos, new Vector2(size.x - 10, size.y));

                        Utility.CustomSetActive(view.hintMaskImg.gameObject, true);
                        GameCore.CSingleton<CAtlasMgr>.Instance.SetSprite(view.hintMaskImg, enAtlas.Game2, "SliceBar", true);
                        view.hintMaskImg.rectTransform.anchoredPosition = pos;
                        view.hintMaskImg.SetNativeSize();
                        pos.y -= size.y * 0.5f;
                        SetArrowUpAnimation(pos,50);
                        m_bShowTutorial = true; 
                        break;
                    }

                // Points at the first Score star in the current star list, so one must exist when
                // this message arrives. Its position goes through the one-argument World2Anchor,
                // while UI targets pass the game form's camera.
                case "Point_SliceStar_Begin":
                    {
                        Star star = null;
                        foreach (Star s in GameController.active.starCtrl.stars)
                        {
                            if (s.type == Star.enType.Score)
                            {
                                star = s;
                                break;
                            }
                        }

                        Vector3 pos = World2Anchor(star.position);
                         
                        UIController gameUiCtrl = UIMgr.Get(UUID.Game);
                        UIMask_Touch mask = Call<UIMask_Touch>("getTouchMask"); 
                        Utility.CustomSetActive(mask.gameObject, true);
                        mask.SetMaskCircle(pos, 40);
                        Utility.CustomSetActive(view.hintMaskImg.gameObject, false);

                        // Moving down by 40, the circle's radius, puts the arrow anchor on the
                        // circle's lower edge.
                        pos.y -= 40;
                        SetArrowUpAnimation(pos, 50);
                        break;
                    }

                // Same as Point_SliceStar_Begin, but targets the first star whose type is
                // TimeScale, Shield or Bomb.
                case "Point_SliceStar2_Begin":
                    {
                        Star star = null;
                        foreach (Star s in GameController.active.starCtrl.stars)
                        {
                            if (s.type == Star.enType.TimeScale || s.type == Star.enType.Shield || s.type == Star.enType.Bomb)
                            {
                                star = s;
                                break;
                            }
                        }

                        Vector3 pos = World2Anchor(star.position);

                        UIController gameUiCtrl = UIMgr.Get(UUID.Game);
                        UIMask_Touch mask = Call<UIMask_Touch>("getTouchMask");
                        Utility.CustomSetActive(mask.gameObject, true);
                        mask.SetMaskCircle(pos, 40);
                        Utility.CustomSetActive(view.hintMaskImg.gameObject, false);

                        pos.y -= 40;
                        SetArrowUpAnimation(pos, 50);
                        break;
                    }

                // args[0] is a world position. The circle has radius 75, and a hand pointer
                // replaces the arrow.
                case "Point_Bonus_Begin":
                    { 

                        Vector3 pos = World2Anchor((Vector3)args[0]);

                        UIMask_Touch mask = Call<UIMask_Touch>("getTouchMask");
                        Utility.CustomSetActive(mask.gameObject, true);
                        mask.SetMaskCircle(pos, 75);
                        Utility.CustomSetActive(view.hintMaskImg.gameObject, false);

                        SetHandAnimation(pos, 50);
                        break;
                    }

                // Targets the game window's first booster button. The anchor moves up by 75 to the
                // circle's top edge, and the arrow points down onto it.
                case "Point_PowerSlash_Begin":
                    {
                        GameCtrl gameUiCtrl = UIMgr.Get(UUID.Game) as GameCtrl;
                        RectTransform slashBtn = gameUiCtrl.view.btnBooster[0].transform as RectTransform;
                        UIMask_Touch mask = Call<UIMask_Touch>("getTouchMask");
                        Vector3 pos = World2Anchor(slashBtn.transform.position, gameUiCtrl.GetView().uiform.GetCamera());

                        Utility.CustomSetActive(mask.gameObject, true);
                        mask.SetMaskCircle(pos, 75);
                        Utility.CustomSetActive(view.hintMaskImg.gameObject, false);

                        pos.y += 75;
                        SetArrowDownAnimation(pos, 50);
                        break;
                    }

                // args[0] is the action the popup runs after the player presses its get button.
                case "Popup_Get_PowerSlash":
                    {
                        getPopup.Show((System.Action)args[0]);
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns the view's masks for getFadeMask and getTouchMask; T must match the stored type
        /// or the cast throws. Any other key goes to the base class without its args.
        /// </summary>
        public override T Call<T>(string msgKey, params object[] args)
        {
            switch (msgKey)
            {
                case "getFadeMask":
                    {
                        return (T)(object)view.fadeMask;
                    }

                case "getTouchMask": 
                    {
                        return (T)(object)view.touchMask;
                    }
            }
            return base.Call<T>(msgKey);
        }

        private void Tutorial_Point(string key, string tips, System.Action callback)
        {

        }
         
        private void Tutorial_Point(string key,string tips , System.Action callback , Vector3 position, Vector2 size, bool isLocalPos)
        {
            
        }

        private void Tutorial_Touch(string key, string tips, System.Action callback , Vector3 position ,Vector2 size, bool isLocalPos)
        {
             
        }

        private System.Action m_maskClick;
        /// <summary>
        /// The queue is copied and cleared before it runs, so a handler that queues a new one
        /// through Call keeps it for the next click instead of having it wiped.
        /// </summary>
        private void OnMaskClick()
        { 
            System.Action temp = m_maskClick;
            m_maskClick = null;
            if (temp != null)
            {
                temp();
            }
        }

        private System.Action m_targetClick;
        private void OnTargetClick()
        { 
            System.Action temp = m_targetClick;
            m_targetClick = null;
            if (temp != null)
            {
                temp();
            }
        }

        /// <summary>
        /// Shows only the up arrow and loops it. The target is moved down by half the arrow's
        /// height, and the arrow starts 50 lower, rises to the target in half a second, fades out
        /// in half a second, then restarts. With pos.y -220 and an arrow height of 60, the target
        /// is -250 and the start is -300.
        /// </summary>
        void SetArrowUpAnimation(Vector2 pos,float rangle)
        {
            Utility.CustomSetActive(view.arrowUp.gameObject, true);
            Utility.CustomSetActive(view.arrowDown.gameObject, false);
            Utility.CustomSetActive(view.arrowHand.gameObject, false);

            Image image = view.arrowUp;
            // The sequence uses the image as its id, so this kill removes the previous loop before
            // a new one starts. Autokill is off, so each loop lives until it is killed.
            DOTween.Kill(image);
            pos.y -= image.rectTransform.rect.size.y * 0.5f;
            image.rectTransform.anchoredPosition = pos + new Vector2(0, -50);
            image.color = Color.white;
            Sequence mSequence = DOTween.Sequence();
            Tweener posDown = image.rectTransform.DOAnchorPosY(pos.y, 0.5f, false).SetLoops(-1, LoopType.Restart).SetEase(Ease.InOutSine);
            mSequence.Append(posDown);
            Tweener fade = image.DOFade(0, 0.5f);
            mSequence.Append(fade);
            mSequence.SetLoops(-1, LoopType.Restart).SetAutoKill(false).SetUpdate(true).SetId(image).Play();

        }

        /// <summary>
        /// Mirrors SetArrowUpAnimation: the down arrow is raised by half its height, starts 50
        /// above that point, and drops onto it before fading.
        /// </summary>
        void SetArrowDownAnimation(Vector2 pos, float rangle)
        {
            Utility.CustomSetActive(view.arrowUp.gameObject, false);
            Utility.CustomSetActive(view.arrowDown.gameObject, true);
            Utility.CustomSetActive(view.arrowHand.gameObject, false);

            Image image = view.arrowDown;
            DOTween.Kill(image);
            pos.y += image.rectTransform.rect.size.y * 0.5f;
            image.rectTransform.anchoredPosition = pos + new Vector2(0, 50);
            image.color = Color.white;
            Sequence mSequence = DOTween.Sequence();
            Tweener posDown = image.rectTransform.DOAnchorPosY(pos.y, 0.5f, false).SetLoops(-1, LoopType.Restart).SetEase(Ease.InOutSine);
            mSequence.Append(posDown);
            Tweener fade = image.DOFade(0, 0.5f);
            mSequence.Append(fade);
            mSequence.SetLoops(-1, LoopType.Restart).SetAutoKill(false).SetUpdate(true).SetId(image).Play();

        }

        /// <summary>
        /// The hand is offset right by half its width and down by half its height from pos. It
        /// starts a further (50, -50) away and slides diagonally onto that spot before fading,
        /// looping like the arrows.
        /// </summary>
        void SetHandAnimation(Vector2 pos, float rangle)
        {
            Utility.CustomSetActive(view.arrowUp.gameObject, false);
            Utility.CustomSetActive(view.arrowDown.gameObject, false);
            Utility.CustomSetActive(view.arrowHand.gameObject, true);

            Image image = view.arrowHand;
            DOTween.Kill(image);
            Vector2 size = image.rectTransform.rect.size * 0.5f;
            pos.x += size.x;
            pos.y -= size.y;
            image.rectTransform.anchoredPosition = pos + new Vector2(50,-50);
            image.color = Color.white;
            Sequence mSequence = DOTween.Sequence();
            Tweener posDown = image.rectTransform.DOAnchorPos(pos, 0.5f, false).SetLoops(-1, LoopType.Restart).SetEase(Ease.InOutSine);
            mSequence.Append(posDown);
            Tweener fade = image.DOFade(0, 0.5f);
            mSequence.Append(fade);
            mSequence.SetLoops(-1, LoopType.Restart).SetAutoKill(false).SetUpdate(true).SetId(image).Play();
        }

    }
}
