/*
 * Runs two purchase popups that slide in from above the screen and bounce into place. Call routes
 * messages: "ShowBuyItem" stores a callback and opens a list popup filled from game setting 108,
 * "ShowBuyItem2" opens a single-item confirm popup from a given setting, and "RefreshBuyItemPopup"
 * refills the list. Clicking a list entry opens the confirm popup. Confirming spends item 1002
 * through PlayerData; on success the popup closes, a tip appears, the items are granted and the
 * list refreshes, and on failure the shop opens. InitView must run after SetView, because both
 * popup constructors look up their controls through view.
 */
using DG.Tweening;
using GameCore;
using GameCore.UGUI;
using System;
using System.Collections.Generic;
using pb2;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameLogic
{
    public class BuyItemCtrl : UIController
    {
        /// <summary>
        /// Set by the "ShowBuyItem" message and invoked with the list popup when that popup's play
        /// button is pressed.
        /// </summary>
        private Action<UIPopup> callback;
        public BuyItemView view { get; private set; }
        public BuyItemModel model { get; private set; }
        private UIBuyItemPopup buyItemPopup;
        private UIBuyItemPopup2 buyItemPopup2;
        public override void SetModel(UIModel m)
        {
            base.SetModel(m);
            // The cast uses as, so model is null when the supplied model is not a BuyItemModel.
            model = baseModel as BuyItemModel;
        }
        public override void SetView(UIView m)
        {
            base.SetView(m);
            view = baseView as BuyItemView;
        }

        public override void InitView()
        {
            base.InitView();
            // Each popup constructor reads its controls from view, so SetView must already have
            // run.
            buyItemPopup = new UIBuyItemPopup(this);
            buyItemPopup2 = new UIBuyItemPopup2(this);
        }
        public override void Call(string msgKey, params object[] args)
        {
            switch (msgKey)
            {
                case "ShowBuyItem":
                    // args[0] must be an Action<UIPopup>; any other type makes this cast throw.
                    callback = (Action<UIPopup>)args[0];
                    buyItemPopup.Show();
                    break;
                case "ShowBuyItem2":
                    {
                        // args[0] is a setting id whose int array is read as item id, reward count
                        // and cost, so it needs at least three entries.
                        int id = (int)args[0];
                        var settting = GameDataMgr.Instance.cfg.GetGameSettingById(id);
                        var item = GameDataMgr.Instance.cfg.GetItemById(settting.IntArrValue[0]);
                        buyItemPopup2.Show(item, settting.IntArrValue[1], settting.IntArrValue[2]);
                    }
                    break;
                case "RefreshBuyItemPopup":
                    buyItemPopup.Refresh();
                    break;
            }
        }

        /// <summary>
        /// One list entry, cloned from the template. It keeps its item, reward count and cost so
        /// that a click can forward them to the confirm popup.
        /// </summary>
        public class Item
        {
            private BuyItemCtrl uiCtrl;
            public Transform transform;
            public GameObject gameObject;
            public Text amount;
            public Image imgIcon;
            private t_Item cfg;
            private int cost;
            private int rewardNum;
            public Item(BuyItemCtrl uiCtrl, Transform itemRoot, GameObject tplItem)
            {
                this.uiCtrl = uiCtrl;
                gameObject = GameObject.Instantiate<GameObject>(tplItem);
                transform = gameObject.transform;
                // Passing false keeps the template's local layout instead of preserving its world
                // position under the new parent.
                transform.SetParent(itemRoot, false);
                // The template is hidden by the list popup's constructor, so each clone has to be
                // switched on.
                Utility.CustomSetActive(gameObject, true);
                imgIcon = transform.Find("icon").GetComponent<Image>();
                amount = transform.Find("num/Text").GetComponent<Text>();
                gameObject.GetComponent<CUIButton>().onClick.AddListener(OnClick);
            }
            public void SetData(int id, int num, int cost)
            {
                cfg = GameDataMgr.Instance.cfg.GetItemById(id);
                this.cost = cost;
                rewardNum = num;
                amount.text = "" + num;
                CAtlasMgr.Instance.SetSprite(imgIcon, enAtlas.Item, cfg.Icon, true, false);
            }
            private void OnClick()
            {
                // Reaches the outer controller's private confirm popup, which nested classes may
                // access.
                uiCtrl.buyItemPopup2.Show(cfg, rewardNum, cost);
            }
        }
        private class UIBuyItemPopup : UIPopup
        {
            private BuyItemCtrl uiCtrl;

            public RectTransform container;
            public RectTransform root;
            public CUIButton btnClose;
            public CUIButton btnPlay;

            public Transform itemRoot;
            public GameObject tplItem;
            List<Item> items = new List<Item>();
            private Vector2 originPos;
            public UIBuyItemPopup(BuyItemCtrl uiCtrl)
            {
                this.uiCtrl = uiCtrl;
                container = uiCtrl.view.Get<RectTransform>("@Pupop_BuyItem");
                root = container.Find("win").transform as RectTransform;
                btnClose = root.Find("btnClose").GetComponent<CUIButton>();
                btnPlay = root.Find("btnPlay").GetComponent<CUIButton>();

                btnClose.onClick.AddListener(OnCloseClick);
                btnPlay.onClick.AddListener(OnPlayClick);
                // The resting position is recorded before anything moves; Show tweens back to it.
                originPos = root.anchoredPosition;
                Utility.CustomSetActive(container.gameObject, false);

                itemRoot = root.Find("items");
                tplItem = root.Find("items/tpl").gameObject;
                // The template stays hidden so that only its clones appear in the list.
                Utility.CustomSetActive(tplItem, false);
            }

            public override void Close(Action callback = null)
            {
                var scaleRatio = uiCtrl.view.uiform.GetScale();
                // Slides the window up to 2600 times the form's vertical scale, linearly over 0.6
                // seconds, and hides the container only once the tween finishes.
                root.DOLocalMoveY(2600 * scaleRatio.y, 0.6f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    Utility.CustomSetActive(container.gameObject, false);
                    callback?.Invoke();
                }).Play();
                // Runs immediately rather than after the animation. Both popups register and
                // unregister under this same sort value.
                CSingleton<EscKeyHandlerMgr>.Instance.UnRegisterBackupKey(enumEscKeyHandlerSort.enumEscKeyHandlerSort_GameBuyItem);
            }

            public bool OnKeyCodeBack()
            {
                OnCloseClick();
                // Closes the popup when the back key handler fires and always returns true.
                return true;
            }

            public override void Show(Action callback = null)
            {
                // Refreshing first means the list reflects the current setting before the window
                // appears.
                Refresh();
                var scaleRatio = uiCtrl.view.uiform.GetScale();
                // Starts the window 2000 scaled units above its place, then bounces it down to the
                // recorded y over 0.6 seconds.
                root.anchoredPosition = new Vector2(0, 2000 * scaleRatio.y);
                Utility.CustomSetActive(container.gameObject, true);
                root.DOLocalMoveY(originPos.y, 0.6f).SetEase(Ease.OutBounce).OnComplete(() =>
                {
                    callback?.Invoke();
                }).Play();
                CSingleton<EscKeyHandlerMgr>.Instance.RegisterBackupKey(OnKeyCodeBack, enumEscKeyHandlerSort.enumEscKeyHandlerSort_GameBuyItem);
            }
            private void OnCloseClick()
            {
                Close(null);
            }
            private void OnPlayClick()
            {
                // Hands this popup to whoever sent "ShowBuyItem", so that code decides what
                // playing means and can close it.
                uiCtrl.callback(this);
            }

            public void Refresh()
            {
                // Setting 108 is a flat array of triples: item id, reward count, cost.
                var settings = GameDataMgr.Instance.cfg.GetGameSettingById(108).IntArrValue;
                // Integer division drops leftover entries. For example, 7 values give 2 entries
                // and the seventh value is ignored.
                var num = settings.Count / 3;
                // Entries are only ever added, never destroyed, so the pool grows to the largest
                // count seen so far.
                if (items.Count < num)
                {
                    for (int i = items.Count; i < num; i++)
                    {
                        items.Add(new Item(uiCtrl, itemRoot, tplItem));
                    }
                }
                for (int i = 0; i < items.Count; i++)
                {
                    // Surplus pooled entries are hidden rather than removed. For example, if 4
                    // entries exist and the setting now yields 2, entries 2 and 3 are hidden.
                    var _isShow = i < num;
                    Utility.CustomSetActive(items[i].gameObject, _isShow);
                    if (_isShow)
                    {
                        items[i].SetData(settings[i * 3], settings[i * 3 + 1], settings[i * 3 + 2]);
                    }
                }
            }
        }
        /// <summary>
        /// Confirm popup for a single purchase. It shows one item with its reward count and cost,
        /// then spends the cost and grants the reward.
        /// </summary>
        private class UIBuyItemPopup2 : UIPopup
        {
            private BuyItemCtrl uiCtrl;

            public RectTransform container;
            public RectTransform root;
            public CUIButton btnClose;
            public CUIButton btnPlay;

            public Text title;
            public Image imgIcon;
            public Text txtNum;

            private Vector2 originPos;

            private t_Item cfg;
            private int cost;
            private int rewardNum;
            /// <summary>
            /// Fetched once in the constructor and reused for every icon this popup sets.
            /// </summary>
            private CAtlasData atlas;

            private Text txtCost;
            /// <summary>
            /// Holds the translated item name cached by SetInfo and reused in the success tip text.
            /// </summary>
            private string name = "";
            public UIBuyItemPopup2(BuyItemCtrl uiCtrl)
            {
                this.uiCtrl = uiCtrl;
                container = uiCtrl.view.Get<RectTransform>("@Pupop_BuyItem2");
                root = container.Find("win").transform as RectTransform;
                btnClose = root.Find("btnClose").GetComponent<CUIButton>();
                btnPlay = root.Find("btnPlay").GetComponent<CUIButton>();
                txtCost = root.Find("btnPlay/Text").GetComponent<Text>();

                title = root.Find("title").GetComponent<Text>();
                txtNum = root.Find("items/01/num/Text").GetComponent<Text>();
                imgIcon = root.Find("items/01/icon").GetComponent<Image>();

                btnClose.onClick.AddListener(OnCloseClick);
                btnPlay.onClick.AddListener(OnPlayClick);
                originPos = root.anchoredPosition;
                Utility.CustomSetActive(container.gameObject, false);
                atlas = CAtlasMgr.Instance.Get(enAtlas.Item);
            }

            public override void Close(Action callback = null)
            {
                var scaleRatio = uiCtrl.view.uiform.GetScale();
                root.DOLocalMoveY(2600 * scaleRatio.y, 0.6f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    Utility.CustomSetActive(container.gameObject, false);
                    callback?.Invoke();
                    // Unlike the list popup, this popup unregisters the back key only after its
                    // slide-out animation completes.
                    CSingleton<EscKeyHandlerMgr>.Instance.UnRegisterBackupKey(enumEscKeyHandlerSort.enumEscKeyHandlerSort_GameBuyItem);
                }).Play();
            }

            public bool OnKeyCodeBack()
            {
                OnCloseClick();
                return true;
            }

            public void Show(t_Item cfg, int rewardNum, int cost)
            {
                // These fields must be assigned before the parameterless Show, because SetInfo
                // reads all three.
                this.cfg = cfg;
                this.cost = cost; 
                this.rewardNum = rewardNum;
                Show();
            }

            public override void Show(Action callback = null)
            {

                // Reads cfg, so the popup has to be opened through the three-argument overload or
                // after it.
                SetInfo();
                var scaleRatio = uiCtrl.view.uiform.GetScale();
                root.anchoredPosition = new Vector2(0, 2000 * scaleRatio.y);
                Utility.CustomSetActive(container.gameObject, true);
                root.DOLocalMoveY(originPos.y, 0.6f).SetEase(Ease.OutBounce).OnComplete(() =>
                 {
                     callback?.Invoke();
                 }).Play();
                CSingleton<EscKeyHandlerMgr>.Instance.RegisterBackupKey(OnKeyCodeBack, enumEscKeyHandlerSort.enumEscKeyHandlerSort_GameBuyItem);
            }
            private void OnCloseClick()
            {
                Close(null);
            }
            private void OnPlayClick()
            {
                // Spends cost units of item 1002. Only after the close animation finishes does the
                // success path show the tip, add the reward and refresh the list.
                CSingleton<PlayerData>.Instance.UseItem(1002, cost, sucCallback: () =>
                {
                    Close(() =>
                    {
                        UIMgr.Get(UUID.PopupTips).Call("PopupTips", name + "+" + rewardNum);
                        CSingleton<PlayerData>.Instance.AddItemNum(cfg.ID, rewardNum);
                        // Sent through the controller so the list popup re-reads setting 108, even
                        // while it is hidden.
                        uiCtrl.Call("RefreshBuyItemPopup");
                    });
                },
                failCallback: () =>
                {
                    // On failure the confirm popup stays open and the shop form is opened with the
                    // "BuyCoins" message.
                    UIMgr.Open(UUID.Shop).Call("BuyCoins");
                });
            }

            private void SetInfo()
            {
                name = Singleton<TextManager>.Instance.GetText(cfg.Name);
                title.text = name;
                // A plus sign is prefixed, so a reward of 5 shows as "+5".
                txtNum.text = "+"+rewardNum;
                txtCost.text = "" + cost;
                atlas.SetSprite(imgIcon, cfg.Icon, true, true);
            }
        }
    }

    /// <summary>
    /// Has no members; SetModel casts the base model to this type.
    /// </summary>
    public class BuyItemModel : UIModel
    {
    }
}
