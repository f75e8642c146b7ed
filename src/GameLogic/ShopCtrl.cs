/*
 * Runs a two-tab shop screen, with offers on tab 0 and coin packs on tab 1. Each tab fills a
 * CUITableView through the cell create and init callbacks that InitView sets up. SetModel and
 * SetView must run before InitView, because InitView and the UIBuyItemPopup constructor read the
 * view, and the tab handlers read the model's offers, coins and gpItems. A purchase follows the
 * config's Type1: 1 goes through the GooglePay SDK entry after an AppsFlyer event, 2 spends item
 * 1002 through PlayerData.UseItem, and 3 plays an Admob rewarded video. Rewards go into PlayerData
 * first; the shared popup then slides in and, once closed, shows one tip per reward.
 */
using DG.Tweening;
using GameCore;
using GameCore.UGUI;
using pb2;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace GameLogic
{
    /// <summary>
    /// The coin-shortfall paths reopen UUID.Shop with "BuyCoins", which Call routes to the coins
    /// tab of this controller.
    /// </summary>
    public class ShopCtrl : UIController
    {
        /// <summary>
        /// Typed copy of baseView, set by SetView; an as cast leaves it null if the base view is of
        /// another type.
        /// </summary>
        public ShopView view { get; private set; }

        /// <summary>
        /// Typed copy of baseModel, set by SetModel with the same as cast.
        /// </summary>
        public ShopModel model { get; private set; }

        /// <summary>
        /// Tab initialisers indexed like view.tabs and view.frames: entry 0 fills offers and entry
        /// 1 fills coins; OnTabClick runs the entry for the chosen tab.
        /// </summary>
        public System.Action[] initAction;

        /// <summary>
        /// One result popup shared by both tabs and every cell, created in InitView.
        /// </summary>
        public UIBuyItemPopup buyItemPopup;

        public override void SetModel(UIModel m)
        {
            base.SetModel(m);
            this.model = (this.baseModel as ShopModel);
        }

        public override void SetView(UIView m)
        {
            base.SetView(m);
            this.view = (this.baseView as ShopView);
        }

        /// <summary>
        /// Back-key callback registered in InitView; it closes the shop and returns true to
        /// EscKeyHandlerMgr.
        /// </summary>
        public bool OnKeyCodeBack()
        {
            this.OnCloseClick();
            return true;
        }

        /// <summary>
        /// Removes the back-key handler that InitView registered under the Shop sort key, so it
        /// does not stay registered after the screen closes.
        /// </summary>
        public override void OnClose()
        {
            CSingleton<EscKeyHandlerMgr>.Instance.UnRegisterBackupKey(enumEscKeyHandlerSort.enumEscKeyHandlerSort_Shop);
        }

        public override void InitView()
        {
            base.InitView();
            // The popup constructor reads view, so it needs SetView to have run first.
            this.buyItemPopup = new UIBuyItemPopup(this);
            this.view.btnClose.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnCloseClick));
            CSingleton<EscKeyHandlerMgr>.Instance.RegisterBackupKey(new EscKeyHandlerMgr.ESCKeyCallBack(this.OnKeyCodeBack), enumEscKeyHandlerSort.enumEscKeyHandlerSort_Shop);
            // Offer cells are cloned from view.tplOffer and parented under the table without
            // keeping world position. Each clone's CUIButton hands the whole cell to BuyOffer.
            this.view.offersTable.onCreateItem = ((int index) => 
            {
                var cell = new OfferItem(this);
                GameObject go = UnityEngine.Object.Instantiate<GameObject>(this.view.tplOffer);
                Utility.CustomSetActive(go, true);
                RectTransform rectTransform = go.GetComponent<RectTransform>();
                rectTransform.SetParent(this.view.offersTable.transform, false);
                cell.Create(index, rectTransform);
                // The lambda captures this cell object, so a click buys whatever config SetData
                // last gave the cell, not the one it was created for.
                go.GetComponent<CUIButton>().onClick.AddListener(() => 
                {
                    this.BuyOffer(cell);
                });
                return cell;
            });
            this.view.offersTable.onInitItem = new CUITableView.OnInitItem(this.OnInitOfferItem);
            // Coin cells are built the same way from view.tplCoint, and their root button hands
            // the cell to BuyCoin.
            this.view.coinsTable.onCreateItem = ((int index) =>
            {
                var cell = new CoinItem(this);
                GameObject go = UnityEngine.Object.Instantiate<GameObject>(this.view.tplCoint);
                Utility.CustomSetActive(go, true);
                RectTransform rectTransform = go.GetComponent<RectTransform>();
                rectTransform.SetParent(this.view.coinsTable.transform, false);
                cell.Create(index, rectTransform);
                go.GetComponent<CUIButton>().onClick.AddListener(() =>
                {
                    this.BuyCoin(cell);
                });
                return cell;
            });
            this.view.coinsTable.onInitItem = new CUITableView.OnInitItem(this.OnInitCoinItem);
            for (int i = 0; i < this.view.tabs.Length; i++)
            {
                // idx copies i so each listener keeps its own tab index; a toggle turning off is
                // ignored, and only the one turning on runs OnTabClick.
                int idx = i;
                this.view.tabs[i].onValueChanged.AddListener((bool b) =>
                {
                    if (b)
                    {
                        OnTabClick(idx);
                    }
                });
            }
            // The order must match the tab indices used by OnTabClick and Call: 0 for offers, 1
            // for coins.
            this.initAction = new System.Action[]
            {
                new System.Action(this.OnOffersInit),
                new System.Action(this.OnCointsInit)
            };
        }

        private void OnCloseClick()
        {
            Close();
        }

        /// <summary>
        /// Turns on only the chosen tab and its frame and turns off the rest, then rebuilds that
        /// tab's table through initAction; idx must be 0 or 1, the only entries set in InitView.
        /// </summary>
        private void OnTabClick(int idx)
        {
            for (int i = 0; i < this.view.tabs.Length; i++)
            {
                this.view.tabs[i].isOn = (i == idx);
                Utility.CustomSetActive(this.view.frames[i], i == idx);
            }
            this.initAction[idx]();
        }

        private void OnOffersInit()
        {
            // When PlayerData.IsNoAD is true, the offer with ID 1004 is removed from the model
            // list itself, so later visits find it already gone.
            for (int i = 0; i < this.model.offers.Count; i++)
            {
                if (this.model.offers[i].ID == 1004 && CSingleton<PlayerData>.Instance.IsNoAD())
                {
                    this.model.offers.RemoveAt(i);
                }
            }
            // Sizing the table leaves cell creation and binding to the onCreateItem and onInitItem
            // callbacks set in InitView.
            this.view.offersTable.SetItemCount(this.model.offers.Count);
        }

        private void OnCointsInit()
        {
            this.view.coinsTable.SetItemCount(this.model.coins.Count);
        }

        /// <summary>
        /// Binds a table cell to the offer at the same index; index must stay below offers.Count as
        /// given to SetItemCount.
        /// </summary>
        private void OnInitOfferItem(CTableCell cell, int index, int cellNum)
        {
            OfferItem item = cell as OfferItem;
            t_Offers cfg = this.model.offers[index];
            item.SetData(cfg);
        }

        private void OnInitCoinItem(CTableCell cell, int index, int cellNum)
        {
            CoinItem item = cell as CoinItem;
            t_Coins cfg = this.model.coins[index];
            item.SetData(cfg);
        }

        private void BuyOffer(OfferItem cell)
        {
            cell.OnBuyClick();
        }

        /// <summary>
        /// Store purchase of a coin pack: sends an add-to-cart event with the store ID and config
        /// price, then asks the GooglePay entry to buy cfg.GoogleID with a timestamped description
        /// and a result callback.
        /// </summary>
        private void CallSDKPay(CoinItem cell)
        {
            t_Coins cfg = cell.cfg;
            SdkMgr.Get(SdkID.AppsFlyer).SendMessage("af_add_to_cart", new object[]
            {
                cfg.GoogleID,
                cfg.Price,
                null,
                null,
                null
            });
            SdkMgr.Get(SdkID.GooglePay).SendMessage("BuyItem", new object[]
            {
                cfg.GoogleID,
                "购买金币:" + DateTime.Now,
                new System.Action<bool, string>((bool bSuc, string productID) =>
                {
                    // The result is handled one second later on a one-shot timer, which also
                    // closes the Waiting screen that BuyCoin opened.
                    CSingleton<CTimerManager>.Instance.AddTimer(1000, 1, (int a) =>
                    {
                        UIMgr.Close(UUID.Waiting);
                        if (bSuc)
                        {
                            // A success reported for a product ID other than this pack's ends the
                            // handler here.
                            if (cfg.GoogleID != productID)
                            {
                                return;
                            }
                            
                        }
                        else
                        {
                            // Failure shows the popup with text key 10054; ShowFail hides every
                            // reward slot.
                            this.buyItemPopup.ShowFail("10054");
                        }
                    });
                })
            });
        }

        public override void Call(string msgKey, params object[] args)
        {
            // BuyCoins and BuyOffers defer the tab switch through CallViewLoadEvent until the view
            // is loaded, so these messages can arrive before InitView has run.
            if (msgKey == "BuyCoins")
            {
                this.CallViewLoadEvent(delegate (UIController _)
                {
                    this.OnTabClick(1);
                });
            }
            else 
            if (msgKey == "BuyOffers")
            {
                this.CallViewLoadEvent(delegate (UIController _)
                {
                    this.OnTabClick(0);
                });
            }
            else 
            if (msgKey == "BuyItemResult")
            {
                // args[0] is the shop type as a string: "" + (int)eOffers is "0", so "0" grants
                // args[1] as t_Offers and any other value grants it as t_Coins. A mismatched
                // args[1] becomes null through the as cast.
                if ((args[0] as string) == "" + (int)enShopType.eOffers)
                {
                    this.OnTabClick(0);
                    this.OnBuyLibaoSuc((args[1] as t_Offers));
                }
                else
                {
                    this.OnTabClick(1);
                    this.OnBuyDiamondSuc((args[1] as t_Coins));
                }
            }
            else 
                base.Call(msgKey, args);
        }


        /// <summary>
        /// ItemIDs is a flat list of id, count pairs: for [1002, 50, 2001, 3], itemCnt is 2 and the
        /// player gets 50 of item 1002 and 3 of item 2001. An odd trailing entry is dropped by the
        /// integer division.
        /// </summary>
        void OnBuyLibaoSuc(t_Offers cfg)
        {
            int itemCnt = cfg.ItemIDs.Count / 2;
            for (int i = 0; i < itemCnt; i++)
            {
                int id = cfg.ItemIDs[i * 2];
                int num = cfg.ItemIDs[i * 2 + 1];
                CSingleton<PlayerData>.Instance.AddItemNum(id, num);
            }

            // Rewards are already granted at this point. The popup shows text 10053, and its
            // stored callback runs after the popup slides out, raising one PopupTips line per
            // pair, such as the item name followed by "+50".
            this.buyItemPopup.SetOfferItems(cfg);
            this.buyItemPopup.Show("10053", () => 
            {
                for (int i = 0; i < itemCnt; i++)
                {
                    int id = cfg.ItemIDs[i * 2];
                    int num = cfg.ItemIDs[i * 2 + 1];
                    t_Item item = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(id);
                    UIMgr.Get(UUID.PopupTips).Call("PopupTips", new object[]
                    {
                        Singleton<TextManager>.Instance.GetText(item.Name) + "+" + num
                    });
                }
            });
            // The update event goes out at once, not after the popup closes.
            CSingleton<EventRouter>.Instance.BroadCastEvent(EventID.ON_ITEM_UPDATE);
        }

        /// <summary>
        /// Grants RewardCount of cfg.ItemID. Index 1 given to SetCoinItems makes the popup icon the
        /// Shop atlas sprite "2", whichever pack was bought.
        /// </summary>
        void OnBuyDiamondSuc(t_Coins cfg)
        {
            CSingleton<PlayerData>.Instance.AddItemNum(cfg.ItemID, cfg.RewardCount);
            this.buyItemPopup.SetCoinItems(cfg, 1);
            this.buyItemPopup.Show("10053", () => 
            {
                t_Item item = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(cfg.ItemID);
                UIMgr.Get(UUID.PopupTips).Call("PopupTips", new object[]
                {
                    Singleton<TextManager>.Instance.GetText(item.Name) + "+" + cfg.RewardCount
                });
            });
            CSingleton<EventRouter>.Instance.BroadCastEvent(EventID.ON_ITEM_UPDATE);
        }

        private void BuyCoin(CoinItem cell)
        {
            t_Coins cfg = cell.cfg;
            // Dispatches on Type1; any value other than 1, 2 or 3 does nothing.
            switch (cfg.Type1)
            {
                case 1:
                    // Opens Waiting and starts the store call 300 ms later on a one-shot timer;
                    // the SDK callback closes Waiting.
                    UIMgr.Open(UUID.Waiting, null);
                    CSingleton<CTimerManager>.Instance.AddTimer(300, 1, _ =>
                    {
                        this.CallSDKPay(cell);
                    });
                    break;
                case 2:
                    // Spends int.Parse(Price) of item 1002, so Price must be a whole number here
                    // or Parse throws. The first delegate grants the pack and shows the popup with
                    // the sprite for the cell's index; the second reopens the shop on the coins
                    // tab.
                    CSingleton<PlayerData>.Instance.UseItem(1002, int.Parse(cfg.Price), delegate
                    {
                        CSingleton<PlayerData>.Instance.AddItemNum(cfg.ItemID, cfg.RewardCount);
                        this.buyItemPopup.SetCoinItems(cfg, cell.index);
                        this.buyItemPopup.Show("10053", () =>
                        {
                            t_Item item = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(cfg.ItemID);
                            UIMgr.Get(UUID.PopupTips).Call("PopupTips", new object[]
                            {
                        Singleton<TextManager>.Instance.GetText(item.Name) + "+" + cfg.RewardCount
                            });
                        });
                    }, delegate
                    {
                        UIMgr.Open(UUID.Shop, null).Call("BuyCoins", new object[0]);
                    });
                    break;
                case 3:
                    // Rewarded video for a coin pack: only a success grants the pack; a failure
                    // shows nothing.
                    SdkMgr.Get(SdkID.Admob).SendMessage("ShowRewardBasedVideo", new object[]
                    {
                        new System.Action<bool>((bool bSuc)=>
                        {
                            if(bSuc)
                            {
                                CSingleton<PlayerData>.Instance.AddItemNum(cfg.ItemID, cfg.RewardCount);
                                this.buyItemPopup.SetCoinItems(cfg, cell.index);
                                this.buyItemPopup.Show("10053", () =>
                                {
                                    t_Item item = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(cfg.ItemID);
                                    UIMgr.Get(UUID.PopupTips).Call("PopupTips", new object[]
                                    {
                                        Singleton<TextManager>.Instance.GetText(item.Name) + "+" + cfg.RewardCount
                                    });
                                });
                            }
                        })
                    });

                    break;
            }
        }

        /// <summary>
        /// Table cell for one t_Offers row. OnCreate looks up the child widgets, SetData shows the
        /// reward pairs and either a price or a video countdown, and OnBuyClick runs the purchase
        /// for the cell's Type1.
        /// </summary>
        public class OfferItem : CTableCell
        {
            private Text txtTitle;

            private Text txtTips;

            private Text txtPrice;

            private Text txtLeftTime;

            /// <summary>
            /// Id of the running countdown timer; UpdateTimer removes it before starting the next
            /// one.
            /// </summary>
            public int giftTimer;

            private CUIButton btnBuy;

            private t_Offers cfg;

            private ShopCtrl uiCtrl;

            public Transform itemRoot;

            public GameObject tplItem;

            private GameObject goSeedVideo;

            private GameObject goLeftTime;

            /// <summary>
            /// Reward slots reused across SetData calls; the list only grows, and unused slots are
            /// hidden.
            /// </summary>
            private List<Item> items = new List<Item>();

            public OfferItem(ShopCtrl uiCtrl)
            {
                this.uiCtrl = uiCtrl;
            }

            protected override void OnCreate()
            {
                // Each child path must exist under the cell, or Find returns null and the
                // GetComponent call throws.
                this.txtTitle = this.trans.Find("title").GetComponent<Text>();
                this.txtTips = this.trans.Find("tips").GetComponent<Text>();
                this.txtPrice = this.trans.Find("btnBuy/price").GetComponent<Text>();
                this.goSeedVideo = this.trans.Find("btnBuy/icon_video").gameObject;
                this.goLeftTime = this.trans.Find("btnBuy/lefttime").gameObject;
                this.txtLeftTime = this.trans.Find("btnBuy/lefttime").GetComponent<Text>();
                this.btnBuy = this.trans.Find("btnBuy").GetComponent<CUIButton>();
                this.itemRoot = this.trans.Find("items");
                this.tplItem = this.trans.Find("items/tpl").gameObject;
                // The template stays hidden; Item clones it once per reward slot.
                Utility.CustomSetActive(this.tplItem, false);
                this.btnBuy.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnBuyClick));
            }

            protected override void OnDisable()
            {
            }

            protected override void OnEnable()
            {
            }

            /// <summary>
            /// Example: with 3 slots left from an earlier offer and 2 pairs in ItemIDs, no slot is
            /// added, the first two are filled and the third is hidden.
            /// </summary>
            public void SetData(t_Offers cfg)
            {
                this.cfg = cfg;
                int typeNum = cfg.ItemIDs.Count / 2;

                if (items.Count < typeNum)
                {
                    for (int i = items.Count; i < typeNum; i++)
                    {
                        items.Add(new Item(this.itemRoot, this.tplItem));
                    }
                }

                for (int i = 0; i < items.Count; i++)
                {
                    bool show = i < typeNum;
                    Utility.CustomSetActive(items[i].gameObject, show);
                    if (show)
                    {
                        items[i].SetData(cfg.ItemIDs[i * 2], cfg.ItemIDs[i * 2 + 1]);
                    }
                }

                this.txtTitle.text = Singleton<TextManager>.Instance.GetText(cfg.Name);
                this.txtTips.text = Singleton<TextManager>.Instance.GetText(cfg.Desc);
                // Type1 3 is a video offer: the video icon and countdown replace the price text.
                Utility.CustomSetActive(this.goSeedVideo, cfg.Type1 == 3);
                Utility.CustomSetActive(this.goLeftTime, cfg.Type1 == 3);
                Utility.CustomSetActive(this.txtPrice.gameObject, cfg.Type1 != 3);
                switch (cfg.Type1)
                {
                    case 1:
                        {
                            // For a store offer, the store price found in model.gpItems under
                            // GoogleID is shown in place of the config price.
                            GPItem item;

                            // 是否获取到了谷歌商品
                            if (uiCtrl.model.gpItems.TryGetValue(cfg.GoogleID, out item) == true)
                            {
                                this.txtPrice.text = item.price;

                            }
                            else
                            {
                                this.txtPrice.text = cfg.Price;
                            }
                        }
                        break;
                    case 2:
                        this.txtPrice.text = cfg.Price;
                        break;
                    case 3:
                        {
                            // ConditionParam holds "max|minutes", the daily view limit and the
                            // cooldown; with "5|10" and 2 views today, the tips text is formatted
                            // with 3 and 5.
                            string[] cfgItem = cfg.ConditionParam.Split('|');
                            int max = int.Parse((cfgItem[0]));
                            int interval = int.Parse((cfgItem[1]));
                            this.txtTips.text = Singleton<TextManager>.Instance.GetText(cfg.Desc, new object[]
                            {
                                max - CSingleton<PlayerData>.Instance.data.dailyData.seeVideo,
                                max
                            });
                            // Starts the countdown that keeps txtLeftTime current while the shop
                            // is open.
                            UpdateTimer();
                        }
                        break;

                }
            }

            /// <summary>
            /// Returns the cooldown left as mm:ss, or an empty string once it has passed. With
            /// "5|10" the interval is 600 s; 130 s after the last view it gives 470 s, shown as
            /// "07:50".
            /// </summary>
            string GetLeftTime()
            {
                string[] cfgItem = cfg.ConditionParam.Split('|');
                int interval = int.Parse((cfgItem[1]));
                interval = interval * 60;
                int diffTime = TimeManager.Instance.GetServerCurTime() - CSingleton<PlayerData>.Instance.data.dailyData.seeVideoTime;
                if (diffTime >= interval)
                {
                    return "";
                }
                // A difference above 10000000 seconds counts as zero, so the full interval is
                // shown.
                if (diffTime > 10000000) diffTime = 0;

                diffTime = interval - diffTime;
                int minutes = diffTime / 60;
                int second = diffTime % 60;

                return string.Format("{0}:{1}", minutes.ToString("D2"), second.ToString("D2"));
            }

            /// <summary>
            /// Each 500 ms tick stops if the shop is no longer open; otherwise it rewrites the
            /// countdown, greys the video icon and calls itself again. Each call first removes the
            /// previous timer id held in giftTimer.
            /// </summary>
            void UpdateTimer()
            {
                CSingleton<CTimerManager>.Instance.RemoveTimerSafely(ref giftTimer);

                giftTimer = CSingleton<CTimerManager>.Instance.AddTimer(500, -1, _ =>
                {
                    if (!UIMgr.Get(UUID.Shop).isOpen)
                    {
                        CSingleton<CTimerManager>.Instance.RemoveTimerSafely(ref giftTimer);
                        return;
                    }

                    this.txtLeftTime.text = GetLeftTime();
                    // Length > 1 is true for any "mm:ss" text and false for the empty text of the
                    // ready state, so the icon is grey only while waiting.
                    CSingleton<CAtlasMgr>.Instance.SetGrey(goSeedVideo, txtLeftTime.text.Length > 1);
                    UpdateTimer();
                });
            }

            /// <summary>
            /// Loads the Item atlas sprite for item id into the "icon" child image of t.
            /// </summary>
            void SetIcon(Transform t, int id)
            {
                t_Item item = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(id);
                Image image = t.Find("icon").GetComponent<Image>();
                CSingleton<CAtlasMgr>.Instance.Get(enAtlas.Item).SetSprite(image, item.Icon, true, true);
            }

            void OnBuySuc()
            {
                
            }

            /// <summary>
            /// Same store flow as ShopCtrl.CallSDKPay, but for this offer: a matching success
            /// handles the no-ad product here and then calls OnBuySuc.
            /// </summary>
            void CallSDKPay()
            {
                SdkMgr.Get(SdkID.AppsFlyer).SendMessage("af_add_to_cart", new object[]
                {
                        cfg.GoogleID,
                        cfg.Price,
                        null,
                        null,
                        null
                });

                SdkMgr.Get(SdkID.GooglePay).SendMessage("BuyItem", new object[]
                {
                    cfg.GoogleID,
                    "购买金币:" + DateTime.Now,
                    new System.Action<bool, string>((bool bSuc, string productID) =>
                    {
                        CSingleton<CTimerManager>.Instance.AddTimer(1000, 1, (int a) =>
                        {
                            UIMgr.Close(UUID.Waiting);
                            if (bSuc)
                            {
                                if (cfg.GoogleID != productID)
                                {
                                    return;
                                }
                                // For the no-ad product, the buy button is disabled and greyed and
                                // the price text shows text 10098.
                                if(productID == "diamond.garrarex.noad")
                                {
                                    btnBuy.enabled = false;
                                    CSingleton<CAtlasMgr>.Instance.SetGrey(btnBuy.gameObject, true);
                                    txtPrice.text = Singleton<TextManager>.Instance.GetText("10098");
                                }
                                OnBuySuc();
                            }
                            else
                            {
                                this.uiCtrl.buyItemPopup.ShowFail("10054");
                            }
                        });
                    })
                });
            }

            internal void OnBuyClick()
            {
                // Type1 1 uses the store; 2 grants through ShopCtrl.OnBuyLibaoSuc after spending,
                // and a shortfall reopens the shop on the coins tab; 3 plays a video under a daily
                // limit and a cooldown.
                switch (cfg.Type1)
                {
                    case 1:
                        UIMgr.Open(UUID.Waiting, null);
                        CSingleton<CTimerManager>.Instance.AddTimer(300, 1, _ =>
                        {
                            CallSDKPay();
                        });
                        break;
                    case 2:   // 钻石
                        CSingleton<PlayerData>.Instance.UseItem(1002, int.Parse(cfg.Price), delegate
                        {
                            this.uiCtrl.OnBuyLibaoSuc(cfg);

                        }, delegate
                        {
                            UIMgr.Open(UUID.Shop, null).Call("BuyCoins", new object[0]);
                        });
                        break;
                    case 3:     // 广告
                        {
                            // ConditionParam is read as "max|minutes" again, as in SetData.
                            string[] cfgItem = cfg.ConditionParam.Split('|');
                            int max = int.Parse((cfgItem[0]));
                            int internalTime = int.Parse((cfgItem[1]));

                            // Stops once today's view count has reached max, for example 5 views
                            // with max 5.
                            if (max <= CSingleton<PlayerData>.Instance.data.dailyData.seeVideo)
                            {
                                return;
                            }

                            // Stops while the cooldown runs: a last view at 1000 with 10 minutes
                            // blocks until server time 1600.
                            if (CSingleton<PlayerData>.Instance.data.dailyData.seeVideoTime + internalTime * 60 > TimeManager.Instance.GetServerCurTime())
                            {
                                return;
                            }

                            SdkMgr.Get(SdkID.Admob).SendMessage("ShowRewardBasedVideo", new object[]
                            {
                                new System.Action<bool>((bool bSuc)=>
                                {
                                    if(bSuc)
                                    {
                                        // The count is raised and saved before the time stamp and
                                        // rewards; the second Save runs after the time stamp is
                                        // set and OnBuyLibaoSuc has added the items.
                                        CSingleton<PlayerData>.Instance.data.dailyData.seeVideo++;
                                        this.txtTips.text = Singleton<TextManager>.Instance.GetText(cfg.Desc, new object[]
                                        {
                                            max - CSingleton<PlayerData>.Instance.data.dailyData.seeVideo,
                                            max
                                        });
                                        CSingleton<PlayerData>.Instance.Save();
                                        CSingleton<PlayerData>.Instance.data.dailyData.seeVideoTime = TimeManager.Instance.GetServerCurTime();
                                        this.uiCtrl.OnBuyLibaoSuc(cfg);
                                        CSingleton<PlayerData>.Instance.Save();
                                    }
                                })
                            });
                        }    
                        break;
                }
            }

            /// <summary>
            /// One reward slot in an offer cell, cloned from the cell's template, with two
            /// alternative layouts under "p1" and "p2".
            /// </summary>
            public class Item
            {
                public Transform transform;

                public GameObject gameObject;

                public GameObject goP1;

                public GameObject goP2;

                public Image imgIcon;

                public GameObject goBg;

                public Text txtNum;

                int type;

                public Item(Transform itemRoot, GameObject tplItem)
                {
                    this.gameObject = GameObject.Instantiate(tplItem);
                    this.transform = this.gameObject.transform;
                    this.transform.SetParent(itemRoot, false);
                    this.goP1 = this.transform.Find("p1").gameObject;
                    this.goP2 = this.transform.Find("p2").gameObject;
                }

                /// <summary>
                /// Shows layout p1 for t 1 or p2 for t 2 and hides the other. It also points
                /// imgIcon and txtNum (and goBg for p1) at that layout's children, so SetData must
                /// call it before using those fields.
                /// </summary>
                void SetType(int t)
                {
                    if (type == t) return;
                    Utility.CustomSetActive(this.goP1, t == 1);
                    Utility.CustomSetActive(this.goP2, t == 2);
                    if (t == 1)
                    {
                        Transform tr = goP1.transform;
                        imgIcon = tr.Find("icon").GetComponent<Image>();
                        goBg = tr.Find("bg").gameObject;
                        txtNum = tr.Find("num/text").GetComponent<Text>();
                    }
                    else
                    {
                        Transform tr = goP2.transform;
                        imgIcon = tr.Find("icon").GetComponent<Image>();
                        txtNum = tr.Find("num").GetComponent<Text>();
                    }
                }

                public void SetData(int id, int num)
                {
                    // Item 1002 uses layout p2 with the fixed Shop sprite "fk_1" and a visible
                    // count.
                    if (id == 1002)
                    {
                        SetType(2);
                        CSingleton<CAtlasMgr>.Instance.SetSprite(imgIcon, enAtlas.Shop, "fk_1", true, true);
                        txtNum.text = num.ToString();
                        Utility.CustomSetActive(txtNum.gameObject, true);
                    }
                    else if (id == 3001)
                    {
                        // Item 3001 uses layout p2 with its own Item atlas icon and a hidden
                        // count.
                        SetType(2);
                        Utility.CustomSetActive(txtNum.gameObject, false);
                        var item = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(id);
                        CSingleton<CAtlasMgr>.Instance.SetSprite(imgIcon, enAtlas.Item, item.Icon, true, true);
                    }
                    else
                    {
                        // Any other item uses layout p1 with its count and Item atlas icon.
                        SetType(1);
                        t_Item item = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(id);
                        txtNum.text = num.ToString();
                        CSingleton<CAtlasMgr>.Instance.SetSprite(imgIcon, enAtlas.Item, item.Icon, true, true);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Table cell for one t_Coins row; the controller reads cfg from it when the cell's button
        /// is clicked.
        /// </summary>
        public class CoinItem : CTableCell
        {
            private Image icon;

            private Text txtPrice;

            private Text amount;

            private ShopCtrl uiCtrl;

            public t_Coins cfg;

            protected override void OnCreate()
            {
                this.icon = this.trans.Find("icon").GetComponent<Image>();
                this.txtPrice = this.trans.Find("price").GetComponent<Text>();
                this.amount = this.trans.Find("amount").GetComponent<Text>();
            }

            public CoinItem(ShopCtrl uiCtrl)
            {
                this.uiCtrl = uiCtrl;
            }

            protected override void OnDisable()
            {
            }

            protected override void OnEnable()
            {
            }

            public void SetData(t_Coins cfg)
            {
                this.cfg = cfg;
                this.amount.text = "X" + cfg.RewardCount;
                // The icon is the Shop atlas sprite named after the cell's position: index 0 gives
                // "1" and index 2 gives "3".
                CSingleton<CAtlasMgr>.Instance.SetSprite(this.icon, enAtlas.Shop, (this.index + 1).ToString(), true, false);

                // The store price from model.gpItems under GoogleID is shown in place of the
                // config price when present.
                GPItem item;
                // 是否获取到了谷歌商品
                if (uiCtrl.model.gpItems.TryGetValue(cfg.GoogleID, out item) == true)
                {
                    txtPrice.text = item.price;
                }
                else
                {
                    txtPrice.text = cfg.Price;
                }
            }
        }

        public class UIBuyItemPopup : UIPopup
        {
            private ShopCtrl uiCtrl;

            public RectTransform container;

            public RectTransform root;

            public CUIButton btnClose;
            public CUIButton btnPlay;
            public Text txtMessage;

            public Transform itemRoot;
            public GameObject tplItem;
            List<Item> items = new List<Item>();
            Vector2 originPos;
            /// <summary>
            /// Set by Show(msg) and ShowFail, then passed to Close by both buttons and the back
            /// key.
            /// </summary>
            Action callback;
            public UIBuyItemPopup(ShopCtrl uiCtrl)
            {
                this.uiCtrl = uiCtrl;
                container = uiCtrl.view.Get<RectTransform>("@Pupop_BuyResult", false);
                this.root = this.container.Find("win").transform as RectTransform;
                this.btnClose = this.root.Find("btnClose").GetComponent<CUIButton>();
                this.btnPlay = this.root.Find("btnPlay").GetComponent<CUIButton>();
                this.txtMessage = this.root.Find("message").GetComponent<Text>();
                btnClose.onClick.AddListener(OnCloseClick);
                btnPlay.onClick.AddListener(OnPlayClick);
                // Resting position that Show slides the panel back to.
                originPos = this.root.anchoredPosition;
                Utility.CustomSetActive(this.container.gameObject, false);
                this.itemRoot = root.Find("items");
                this.tplItem = root.Find("items/tpl").gameObject;
                Utility.CustomSetActive(this.tplItem, false);
            }

            /// <summary>
            /// Slides root linearly to 2600 times the form's vertical scale over 0.6 s, then hides
            /// the container and runs the callback. The back-key handler is removed at once, before
            /// the tween ends.
            /// </summary>
            public override void Close(Action callback=null)
            {
                Vector2 scale = uiCtrl.view.uiform.GetScale();
                Tween t = this.root.DOLocalMoveY(2600 * scale.y, 0.6f).SetEase(Ease.Linear).OnComplete(()=> 
                {
                    Utility.CustomSetActive(this.container.gameObject, false);
                    if(callback!=null)
                    {
                        callback();
                    }
                });
                t.Play();

                CSingleton<EscKeyHandlerMgr>.Instance.UnRegisterBackupKey(enumEscKeyHandlerSort.enumEscKeyHandlerSort_Shop_BuyItemResult);
            }

            /// <summary>
            /// Places the message at (0, -75) and stores the callback for Close. It then slides the
            /// panel in and registers the back key under a sort key separate from the shop's own.
            /// </summary>
            public void Show(string msg, Action callback = null)
            {
                txtMessage.text = Singleton<TextManager>.Instance.GetText(msg);
                txtMessage.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -75, 0);
                this.callback = callback;
                Show();

                CSingleton<EscKeyHandlerMgr>.Instance.RegisterBackupKey(new EscKeyHandlerMgr.ESCKeyCallBack(this.OnKeyCodeBack), enumEscKeyHandlerSort.enumEscKeyHandlerSort_Shop_BuyItemResult);
            }

            public bool OnKeyCodeBack()
            {
                this.OnCloseClick();
                return true;
            }

            /// <summary>
            /// Moves the message to the last sibling so it draws above the slots, sets its failure
            /// position, and hides every child of itemRoot, the template included.
            /// </summary>
            public void ShowFail(string msg, Action callback = null)
            {
                txtMessage.transform.SetSiblingIndex(txtMessage.transform.parent.childCount - 1);
                txtMessage.text = Singleton<TextManager>.Instance.GetText(msg);
                txtMessage.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-6, 107.0f, 0.0f);
                foreach(Transform t in itemRoot)
                {
                    Utility.CustomSetActive(t.gameObject, false);
                }

                this.callback = callback;
                Show();
            }

            /// <summary>
            /// Starts root at 2000 times the vertical scale and bounces it down to originPos.y over
            /// 0.6 s. This callback runs when the slide-in ends; the message overloads pass none.
            /// </summary>
            public override void Show(Action callback = null)
            {
                Vector2 scale = uiCtrl.view.uiform.GetScale();
                this.root.anchoredPosition = new Vector2(0, 2000 * scale.y);
                Utility.CustomSetActive(this.container.gameObject, true);
                Tween t = this.root.DOLocalMoveY(originPos.y, 0.6f).SetEase(Ease.OutBounce).OnComplete(() =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
                t.Play();
            }

            private void OnCloseClick()
            {
                Close(this.callback);
            }

            private void OnPlayClick()
            {
                Close(this.callback);
            }

            /// <summary>
            /// A non-null cfg gives one slot showing RewardCount with the Shop sprite named index +
            /// 1; a null cfg hides every slot.
            /// </summary>
            public void SetCoinItems(t_Coins cfg, int index)
            {
                int typeNum = 0;

                if (cfg != null) typeNum = 1;

                if (items.Count < typeNum)
                {
                    for (int i = items.Count; i < typeNum; i++)
                    {
                        items.Add(new Item(this.itemRoot, this.tplItem));
                    }
                }

                for (int i = 0; i < items.Count; i++)
                {
                    bool show = i < typeNum;
                    Utility.CustomSetActive(items[i].gameObject, show);
                    if (show)
                    {
                        items[i].SetData2((index + 1).ToString(), cfg.RewardCount);
                    }
                }
            }

            /// <summary>
            /// Fills one slot per id, count pair, as OfferItem.SetData does, adding slots when
            /// needed and hiding extra ones.
            /// </summary>
            public void SetOfferItems(t_Offers cfg)
            {
                int typeNum = 0;

                if (cfg != null) typeNum = cfg.ItemIDs.Count / 2;

                if (items.Count < typeNum)
                {
                    for (int i = items.Count; i < typeNum; i++)
                    {
                        items.Add(new Item(this.itemRoot, this.tplItem));
                    }
                }

                for (int i = 0; i < items.Count; i++)
                {
                    bool show = i < typeNum;
                    Utility.CustomSetActive(items[i].gameObject, show);
                    if (show)
                    {
                        items[i].SetData(cfg.ItemIDs[i * 2], cfg.ItemIDs[i * 2+1]);
                    }
                }
            }

            /// <summary>
            /// Result slot cloned from the popup template, with an "icon" image and a "text" count.
            /// </summary>
            public class Item
            {
                public Transform transform;
                public GameObject gameObject;
                public Text amount;
                public Image imgIcon;

                public Item(Transform itemRoot, GameObject tplItem)
                {
                    this.gameObject = GameObject.Instantiate(tplItem);
                    this.transform = this.gameObject.transform;
                    this.transform.SetParent(itemRoot, false);
                    this.imgIcon = this.transform.Find("icon").GetComponent<Image>();
                    this.amount = this.transform.Find("text").GetComponent<Text>();
                }

                /// <summary>
                /// Takes the icon from the Item atlas, using the sprite named in the item's config.
                /// </summary>
                public void SetData(int id, int num)
                {
                    t_Item item = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(id);
                    amount.text = num.ToString();
                    CSingleton<CAtlasMgr>.Instance.SetSprite(this.imgIcon, enAtlas.Item, item.Icon, true, false);
                }

                /// <summary>
                /// Takes the icon from the Shop atlas by sprite name, as coin packs do.
                /// </summary>
                public void SetData2(string icon, int num)
                {
                    amount.text = num.ToString();
                    CSingleton<CAtlasMgr>.Instance.SetSprite(this.imgIcon, enAtlas.Shop, icon, true, true);
                }
            }
        }

        /// <summary>
        /// Call receives the member's number as text in BuyItemResult's args[0]: eOffers is "0" and
        /// eCoins is "1".
        /// </summary>
        public enum enShopType
        {
            eOffers,
            eCoins
        }
    }
}
