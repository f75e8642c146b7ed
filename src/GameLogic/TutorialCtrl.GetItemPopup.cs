/*
 * Runs the tutorial's item popup: the constructor finds the popup nodes under the tutorial view
 * and wires the get button. Show makes the container visible and scales the window up from zero,
 * and the caller's action is stored only once that tween finishes. A press on get scales the
 * window back down, hides the container and then runs the stored action. Tweens use
 * SetUpdate(true), so they run on unscaled time and still play while Time.timeScale is zero.
 */
using UnityEngine;
using GameCore.UGUI;
using DG.Tweening;
using System;
using UnityEngine.Events;

namespace GameLogic
{
    public partial class TutorialCtrl
    {
        private class UIGetItemPopup : UIPopup
        {
            TutorialCtrl uiCtrl;
            public RectTransform container;
            public RectTransform root;
            public CUIButton btnGet;
            public UIGetItemPopup(TutorialCtrl uiCtrl)
            {
                this.uiCtrl = uiCtrl;
                this.container = uiCtrl.view.Get<RectTransform>("@Pupop_Item");
                this.root = container.Find("win").transform as RectTransform;
                // The container starts hidden, and Show is what makes it visible again.
                Utility.CustomSetActive(this.container.gameObject, false);
                btnGet = root.Find("btnGet").GetComponent<CUIButton>();
                btnGet.onClick.AddListener(OnGetClick);
            }
            public override void Close(Action callback = null)
            {
                root.DOScale(0, 0.5f).SetUpdate(true).OnComplete(() =>
                {
                    Utility.CustomSetActive(this.container.gameObject, false);
                    if (callback != null)
                    {
                        callback();
                    }
                }).Play();
            }
            public override void Show(Action callback = null)
            {
                Utility.CustomSetActive(this.container.gameObject, true);
                // Killing a running close tween stops its callback from hiding the container that
                // was just shown.
                root.DOKill();
                root.transform.localScale = Vector3.zero;
                root.DOScale(Vector3.one, 0.5f).SetUpdate(true).OnComplete(() =>
                {
                    m_getAction = callback;
                }).Play();

            }

            Action m_getAction;

            void OnGetClick()
            {
                // A press before the show tween ends finds no stored action, so the popup just
                // closes. The action is copied and cleared before it runs, so each Show fires it
                // at most once.
                Close(() =>
                {
                    if (m_getAction == null)
                    {
                        return;
                    }
                    Close();
                    Action temp = m_getAction;
                    this.m_getAction = null;
                    temp();
                });
            }
        }
    }
}
