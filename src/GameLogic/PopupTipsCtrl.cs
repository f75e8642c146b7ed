/*
 * Drives the tips popup, which shows short floating text tips under the view's "Common" root and a
 * modal message box that drops in from above. Call routes "PopupTips" to PopupTips and
 * "ShowMessageBox" to UIMessageBox.Show. PopupTips sizes the root, places a new tip below the
 * previous one and starts its tween. When a tween completes, RemoveTopTips destroys the oldest tip
 * and shrinks the root to zero once none are left. InitView builds the message box, which reads
 * view, so SetView must come first.
 */
using DG.Tweening;
using GameCore;
using GameCore.UGUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameLogic
{
    public class PopupTipsCtrl : UIController
    {
        public PopupTipsView view { get; private set; }
        public override void SetView(UIView v)
        {
            base.SetView(v);
            view = v as PopupTipsView;
        }

        UIMessageBox msgBox;

        /// <summary>
        /// Loaded again on every PopupTips call, and its prefab's height sets the spacing between
        /// tips.
        /// </summary>
        static readonly string pfb_Txt_Lock = "assets/bundle/prefabs/ugui/bc/BcTextItem.prefab";
        RectTransform m_tipsItemPrefab;
        /// <summary>
        /// Oldest tip first. RemoveTopTips always takes index 0, so it relies on tips finishing in
        /// the order they were created.
        /// </summary>
        List<RectTransform> m_tipsItems = new List<RectTransform>(32);
        Stack<RectTransform> m_pools = new Stack<RectTransform>();
        /// <summary>
        /// Sets the duration of the moving tween as 640 * 0.01 / speed. At 10 that is 0.64 seconds.
        /// </summary>
        public float speed = 10f;
        int m_tipsNum;   // 当前屏幕中节点数量
        /// <summary>
        /// Current height of the tips root. It is raised when a new tip would overlap the newest
        /// one and reset to 0 when the count reaches zero.
        /// </summary>
        float m_tipsRootHeight;
        /// <summary>
        /// Upward travel distance of a non-fading tip, and the numerator of its duration.
        /// </summary>
        const float SceenHeight = 640f;

        public class UIMessageBox : UIPopup
        {
            private PopupTipsCtrl uiCtrl;

            public RectTransform container;
            public RectTransform root;
            public CUIButton btnClose;
            public CUIButton btn1;
            public CUIButton btn2;
            public Text btnText1;
            public Text btnText2;
            public Text txtMessage;

            private Vector2 originPos;

            public UIMessageBox(PopupTipsCtrl uiCtrl)
            {
                this.uiCtrl = uiCtrl;
                container = uiCtrl.view.Get<RectTransform>("@dlg1");
                root = container.Find("win").transform as RectTransform;
                btnClose = root.Find("btnClose").GetComponent<CUIButton>();
                btn1 = root.Find("btns/btn1").GetComponent<CUIButton>();
                btn2 = root.Find("btns/btn2").GetComponent<CUIButton>();
                btnText1 = root.Find("btns/btn1/text").GetComponent<Text>();
                btnText2 = root.Find("btns/btn2/text").GetComponent<Text>();
                txtMessage = root.Find("content/message").GetComponent<Text>();

                btnClose.onClick.AddListener(OnCloseClick);
                originPos = root.anchoredPosition;
                Utility.CustomSetActive(container.gameObject, false);
            }

            /// <summary>
            /// Reports false while the box is hidden, so the key is not consumed. Otherwise it
            /// closes the box.
            /// </summary>
            public bool OnKeyCodeBack()
            {
                if (!isShow)
                    return false;
                OnCloseClick();
                return true;
            }

            /// <summary>
            /// Slides the panel up to 2600 * scale.y over 0.6 seconds and only hides the container
            /// when that finishes, after which it runs the callback. The Esc handler is removed and
            /// base.Close runs immediately, not at the end of the animation.
            /// </summary>
            public override void Close(Action callback = null)
            {
                Vector2 scale = uiCtrl.view.uiform.GetScale();

                root.DOLocalMoveY(2600f * scale.y, 0.6f)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    Utility.CustomSetActive(container.gameObject, false);
                    if (callback != null)
                        callback();
                })
                .Play();

                CSingleton<EscKeyHandlerMgr>.Instance.UnRegisterBackupKey(enumEscKeyHandlerSort.enumEscKeyHandlerSort_Tips);
                base.Close(null);
            }

            /// <summary>
            /// A button appears only when its text is non-null, so the box can have zero, one or
            /// two buttons. Each click closes the box first and then runs its callback, if any.
            /// </summary>
            public void Show(string msg,
                            string btnTxt1 = null,
                            Action callback1 = null,
                            string btnTxt2 = null,
                            Action callback2 = null)
            {
                txtMessage.text = msg;

                if (btnTxt1 != null)
                {
                    btnText1.text = btnTxt1;
                    Utility.CustomSetActive(btn1.gameObject, true);
                    // Clearing old listeners keeps repeated shows from stacking callbacks from
                    // earlier messages.
                    btn1.onClick.RemoveAllListeners();
                    btn1.onClick.AddListener(() =>
                    {
                        Close(null);
                        callback1?.Invoke();
                    });
                }
                else
                {
                    Utility.CustomSetActive(btn1.gameObject, false);
                }

                if (btnTxt2 != null)
                {
                    btnText2.text = btnTxt2;
                    Utility.CustomSetActive(btn2.gameObject, true);
                    btn2.onClick.RemoveAllListeners();
                    btn2.onClick.AddListener(() =>
                    {
                        Close(null);
                        callback2?.Invoke();
                    });
                }
                else
                {
                    Utility.CustomSetActive(btn2.gameObject, false);
                }

                Show();
                CSingleton<EscKeyHandlerMgr>.Instance.RegisterBackupKey(OnKeyCodeBack, enumEscKeyHandlerSort.enumEscKeyHandlerSort_Tips);
            }

            /// <summary>
            /// Places the panel 2000 * scale.y above, makes it visible, then bounces it down to the
            /// saved resting Y over 0.6 seconds.
            /// </summary>
            public override void Show(Action callback = null)
            {
                Vector2 scale = uiCtrl.view.uiform.GetScale();
                root.anchoredPosition = new Vector2(0f, 2000f * scale.y);
                Utility.CustomSetActive(container.gameObject, true);
                root.DOLocalMoveY(originPos.y, 0.6f)
                    .SetEase(Ease.OutBounce)
                    .OnComplete(() =>
                   {
                       if (callback != null)
                           callback();
                   })
                    .Play();
                base.Show(null);
            }

            private void OnCloseClick()
            {
                 Close();
            }
        }

        /// <summary>
        /// The message box constructor reads view, so this depends on SetView having been called
        /// first.
        /// </summary>
        public override void InitView()
        {
            base.InitView();

            msgBox = new UIMessageBox(this);
        }

        /// <summary>
        /// Stretches the tip across the root's top edge with a bottom-centre pivot, so an anchored
        /// Y of -h puts its bottom h units below the top.
        /// </summary>
        void SetupTransform(RectTransform rectTransform)
        {
            rectTransform.anchorMin = new Vector2(0, 1);
            rectTransform.anchorMax = new Vector2(1, 1);
            rectTransform.pivot = new Vector2(0.5f, 0);
        }

        /// <summary>
        /// Each call adds one to the live count that RemoveTopTips subtracts from. Both tween paths
        /// use SetUpdate(true), so they run on unscaled time and keep playing while the game's time
        /// scale is paused. With fade-out, the tip fades to 0 over 2 seconds and is then removed.
        /// Otherwise, after a 1-second delay, it fades to 0.4 and rises 640 units over 640 * 0.01 /
        /// speed seconds, and is removed when the move ends.
        /// </summary>
        void PlayTipsTween(RectTransform trans, float startY, float height, bool bFadeout = true)
        {
            m_tipsNum++;
            float distanceProp = SceenHeight;
            if (distanceProp < 0)
            {
                RemoveTopTips();
                return;
            }
            if (bFadeout)
            {
                trans.GetComponent<CanvasGroup>()
                    .DOFade(0f, 2.0f)  //每提示消失时间调整到2秒
                    .SetUpdate(true)
                    .SetEase(Ease.Linear)
                    .OnComplete(RemoveTopTips)  // Remove Popupbox
                    .Play();
            }
            else
            {
                trans.GetComponent<CanvasGroup>()
                     .DOFade(0.4f, distanceProp * 0.01f / speed)
                     .SetUpdate(true)
                     .SetEase(Ease.Linear)
                     .SetDelay(1)
                     .Play();
                trans.DOBlendableLocalMoveBy(new Vector3(0f, distanceProp, 0f), distanceProp * 0.01f / speed)
                     .SetUpdate(true)
                     .SetEase(Ease.Linear)
                     .OnComplete(() =>
                     {
                         RemoveTopTips();
                     })  // Remove Popupbox
                     .SetDelay(1)
                     .Play();
            }
        }

        /// <summary>
        /// Removes the oldest tip regardless of which tween triggered it. Once the count hits zero,
        /// the root collapses to 0 height so the next tip starts fresh.
        /// </summary>
        void RemoveTopTips()
        {
            m_tipsNum--;
            RectTransform trans = m_tipsItems[0];
            m_tipsItems.RemoveAt(0);
            GameObject.Destroy(trans.gameObject);

            if (m_tipsNum == 0)
            {
                m_tipsRootHeight = 0;
                view.m_commonTipsRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_tipsRootHeight);
            }
        }

        void PushToPool(RectTransform trans)
        {
            m_pools.Push(trans);
            Utility.CustomSetActive(trans.gameObject, false);
        }

        RectTransform GetTipsItem()
        {
            if (m_pools.Count > 0)
            {
                return m_pools.Pop();
            }
            return GameObject.Instantiate<RectTransform>(m_tipsItemPrefab);
        }

        public override void Call(string msgKey, params object[] args)
        {
            switch (msgKey)
            {
                case "PopupTips":
                    // Tips sent through Call never fade out; they take the rising path.
                    string str = (string)args[0];
                    PopupTips(str, false);
                    break;
                case "ShowMessageBox":
                    string aa = (string)args[0];
                    string btnTxt1 = null;
                    string btnTxt2 = null;
                    Action callback1 = null;
                    Action callback2 = null;
                    // Expects 1, 3 or 5 arguments, pairing each button text with its callback.
                    // Passing exactly 2 or 4 makes the next index read throw.
                    if (args.Length > 1)
                    {
                        btnTxt1 = (string)args[1];
                        callback1 = (Action)args[2];
                    }
                    if (args.Length > 3)
                    {
                        btnTxt2 = (string)args[3];
                        callback2 = (Action)args[4];
                    }

                    msgBox.Show(aa, btnTxt1, callback1, btnTxt2, callback2);
                    break;
            }
        }

        /// <summary>
        /// The prefab is loaded synchronously, and its rect height becomes the row height for
        /// spacing.
        /// </summary>
        public void PopupTips(string strMsg, bool bFadeout = true)
        {
            CAsset asset = ABSystem.game.LoadImme(AbTag.Global, enResType.Prefab, pfb_Txt_Lock);

            float iTipsHeight = (asset.resPrefab.transform as RectTransform).rect.size.y;
            if (m_tipsItems.Count > 0)
            {
                var lastOne = m_tipsItems[m_tipsItems.Count - 1];
                // The newest tip starts at -m_tipsRootHeight and rises. With a height of 60, a tip
                // still at -60 gives 60 - 60 = 0 < 60, so the root grows to 120 and the new tip
                // goes at -120 below it. If that tip has already risen to +10, 60 + 10 = 70 is not
                // below 60, so the new tip reuses -60.
                if (m_tipsRootHeight + lastOne.anchoredPosition.y < iTipsHeight)
                {
                    float height = view.m_commonTipsRoot.rect.height;
                    m_tipsRootHeight = height + iTipsHeight;
                    view.m_commonTipsRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_tipsRootHeight);
                }
            }
            else
            {
                m_tipsRootHeight = iTipsHeight;
                view.m_commonTipsRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_tipsRootHeight);
            }
            RectTransform tips = asset.Instantiate().transform as RectTransform;
            // Passing false keeps local layout values rather than world position, so the anchors
            // set next apply relative to the root.
            tips.SetParent(view.m_commonTipsRoot, false);
            SetupTransform(tips);
            tips.anchoredPosition = new Vector2(0f, -m_tipsRootHeight);
            m_tipsItems.Add(tips);
            tips.Find("Text").GetComponent<Text>().text = strMsg;

            PlayTipsTween(tips, -m_tipsRootHeight, iTipsHeight, bFadeout);
        }
    }
}
