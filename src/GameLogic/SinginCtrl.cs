namespace GameLogic {
	using UnityEngine;
	using UnityEngine.UI;
	using GameCore.UGUI;
	using DG.Tweening;
	using System;
	using pb2;
	using GameCore;

	public class SinginCtrl : UIController
	{
		private UISinginPopup singinPopup;

		/// <summary>
		/// 签到界面数据
		/// </summary>
		public new SinginModel model { get; private set; }

		/// <summary>
		/// 签到界面显示
		/// </summary>
        public new SinginView view { get; private set; }

        public override void SetModel(UIModel m) {
            base.SetModel(m);
            this.model = m as SinginModel;
        }

        public override void SetView(UIView v) {
            base.SetView(v);
            this.view = v as SinginView;
        }

        public override void InitView() {
            base.InitView();
			this.singinPopup = new UISinginPopup(this);
			this.singinPopup.Show();

            RefreshUI();
        }

        public override void OnOpen() {
            base.OnOpen();          
        }

        public override void OnClose() {
            base.OnClose();
            this.model.SaveData();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        void OnCloseClick() {
            Close();
        }


		public override void Call(string msgKey, params object[] args)
		{
			switch(msgKey)
			{
				case "OnEnterGame":
				{ 
					CSingleton<OnlineGiftMgr>.Instance.CheckGift();
					if(this.model.singinData.IsEnableSingin() == false)
						return;
					Open();
				}
				break;
				case "DoSingin":
				{
					if(TimeManager.Instance.GetServerCurTime() < this.model.singinData.nextSinginTime)
                        return;

                    int maxSinginDay = this.model.singinData.maxSinginDay;   
                    this.model.DoSingin();
                    this.singinPopup.UpdateUI();
                    
                    pb2.t_Singin singinCfg = CSingleton<GameDataMgr>.Instance.cfg.Singin[maxSinginDay];
                    var rewardCount = singinCfg.Reward.Count / 2;
                    for (int i = 0; i < rewardCount; i++) {
                        int itemID = singinCfg.Reward[i * 2];
                        int amount = singinCfg.Reward[i * 2 + 1];
                        pb2.t_Item itemCfg = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(itemID);
                        UIMgr.Get(UUID.PopupTips).Call("PopupTips", Singleton<TextManager>.Instance.GetText(itemCfg.Name) + "+" + amount);
                        CSingleton<PlayerData>.Instance.AddItemNum(itemID, amount);
                    }

                    RefreshUI();
                }
					break;
			}
		}

        void RefreshUI() {
            if (TimeManager.Instance.GetServerCurTime() < this.model.singinData.nextSinginTime) {
                CAtlasMgr.Instance.SetGrey(this.singinPopup.btnPlay.gameObject, true);
            }
            else {                    
                CAtlasMgr.Instance.SetGrey(this.singinPopup.btnPlay.gameObject, false);
            }
        }

        class UISinginPopup: UIPopup {
            public RectTransform container;
            public RectTransform root;
            public CUIButton btnClose; 
            public Transform dayRoot;
            public GameObject tplDayItem;
            private SinginCtrl uiCtrl;
            private Vector2 originPos;
            private DayItem[] dayItems = new DayItem[6];
            private RewardItem rewardItem;
            public CUIButton btnPlay;

            public void Reset() {
                Utility.CustomSetActive(container.gameObject, false);
            }

            public UISinginPopup(SinginCtrl uiCtrl) {
                this.uiCtrl = uiCtrl;
				container = uiCtrl.view.Get<RectTransform>("@Popup_Singin", false);
                Utility.CustomSetActive(container.gameObject, false);
                root = container.Find("win").transform as RectTransform;
                this.originPos = root.anchoredPosition;
                btnClose = root.Find("btnClose").GetComponent<CUIButton>();
                btnClose.onClick.AddListener(OnExitClick);
                this.btnPlay = root.Find("btnPlay").GetComponent<CUIButton>();
                this.btnPlay.onClick.AddListener(this.OnPlayClick);
                InitDay();
                InitReward();

#if !UNITY_EDITOR
#if UNITY_ANDROID
                CSingleton<EscKeyHandlerMgr>.Instance.RegisterBackupKey(OnKeyCodeBack, enumEscKeyHandlerSort.enumEscKeyHandlerSort_Sign);
#endif
#endif
            }

            void OnPlayClick(){
                 UIMgr.Get(UUID.Singin).Call("DoSingin");
            }

            void OnExitClick() {
                Close(()=> {
                   UIMgr.Close(UUID.Singin);
                });
            }

            public override void Show(Action callback = null)
            {
                Vector2 fit = this.uiCtrl.view.uiform.GetScale();
                this.root.anchoredPosition = new Vector2(0, 2000 * fit.y);
                Utility.CustomSetActive(container.gameObject, true);
                root.DOLocalMoveY(originPos.y, 0.6f).SetEase(Ease.OutBounce).Play();
            }

#if !UNITY_EDITOR
            public bool OnKeyCodeBack() {
                OnExitClick();
                return true;
            }
#endif

            public override void Close(Action callback = null)
            {
                if (DOTween.IsTweening(this))
                    return;

                Vector2 fit = this.uiCtrl.view.uiform.GetScale();
                root.DOLocalMoveY(2600 * fit.y, 0.6f).SetEase(Ease.Linear).OnComplete(()=> {
                     Utility.CustomSetActive(container.gameObject, false);
                     if (callback != null)
                        callback();
                    }).SetId(this).Play();

#if !UNITY_EDITOR
#if UNITY_ANDROID
                CSingleton<EscKeyHandlerMgr>.Instance.UnRegisterBackupKey(enumEscKeyHandlerSort.enumEscKeyHandlerSort_Sign);
#endif
#endif
            }

            void InitDay() {
                dayRoot = root.Find("vgrid");
                tplDayItem = root.Find("vgrid/tpl").gameObject;
                for (int i = 0; i < this.dayItems.Length; i++)
                {
                    this.dayItems[i] = new DayItem(dayRoot, tplDayItem, i + 1);
                    this.dayItems[i].SetData(uiCtrl.model.singinData, CSingleton<GameDataMgr>.Instance.cfg.Singin[i]);
                }
                Utility.CustomSetActive(tplDayItem, false);
            }

            void InitReward() {
                rewardItem = new RewardItem(root.Find("reward"));
                rewardItem.SetData(7, uiCtrl.model.singinData, CSingleton<GameDataMgr>.Instance.cfg.Singin[6]);
            }

            public void UpdateUI() {
                for (int i = 0; i < this.dayItems.Length; i++)
                {
                    this.dayItems[i].UpdateUI();
                }
                this.rewardItem.UpdateUI();
            }

        }

        class DayItem {
            private GameObject gameObject;
            private Transform transform;
            private GameObject hasReward;
            private Text title;
            private Image icon;
            private Text amount;
            private SinginData data;
            private t_Singin cfg;
            private int index;
            private CUIButton btnSingin;

            public DayItem(Transform parent, GameObject pfb, int idx) {
                gameObject = GameObject.Instantiate(pfb);
                transform = gameObject.transform;
                transform.SetParent(parent, false);
                index = idx;
                hasReward = transform.Find("hadReward").gameObject;
                title = transform.Find("title").GetComponent<Text>();
                icon = transform.Find("icon").GetComponent<Image>();
                amount = transform.Find("amount").GetComponent<Text>();
            }

            public void SetData(SinginData data, t_Singin cfg) {
                this.data = data;
                this.cfg = cfg;
                title.text = Singleton<TextManager>.Instance.GetText("10062", index);
                amount.text = "X" + cfg.Reward[1];
                t_Item itemCfg = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(cfg.Reward[0]);
                CAtlasMgr.Instance.SetSprite(icon, enAtlas.Item, itemCfg.Icon);
                this.UpdateUI();
            }

            public void UpdateUI() {
                Utility.CustomSetActive(hasReward, this.data.maxSinginDay >= this.index);
            }

            void OnSinginClick() {
                if (data.maxSinginDay >= this.index)
                    return;
                UIMgr.Get(UUID.Singin).Call("DoSingin");
            }
        }

        class RewardItem {
            private Transform transform;
            public Transform rewardRoot;
            public GameObject tplRewardItem;
            private Text title;
            private SinginData data;
            private t_Singin cfg;
            private int index;
            private Item[] rewards;
            public RewardItem(Transform transform) {
                this.transform = transform;
                rewardRoot = this.transform.Find("vlayout");
                tplRewardItem = this.transform.Find("vlayout/tpl").gameObject;
                title = this.transform.Find("title").GetComponent<Text>();
            }

            public void SetData(int index, SinginData data, t_Singin cfg) {
                this.data = data;
                this.cfg = cfg;
                this.index = index;
                title.text = Singleton<TextManager>.Instance.GetText("10062", 7);
                rewards = new Item[cfg.Reward.Count / 2];
                for (int i = 0; i < rewards.Length; i++)
                {
                    this.rewards[i] = new Item(rewardRoot, tplRewardItem, cfg.Reward[i * 2], cfg.Reward[i * 2 + 1]);
                }
                Utility.CustomSetActive(tplRewardItem, false);
                this.UpdateUI();
            }

            public void UpdateUI() {

            }

            public class Item {
                public Image imgIcon;
                public Text txtAmount;
                private GameObject gameObject;
                private Transform transform;
                public Item(Transform parent, GameObject pfb, int itemID, int amount) {
                    gameObject = GameObject.Instantiate(pfb);
                    transform = gameObject.transform;
                    transform.SetParent(parent, false);
                    txtAmount = transform.Find("amount").GetComponent<Text>();
                    imgIcon = transform.Find("icon").GetComponent<Image>();
                    txtAmount.text = "X" + amount;
                    t_Item itemCfg = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(itemID);
                    CAtlasMgr.Instance.SetSprite(imgIcon, enAtlas.Item, itemCfg.Icon);
                }
            }
        }
	}
}
