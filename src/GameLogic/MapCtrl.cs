/*
 * Drives the level-select map screen: a scrolling list of chapter cards, a grid of level buttons
 * for the chosen chapter, a header with energy, coin and diamond counts, and two slide-in popups
 * for an online gift and for buying energy. Chapter and level entries are pooled: each refresh
 * pushes every live entry onto a free stack, then pops or creates one per chapter or level, fills
 * it from player progress, and scrolls toward the furthest unlocked one. Clicking a chapter swaps
 * the chapter list for the level grid. Clicking a level stores its index in the model and starts
 * the game if item 1001 is above zero, and otherwise offers the energy popup. InitView must run
 * first, as it builds both popups, wires the buttons and registers the item-update event and the
 * back key that OnClose removes again.
 */
namespace GameLogic {
	using DG.Tweening;
	using GameCore;
	using UnityEngine;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine.UI;

	internal class MapCtrl : UIController
	{
		/// <summary>
		/// One chapter card in the chapter scroll list, reused through the pool in MapCtrl; it
		/// shows the level range, the star total and the map picture, and forwards clicks only
		/// while unlocked.
		/// </summary>
		private class ChapterItem
		{
			public GameObject gameObject;
			public RectTransform transform;
			public RectTransform parent;
			private Action<MapCtrl.ChapterItem> onClick;
			private GameCore.CAtlasData atlas;
			public int chapterId;
			public List<CLevelItem> data;
			private bool isUnlock;
			private Text txtTitle;
			private Text txtChapter;
			private Text txtStarNum;
			private MapCtrl mapCtrl;
			private Image imgCg;
			private GameObject goClose;
			private GameObject goOpen;
			private GameObject isPass;
			private Animator isPassAnimator;
			private GameObject goTips;

			/// <summary>
			/// Creates and wires the GameObject only on the first call, so the click listener is
			/// added once and a pooled card keeps its first parent, since itemParent is used only
			/// then. Every call moves the card to the last sibling and replaces the click callback,
			/// so a reused card is rebound to the current handler.
			/// </summary>
			public void InitView(MapCtrl ctrl, GameObject itemPrefab, RectTransform itemParent, Action<MapCtrl.ChapterItem> onClick)
			{
				this.mapCtrl = ctrl;
				if (this.gameObject == null)
				{
					this.gameObject = UnityEngine.Object.Instantiate<GameObject>(itemPrefab);
					Utility.CustomSetActive(this.gameObject, true);
					this.transform = this.gameObject.transform as RectTransform;
					this.SetParent(itemParent);
					this.gameObject.GetComponent<GameCore.UGUI.CUIButton>().onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClick));
					this.txtTitle = this.transform.Find("title").GetComponent<Text>();
					this.txtChapter = this.transform.Find("chapter").GetComponent<Text>();
					this.goClose = this.transform.Find("Close").gameObject;
					this.goOpen = this.transform.Find("Open").gameObject;
					this.imgCg = this.transform.Find("Open/cg").GetComponent<Image>();
					this.txtStarNum = this.transform.Find("Open/starNum").GetComponent<Text>();
					this.isPass = this.transform.Find("isPass").gameObject;
					// The pass animator is looked up in the whole view rather than under this
					// card, so every card holds the same Animator.
					this.isPassAnimator = ctrl.view.Get<Animator>("@xing_da2", false);
					this.goTips = this.transform.Find("Close/UI_xingfeng_2").gameObject;
				}

				// The animator stays off until SetUnlock turns it on the first time a chapter is
				// shown unlocked.
				this.isPassAnimator.enabled = false;
				this.transform.SetAsLastSibling();
				this.onClick = onClick;
			}

			public void SetParent(RectTransform itemParent)
			{
				this.parent = itemParent;
				this.transform.SetParent(itemParent, false);
			}

			private void OnClick()
			{
				// Locked cards swallow clicks, so a locked chapter never opens its level grid.
				if (!this.isUnlock)
				{
					return;
				}

				this.onClick?.Invoke(this);
			}

			internal void OnUse()
			{
				Utility.CustomSetActive(this.gameObject, true);
			}

			internal void OnUnuse()
			{
				Utility.CustomSetActive(this.gameObject, false);
			}

			/// <summary>
			/// data must hold at least one level, because the first and last level IDs label the
			/// card; levels 11 to 20 give the title "11-20".
			/// </summary>
			public void SetData(int chapterId, List<CLevelItem> data, GameCore.CAtlasData atlas, float y)
			{
				Utility.CustomSetActive(this.goTips, false);
				this.chapterId = chapterId;
				this.data = data;
				this.atlas = atlas;

				var pos = new Vector2(0, y);
				this.transform.anchoredPosition = pos;
				this.txtChapter.text = string.Format("chapter {0}", chapterId);
				var first = data[0].levelID;
				var last = data[data.Count - 1].levelID;
				this.txtTitle.text = string.Format("{0}-{1}", first, last);

				// The map sprite arrives later through an async load, and until then the image
				// keeps whatever sprite it had, which for a reused card is the previous chapter's.
				var cfg = CSingleton<GameDataMgr>.Instance.cfg.GetChapterRes(chapterId);
				if (cfg != null)
				{
					ABSystem.game.LoadAsync(AbTag.Map, GameCore.enResType.Sprite, "assets/bundle/sprites/chapter/map/" + cfg.Map + ".png", (a) =>
					{
						this.imgCg.sprite = a.resSprite;
					});
				}

				// A chapter opens once the level just before its first one is passed: with a first
				// level of 11, GetMaxPassLv() must be 10 or more, and with a first level of 1 it
				// must be 0 or more. The debug flag opens every chapter.
				this.isUnlock = CSingleton<PlayerData>.Instance.data.GetMaxPassLv() >= first - 1;
				if (GameMain.Instance.isGameDebug)
				{
					isUnlock = true;
				}

				this.SetUnlock(isUnlock);

				// Each level adds three to the possible total, so five levels with best stars 3,
				// 2, 0, 1 and 3 show "9/15".
				int totalGetStarNum = 0;
				int total = 0;
				foreach (var item in data)
				{
					var lvData = CSingleton<PlayerData>.Instance.data.GetLvDataByID(item.levelID);
					totalGetStarNum += lvData.maxStar;
					total += 3;
				}

				this.txtStarNum.text = string.Format("{0}/{1}", totalGetStarNum, total);
			}

			/// <summary>
			/// Toggles the locked and open art. The passed badge follows only the chapter's last
			/// level, so the chapter shows as passed exactly when that level is.
			/// </summary>
			private void SetUnlock(bool isUnlock)
			{
				Utility.CustomSetActive(this.goClose, !isUnlock);
				Utility.CustomSetActive(this.goOpen, isUnlock);
				if (isUnlock)
				{
					var max = data[data.Count - 1];
					var lvData = CSingleton<PlayerData>.Instance.data.GetLvDataByID(max.levelID);
					Utility.CustomSetActive(isPass, lvData.isPass);

					//run once
					var key = "chapter_ispass_" + this.chapterId;
					if (!CSingleton<GameDataMgr>.Instance.userData.GetBool(key))
					{
						isPassAnimator.enabled = true;
						CSingleton<GameDataMgr>.Instance.userData.SetBool(key, true);
						CSingleton<CTimerManager>.Instance.AddTimer(2000, 1, (_) =>
						{
							isPassAnimator.enabled = false;
						});
					}
				}
				else
				{
					Utility.CustomSetActive(isPass, false);
				}
			}

			public bool IsUnlock()
			{
				return this.isUnlock;
			}
		}

		/// <summary>
		/// One level button in the level grid, pooled like ChapterItem; it shows the level number,
		/// up to three stars, locked or open art, and a distinct pose for the next level to play.
		/// </summary>
		private class LevelsItem
		{
			private Toggle[] stars = new Toggle[3];
			public GameObject gameObject;
			public RectTransform transform;
			public RectTransform root;
			private Action<MapCtrl.LevelsItem> onClick;
			private bool isUnlock;
			public int index;
			public Text txtLv;
			private GameCore.CAtlasData atlas;
			private GameObject goIsPass;
			private GameObject goClose;
			private GameObject goOpen;
			private MapShowcase showcase;
			private Animator animator;

			/// <summary>
			/// Like ChapterItem.InitView, this builds the hierarchy and finds the toggles star1 to
			/// star3 only on first use; a reused item keeps its old parent.
			/// </summary>
			public void InitView(GameObject itemPrefab, RectTransform itemParent, Action<MapCtrl.LevelsItem> onClick)
			{
				this.onClick = onClick;
				if (this.gameObject == null)
				{
					this.gameObject = UnityEngine.Object.Instantiate<GameObject>(itemPrefab);
					Utility.CustomSetActive(this.gameObject, true);
					this.transform = this.gameObject.transform as RectTransform;
					this.SetParent(itemParent);

					this.root = this.transform.Find("Root") as RectTransform;

					this.gameObject.GetComponent<GameCore.UGUI.CUIButton>().onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClick));

					goClose = this.root.Find("Close").gameObject;
					goOpen = this.root.Find("Open").gameObject;
					for (int i = 1; i <= 3; ++i)
					{
						stars[i - 1] = this.root.Find("Open/star" + i).GetComponent<Toggle>();
					}

					goIsPass = this.root.Find("Open/isPass").gameObject;
					txtLv = this.root.Find("Title").GetComponent<Text>();
					showcase = new MapShowcase(root.Find("showcase"));
					animator = this.root.GetComponent<Animator>();
				}

				this.transform.SetAsLastSibling();
			}
			public void SetParent(RectTransform itemParent)
			{
				this.transform.SetParent(itemParent, false);
			}

			private void OnClick()
			{
				if (!this.isUnlock)
				{
					return;
				}

				onClick?.Invoke(this);
			}

			internal void OnUse()
			{
				Utility.CustomSetActive(this.gameObject, true);
			}

			internal void OnUnuse()
			{
				Utility.CustomSetActive(this.gameObject, false);
			}

			/// <summary>
			/// idx is the position in the chapter's list, and OnLvItemClick later stores it in the
			/// model as the selected level index.
			/// </summary>
			public void SetData(int idx, GameCore.CAtlasData atlas, CLevelItem cfg)
			{
				showcase.Init(cfg);
				this.index = idx;
				this.atlas = atlas;
				this.txtLv.text = cfg.levelID.ToString();

				var lvData = CSingleton<PlayerData>.Instance.data.GetLvDataByID(cfg.levelID);
				// Levels use the same unlock rule as chapters: level 7 opens when GetMaxPassLv()
				// is at least 6, or always in debug mode.
				isUnlock = CSingleton<PlayerData>.Instance.data.GetMaxPassLv() >= cfg.levelID - 1;
				if (GameMain.Instance.isGameDebug)
				{
					isUnlock = true;
				}
				Utility.CustomSetActive(goIsPass, lvData.isPass);
				Utility.CustomSetActive(goClose, !isUnlock);
				Utility.CustomSetActive(goOpen, isUnlock);

				Vector3 scale = root.localScale;
				// Only the next level to play gets its animator running and root mirrored on x,
				// for example level 7 when GetMaxPassLv() is 6 and 7 is not yet passed. Every
				// other level has x set to 1 and its rotation reset, so a reused button does not
				// keep a pose left on root.
				if (CSingleton<PlayerData>.Instance.data.GetMaxPassLv() == cfg.levelID - 1 && !lvData.isPass)
				{
					animator.enabled = true;
					scale.x = -1;
				}
				else
				{
					animator.enabled = false;
					scale.x = 1;
					root.localRotation = Quaternion.identity;
				}
				root.localScale = scale;

				// Stars are set only for unlocked levels; a best star count of 2 turns on the
				// first two toggles. Locked levels keep their old toggle states, but their Open
				// group is hidden.
				if (isUnlock)
				{
					var count = lvData.maxStar;
					for (int i = 0; i < stars.Length; ++i)
					{
						stars[i].isOn = (i < count);
					}
				}
			}

			public bool IsUnlock()
			{
				return this.isUnlock;
			}
		}

		/// <summary>
		/// Slide-in popup for an online gift; it lists the gift's rewards and grants them through a
		/// collect button or, when ReceiveType is 1, after a rewarded video.
		/// </summary>
		private class UIGiftPopup : UIPopup
		{
			/// <summary>
			/// One reward row cloned from the hidden template; rows are created on demand and kept
			/// for later gifts.
			/// </summary>
			public class Item
			{
				public Transform transform;
				public GameObject gameObject;
				public Text amount;
				public Image imgIcon;

				public Item(Transform itemRoot, GameObject tplItem)
				{
					gameObject = UnityEngine.Object.Instantiate(tplItem);
					transform = gameObject.transform;
					transform.SetParent(itemRoot, false);
					this.imgIcon = transform.Find("icon").GetComponent<Image>();
					this.amount = transform.Find("text").GetComponent<Text>();
				}

				public void SetData(int id, int num)
				{
					var item = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(id);
					this.amount.text = num.ToString();
					CSingleton<CAtlasMgr>.Instance.SetSprite(this.imgIcon, enAtlas.Item, item.Icon);
				}
			}

			private MapCtrl uiCtrl;
			private Vector2 originPos;

			public RectTransform container;
			public RectTransform root;
			public GameCore.UGUI.CUIButton btnClose;
			public GameCore.UGUI.CUIButton btnCollect;
			public GameCore.UGUI.CUIButton btnVideo;
			public Transform itemRoot;
			public GameObject tplItem;
			private pb2.t_OnlineGift cfg;
			private List<Item> items = new List<Item>();

			public UIGiftPopup(MapCtrl uiCtrl)
			{
				this.uiCtrl = uiCtrl;

				this.container = uiCtrl.view.Get<RectTransform>("@Pupop_GetGift", false);
				this.root = this.container.Find("win").transform as RectTransform;
				this.originPos = this.root.anchoredPosition;
				Utility.CustomSetActive(this.container.gameObject, false);

				this.btnClose = root.Find("btnClose").GetComponent<GameCore.UGUI.CUIButton>();
				this.btnCollect = root.Find("btnCollect").GetComponent<GameCore.UGUI.CUIButton>();
				this.btnVideo = root.Find("btnVideo").GetComponent<GameCore.UGUI.CUIButton>();

				this.btnClose.onClick.AddListener(this.OnCloseClick);
				this.btnCollect.onClick.AddListener(this.OnCollectClick);
				this.btnVideo.onClick.AddListener(this.OnVideoClick);

				this.itemRoot = root.Find("items");
				this.tplItem = root.Find("items/tpl").gameObject;
				Utility.CustomSetActive(this.tplItem, false);
			}

			/// <summary>
			/// The window leaves upward over 0.6 s to 2600 times the form's y scale. The back key
			/// is released right away, but the container is hidden and callback runs only when the
			/// tween ends.
			/// </summary>
			public override void Close(System.Action callback = null)
			{
				// A popup already closing ignores another close, so its callback runs once.
				if (!isShow) return;
				base.Close();
				CSingleton<EscKeyHandlerMgr>.Instance.UnRegisterBackupKey(enumEscKeyHandlerSort.enumEscKeyHandlerSort_MapGetGift);
				var scale = uiCtrl.view.uiform.GetScale();
				this.root.DOLocalMoveY(2600 * scale.y, 0.6f).SetEase(Ease.Linear).OnComplete(() =>
				{
					Utility.CustomSetActive(this.container.gameObject, false);
					callback?.Invoke();
				}).Play();
			}

			public bool OnKeyCodeBack()
			{
				OnCloseClick();
				return true;
			}

			/// <summary>
			/// Show starts the drop-in tween and registers the back key before SetData fills the
			/// rows, so the rows are filled while the tween is already running.
			/// </summary>
			public void Show(pb2.t_OnlineGift cfg)
			{
				Show();
				SetData(cfg);
			}

			/// <summary>
			/// The window starts 2000 times the form's y scale above its place and bounces down to
			/// the position saved in the constructor.
			/// </summary>
			public override void Show(System.Action callback = null)
			{
				base.Show();
				var scale = uiCtrl.view.uiform.GetScale();
				this.root.anchoredPosition = new Vector2(0, 2000 * scale.y);
				Utility.CustomSetActive(this.container.gameObject, true);
				this.root.DOLocalMoveY(this.originPos.y, 0.6f).SetEase(Ease.OutBounce).OnComplete(() =>
				{
					callback?.Invoke();
				}).Play();

				CSingleton<EscKeyHandlerMgr>.Instance.RegisterBackupKey(OnKeyCodeBack, enumEscKeyHandlerSort.enumEscKeyHandlerSort_MapGetGift);
			}

			/// <summary>
			/// Reward is a flat list of id and count pairs: [a, 5, b, 10] gives count 2 and the
			/// rows (a, 5) and (b, 10). An odd final entry is dropped by the integer division. Rows
			/// only grow; those beyond count are hidden, not removed.
			/// </summary>
			public void SetData(pb2.t_OnlineGift cfg)
			{
				this.cfg = cfg;
				var count = cfg.Reward.Count / 2;
				if (items.Count < count)
				{
					for (int i = items.Count; i < count; ++i)
					{
						this.items.Add(new Item(this.itemRoot, this.tplItem));
					}
				}

				for (int i = 0; i < items.Count; ++i)
				{
					var visible = i < count;
					Utility.CustomSetActive(this.items[i].gameObject, visible);
					if (visible)
					{
						this.items[i].SetData(this.cfg.Reward[i * 2], this.cfg.Reward[i * 2 + 1]);
					}
				}

				// A ReceiveType of 1 shows only the video button; any other value shows only the
				// collect button.
				bool isCanGetByVideo = this.cfg.ReceiveType == 1;
				Utility.CustomSetActive(this.btnCollect.gameObject, !isCanGetByVideo);
				Utility.CustomSetActive(this.btnVideo.gameObject, isCanGetByVideo);
			}

			private void OnCloseClick()
			{
				Close();
			}

			/// <summary>
			/// Granting happens in the close callback, after the slide-out ends. The gift manager
			/// is told of the collection, each pair is added to the player with a tip, and UpdateUI
			/// then refreshes the gift button and timer.
			/// </summary>
			private void OnCollectClick()
			{
				Close(() =>
				{
					CSingleton<OnlineGiftMgr>.Instance.CollectGift(cfg);
					var count = cfg.Reward.Count / 2;
					for (int i = 0; i < count; ++i)
					{
						var id = cfg.Reward[i * 2];
						var num = cfg.Reward[i * 2 + 1];
						var item = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(id);
						UIMgr.Get(UUID.PopupTips).Call("PopupTips", Singleton<TextManager>.Instance.GetText(item.Name) + "+" + num);
						CSingleton<PlayerData>.Instance.AddItemNum(id, num);
					}

					uiCtrl.UpdateUI();
				});
			}

			/// <summary>
			/// The gift is granted only if the video reports success; a failed or skipped video
			/// leaves the popup open.
			/// </summary>
			private void OnVideoClick()
			{
				SdkMgr.Get(SdkID.Admob).SendMessage("ShowRewardBasedVideo", new Action<bool>(bSuc =>
				{
					if (bSuc)
					{
						OnCollectClick();
					}
				}));
			}
		}

		/// <summary>
		/// Slide-in popup that offers energy (item 1001) for a rewarded video or for diamonds (item
		/// 1002), and shows today's remaining video uses against the configured limit.
		/// </summary>
		private class UIEnergyPopup : UIPopup
		{
			private bool isPausePopup;
			private MapCtrl uiCtrl;
			private Vector2 originPos;

			public RectTransform container;
			public RectTransform root;
			public GameCore.UGUI.CUIButton btnClose;
			public GameCore.UGUI.CUIButton btnUseMoney;
			public GameCore.UGUI.CUIButton btnUseVideo;
			public Text txtMyEnergy;
			public Text txtAddByVideo;
			public Text txtAddByDiamond;
			public Text txtTip;
			public Text txtUseVideo;
			public Text txtUseDiamond;

			int addByVideo;
			int addByDiamond;
			int useDiamondNum;
			int useVideoNum;

			public void Reset()
			{
				Utility.CustomSetActive(this.container.gameObject, false);
			}

			public UIEnergyPopup(MapCtrl uiCtrl)
			{
				this.uiCtrl = uiCtrl;

				this.container = uiCtrl.view.Get<RectTransform>("@Pupop_Energy", false);
				Utility.CustomSetActive(this.container.gameObject, false);
				this.root = this.container.Find("win").transform as RectTransform;
				this.txtTip = root.Find("tips").GetComponent<Text>();

				this.btnClose = root.Find("BtnClose").GetComponent<GameCore.UGUI.CUIButton>();
				this.btnUseMoney = root.Find("diamond/btn").GetComponent<GameCore.UGUI.CUIButton>();
				this.txtUseDiamond = root.Find("diamond/btn/text").GetComponent<Text>();
				this.btnUseVideo = root.Find("video/btn").GetComponent<GameCore.UGUI.CUIButton>();
				this.txtUseVideo = root.Find("video/btn/text").GetComponent<Text>();
				this.txtMyEnergy = root.Find("myEnergy/text").GetComponent<Text>();
				this.txtAddByDiamond = root.Find("diamond/text").GetComponent<Text>();
				this.txtAddByVideo = root.Find("video/text").GetComponent<Text>();

				this.originPos = this.root.anchoredPosition;

				this.btnClose.onClick.AddListener(this.OnExitClick);
				this.btnUseMoney.onClick.AddListener(this.OnUseMoneyClick);
				this.btnUseVideo.onClick.AddListener(this.OnUseVideoClick);
			}

			/// <summary>
			/// Handles only the case of no video uses left, by greying and disabling the video
			/// button.
			/// </summary>
			public void ChangeButtonStatus()
			{
				if (CSingleton<PlayerData>.Instance.data.dailyData.addEnergyUseVideo <= 0)
				{
					this.btnUseVideo.enabled = false;
					CSingleton<CAtlasMgr>.Instance.SetGrey(btnUseVideo.gameObject, true);
				}
			}

			/// <summary>
			/// The tweens use SetUpdate(true), so they run on unscaled time. The amounts and costs
			/// are reread from game settings 104 to 107 on each Show and the labels are built from
			/// them; 3 uses left of 5 shows "3/5".
			/// </summary>
			public override void Show(System.Action callback = null)
			{
				base.Show();
				var scale = uiCtrl.view.uiform.GetScale();
				this.root.anchoredPosition = new Vector2(0, 2000 * scale.y);
				Utility.CustomSetActive(this.container.gameObject, true);
				this.root.DOLocalMoveY(this.originPos.y, 0.6f).SetEase(Ease.OutBounce).SetUpdate(true).Play();

				this.addByVideo = CSingleton<GameDataMgr>.Instance.cfg.GetGameSettingById(104).IntValue;
				this.addByDiamond = CSingleton<GameDataMgr>.Instance.cfg.GetGameSettingById(105).IntValue;
				this.useVideoNum = CSingleton<GameDataMgr>.Instance.cfg.GetGameSettingById(106).IntValue;
				this.useDiamondNum = CSingleton<GameDataMgr>.Instance.cfg.GetGameSettingById(107).IntValue;

				this.txtAddByVideo.text = "+" + addByVideo;
				this.txtAddByDiamond.text = "+" + addByDiamond;
				this.txtUseDiamond.text = string.Format("{0}", useDiamondNum);
				this.txtMyEnergy.text = string.Format("{0}", CSingleton<PlayerData>.Instance.GetItemById(1001).num);
				this.txtUseVideo.text = string.Format("{0}/{1}", CSingleton<PlayerData>.Instance.data.dailyData.addEnergyUseVideo, this.useVideoNum);
				this.txtTip.text = Singleton<TextManager>.Instance.GetText("10099");
				ChangeButtonStatus();
			}

			/// <summary>
			/// Unlike the gift popup, this has no isShow guard, so each call starts another
			/// slide-out and queues its own callback.
			/// </summary>
			public override void Close(System.Action callback = null)
			{
				base.Close();
				var scale = uiCtrl.view.uiform.GetScale();
				this.root.DOLocalMoveY(2600 * scale.y, 0.6f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() =>
				{
					Utility.CustomSetActive(this.container.gameObject, false);
					callback?.Invoke();
				}).Play();
			}

			private void OnExitClick()
			{
				Close();
			}

			private void OnUseVideoClick()
			{
				// When no video uses are left for today, or the popup is closing, clicks do nothing.
				if (!isShow || CSingleton<PlayerData>.Instance.data.dailyData.addEnergyUseVideo <= 0)
				{
					return;
				}
				
				// The daily count is decremented and saved, and the energy granted, only inside
				// the close callback after a successful video.
				SdkMgr.Get(SdkID.Admob).SendMessage("ShowRewardBasedVideo", new Action<bool>(bSuc =>
				{
					if (bSuc)
					{
						this.Close(() =>
						{
							CSingleton<PlayerData>.Instance.data.dailyData.addEnergyUseVideo--;
							CSingleton<PlayerData>.Instance.Save();
							var item = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(1001);
							UIMgr.Get(UUID.PopupTips).Call("PopupTips", Singleton<TextManager>.Instance.GetText(item.Name) + "+" + addByVideo);
							CSingleton<PlayerData>.Instance.AddItemNum(1001, addByVideo);
						});
					}
				}));
			}

			private void OnUseMoneyClick()
			{
				// UseItem takes the first callback when the diamond cost can be paid, which closes
				// the popup and grants addByDiamond energy. Otherwise the second callback opens
				// the shop's coin page and this popup stays open.
				CSingleton<PlayerData>.Instance.UseItem(1002, useDiamondNum, ()=> 
				{
					Close(() =>
					{
						var item = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(1001);
						UIMgr.Get(UUID.PopupTips).Call("PopupTips", Singleton<TextManager>.Instance.GetText(item.Name) + "+" + this.addByDiamond);
						CSingleton<PlayerData>.Instance.AddItemNum(1001, this.addByDiamond);
					});
				}, () =>
				{
					UIMgr.Open(UUID.Shop, null).Call("BuyCoins");
				});
			}
		}

		/// <summary>
		/// These hide the base properties with the typed Map view and model, which SetView and
		/// SetModel assign.
		/// </summary>
		public new MapView view { get; private set; }
		public new MapModel model { get; private set; }

		bool isFirstEnter = true;

		/// <summary>
		/// Pools: the lists hold the entries on screen in order, and the stacks hold hidden entries
		/// waiting to be reused.
		/// </summary>
		List<MapCtrl.ChapterItem> mapChapterList = new List<MapCtrl.ChapterItem>();
		Stack<MapCtrl.ChapterItem> unUseMapItemList = new Stack<MapCtrl.ChapterItem>();

		List<MapCtrl.LevelsItem> levelItemList = new List<MapCtrl.LevelsItem>();
		Stack<MapCtrl.LevelsItem> unUseLevelItemList = new Stack<MapCtrl.LevelsItem>();


		private GameCore.CAtlasData atlas;

		public override void SetModel(UIModel m)
		{
			base.SetModel(m);
			this.model = (MapModel)m;
		}

		public override void SetView(UIView v)
		{
			base.SetView(v);
			this.view = (MapView)v;
		}

		public bool OnKeyCodeBack()
		{
			this.OnBack2ChapterClick();
			return true;
		}

		/// <summary>
		/// Undoes what InitView registered: the item-update event, the map back key and the
		/// repeating gift timer.
		/// </summary>
		public override void OnClose()
		{
			CSingleton<EventRouter>.Instance.RemoveEventHandler(EventID.ON_ITEM_UPDATE, OnItemUpdate);
			CSingleton<EscKeyHandlerMgr>.Instance.UnRegisterBackupKey(enumEscKeyHandlerSort.enumEscKeyHandlerSort_Map);
			CSingleton<CTimerManager>.Instance.RemoveTimerSafely(ref giftTimer);
			base.OnClose();
		}

		/// <summary>
		/// Registers OnAppear, the item-update event and the back key, builds both popups, and
		/// starts with the chapter list showing and the level grid hidden. Clearing the pools here
		/// drops references only; it destroys no GameObjects.
		/// </summary>
		public override void InitView()
		{
			base.InitView();
			this.view.uiform.OnAppear += OnAppear;

			CSingleton<EventRouter>.Instance.AddEventHandler(EventID.ON_ITEM_UPDATE, OnItemUpdate);
			CSingleton<EscKeyHandlerMgr>.Instance.RegisterBackupKey(OnKeyCodeBack, enumEscKeyHandlerSort.enumEscKeyHandlerSort_Map);

			this.view = (MapView)this.baseView;
			this.unUseMapItemList.Clear();
			this.mapChapterList.Clear();

			this.view.btnSettings.onClick.AddListener(this.OnSettingsClick);
			this.view.btnEngery.onClick.AddListener(this.OnEngeryClick);
			this.view.btnCoin.onClick.AddListener(this.OnCoinClick);
			this.view.btnDiamond.onClick.AddListener(this.OnDiamondClick);
			this.view.btnShop.onClick.AddListener(this.OnShopClick);

			this.view.uiform.GetViewSize();
			this.atlas = GameCore.CSingleton<GameCore.CAtlasMgr>.Instance.Get(enAtlas.Map);
			if (isFirstEnter)
			{
				isFirstEnter = false;
			}

			Utility.CustomSetActive(this.view.chapters.gameObject, true);
			Utility.CustomSetActive(this.view.levels.gameObject, false);
			this.view.btnBack2Chapter.onClick.AddListener(OnBack2ChapterClick);

			this.giftPopup = new UIGiftPopup(this);
			this.view.btnGift.onClick.AddListener(OnGiftClick);

			this.energyPopup = new UIEnergyPopup(this);

			UpdateUI();
		}

		/// <summary>
		/// Id of the gift countdown timer; UpdateUI always removes the old timer before deciding
		/// whether to add another.
		/// </summary>
		int giftTimer;
        /// <summary>
        /// Shows the gift button, its effect and its countdown according to the gift manager. While
        /// a gift exists, a timer added with 500 and -1 updates the countdown text. When the gift
        /// turns collectible or disappears, that timer calls UpdateUI, which removes it and shows
        /// the new state.
        /// </summary>
        void UpdateUI()
        {
			CSingleton<CTimerManager>.Instance.RemoveTimerSafely(ref giftTimer);
			Utility.CustomSetActive(this.view.giftFx, CSingleton<OnlineGiftMgr>.Instance.CanCollectGift());
			Utility.CustomSetActive(this.view.goGift, CSingleton<OnlineGiftMgr>.Instance.HasGift());
			Utility.CustomSetActive(this.view.txtGiftTimer.gameObject, CSingleton<OnlineGiftMgr>.Instance.HasGift());
			if (CSingleton<OnlineGiftMgr>.Instance.HasGift())
			{
				this.view.txtGiftTimer.text = "";
				this.giftTimer = CSingleton<CTimerManager>.Instance.AddTimer(500, -1, (_) =>
				{
					if (CSingleton<OnlineGiftMgr>.Instance.CanCollectGift())
					{
						UpdateUI();
						return;
					}
                    else if (CSingleton<OnlineGiftMgr>.Instance.HasGift())
                    {
						var timeStr = CSingleton<OnlineGiftMgr>.Instance.GetTimerString();
						this.view.txtGiftTimer.text = timeStr;
						return;
                    }

					//对齐
					UpdateUI();
				});
			}
		}

		/// <summary>
		/// curSelectChapter is -1 when no chapter is chosen; otherwise the level grid is rebuilt
		/// each time the form appears, so it reflects current progress.
		/// </summary>
		private void OnAppear()
		{
			if (model.curSelectChapter < 0 || this.mapChapterList.Count <= model.curSelectChapter)
			{
				return;
			}

			this.RefreshLvList(model.curSelectChapter);
		}

		public override void OnOpen()
		{
			base.OnOpen();
			this.Call("OnRefreshItem");
		}

		/// <summary>
		/// Refresh messages are queued through the view's load events rather than run at once, and
		/// "BuyEnergy" opens the energy popup. Other keys are ignored.
		/// </summary>
		public override void Call(string msgKey, params object[] args)
		{
			if (msgKey == "OnRefreshList")
			{
				this.view.AddLoadEvent(this.RefreshChapterList);
			}
			else if (msgKey == "OnRefreshItem")
			{
				this.view.AddLoadEvent(this.RefreshItem);
			}
			else if (msgKey == "BuyEnergy")
			{
				this.energyPopup.Show(null);
			}
		}

		private void OnItemUpdate()
		{
			this.RefreshItem();
		}

		/// <summary>
		/// The back key and the back button first leave the level grid for the chapter list. From
		/// the chapter list they return to the main screen and clear the chosen chapter.
		/// </summary>
		void OnBack2ChapterClick()
		{
			if (this.view.chapters.gameObject.activeSelf)
			{
				UIMgr.Open(UUID.Main);
				UIMgr.Close(UUID.Map);
				model.curSelectChapter = -1;
			}
			else
			{
				Utility.CustomSetActive(this.view.chapters.gameObject, true);
				Utility.CustomSetActive(this.view.levels.gameObject, false);
			}
		}

		private void OnChapterItemClick(ChapterItem item)
		{
			this.model.curSelectChapter = item.chapterId;
			Utility.CustomSetActive(this.view.chapters.gameObject, false);
			Utility.CustomSetActive(this.view.levels.gameObject, true);
			this.RefreshLvList(model.curSelectChapter);
		}

		private void OnLvItemClick(LevelsItem item)
		{
			this.model.curSelectLvIdx = item.index;
			ShowPopupWindows();
		}

		/// <summary>
		/// Item 1001 is the count that RefreshEngery shows. With at least one, the level data
		/// selected through curSelectLvIdx is read from the Map controller's model and played. With
		/// none, a tip shows, and the energy popup opens only if the count is below its maximum.
		/// </summary>
		void ShowPopupWindows()
        {
			if (CSingleton<PlayerData>.Instance.GetItemById(1001).num > 0)
			{
				var item = UIMgr.Get<MapCtrl>(UUID.Map).model.curSelectLvData;
				Singleton<GameLogicMgr>.Instance.PlayGame(item);
			}
			else
			{
				UIMgr.Get(UUID.PopupTips).Call("PopupTips", "Energy is not enough!");
				var itemData = CSingleton<PlayerData>.Instance.GetItemById(1001);
				if (itemData.num < itemData.maxNum)
				{
					UIMgr.Get(UUID.Map).Call("BuyEnergy");
				}
			}
		}

		void OnDiamondClick()
        {
			UIMgr.Open(UUID.Shop).Call("BuyCoins");
		}

		void OnCoinClick()
        {
			UIMgr.Open(UUID.Shop).Call("BuyCoins");
		}

		/// <summary>
		/// When the energy count is full, the click has no effect.
		/// </summary>
		void OnEngeryClick()
        {
			var itemData = CSingleton<PlayerData>.Instance.GetItemById(1001);
			if (itemData.num < itemData.maxNum)
			{
				this.energyPopup.Show(null);
			}
		}

		CCoroutine _DoRefreshChapterList;
		/// <summary>
		/// Stopping the previous run first keeps one rebuild going at a time, so two rapid calls
		/// cannot add entries twice.
		/// </summary>
		public void RefreshChapterList()
		{
			CSingleton<CCoroutineManager>.Instance.StopCoroutine(this._DoRefreshChapterList);
			this._DoRefreshChapterList =
				CSingleton<CCoroutineManager>.Instance.StartCoroutine(this.DoRefreshChapterList());
		}

		/// <summary>
		/// Chapter IDs start at 1, and lvData is indexed by them. Each card sits 400 units below
		/// the previous one, starting at -395, and the content grows by 400 from a base of 25:
		/// three chapters sit at -395, -795 and -1195 in content 1225 tall. maxOpenIdx ends as the
		/// zero-based position of the last unlocked chapter.
		/// </summary>
		IEnumerator DoRefreshChapterList()
		{
			this.ClearChapterList();
			var scrollContent = this.view.chapterScroll.content;
			var lvData = model.GetLevelsData();

			var top = -395f;
			var height = 25f;
			var maxOpenIdx = 0;
			for (int i = 1, len = lvData.Count; i <= len; ++i)
			{
				var item = this.NewMapItem(scrollContent);
				this.mapChapterList.Add(item);

				item.SetData(i, lvData[i], this.atlas, top);
				if (item.IsUnlock())
				{
					maxOpenIdx = i - 1;
				}
				top -= 400;
				height += 400;
			}

			scrollContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
			this.view.chapterScroll.verticalNormalizedPosition = 1f;

			// A chapter kept in the model is reopened by its 1-based ID, so chapter 3 uses list
			// entry 2.
			if (model.curSelectChapter >= 0)
			{
				OnChapterItemClick(mapChapterList[model.curSelectChapter - 1]);
			}

			GotoChapterByIdx(maxOpenIdx);
			yield return null;
		}

		/// <summary>
		/// Hides each live entry and pushes it for reuse; the GameObjects stay under their parent.
		/// </summary>
		public void ClearChapterList()
		{
			foreach (var item in this.mapChapterList)
			{
				item.OnUnuse();
				this.unUseMapItemList.Push(item);
			}
			this.mapChapterList.Clear();
		}

		/// <summary>
		/// A pooled entry is preferred. Either way, InitView rebinds it to OnChapterItemClick and
		/// OnUse shows it.
		/// </summary>
		private MapCtrl.ChapterItem NewMapItem(RectTransform itemRoot)
		{
			MapCtrl.ChapterItem item;
			if (this.unUseMapItemList.Count > 0)
			{
				item = this.unUseMapItemList.Pop();
			}
			else
			{
				item = new MapCtrl.ChapterItem();
			}

			item.InitView(this, this.view.itemChapterPrefab, itemRoot, this.OnChapterItemClick);

			item.OnUse();
			return item;
		}
		CCoroutine _DoRefreshLvList;
		public void RefreshLvList(int idx)
		{
			CSingleton<CCoroutineManager>.Instance.StopCoroutine(this._DoRefreshLvList);
			this._DoRefreshLvList =
				CSingleton<CCoroutineManager>.Instance.StartCoroutine(this.DoRefreshLvList(idx));
		}

		/// <summary>
		/// Here maxOpenIdx counts the unlocked levels, unlike the chapter version, and a selected
		/// level index kept in the model replaces it.
		/// </summary>
		IEnumerator DoRefreshLvList(int chapter)
		{
			this.ClearLvList();
			var scrollContent = this.view.lvScroll.content;
			var maxOpenIdx = 0;
			var lvData = model.GetLevelsData()[chapter];
			int i = -1;
			foreach (var item in lvData)
			{
				++i;
				var lv = this.NewLvItem(scrollContent);
				levelItemList.Add(lv);
				lv.SetData(i, this.atlas, item);
				if (lv.IsUnlock())
				{
					++maxOpenIdx;
				}
			}

			// This one-frame wait comes before GotoLevelByIdx reads the content and viewport
			// sizes, which gives layout a frame to update them.
			yield return null;

			if (model.curSelectLvIdx >= 0)
			{
				maxOpenIdx = model.curSelectLvIdx;
			}

            GotoLevelByIdx(maxOpenIdx);
			yield return null;
		}

        public void ClearLvList()
		{
			foreach (var item in this.levelItemList)
			{
				item.OnUnuse();
				this.unUseLevelItemList.Push(item);
			}
			this.levelItemList.Clear();
		}

		private MapCtrl.LevelsItem NewLvItem(RectTransform itemRoot)
		{
			MapCtrl.LevelsItem item;
			if (this.unUseLevelItemList.Count > 0)
			{
				item = this.unUseLevelItemList.Pop();
			}
			else
			{
				item = new MapCtrl.LevelsItem();
			}

			item.InitView(this.view.itemLvPrefab, itemRoot, this.OnLvItemClick);

			item.OnUse();
			return item;
		}

		private void OnSettingsClick()
        {
			UIMgr.Open(UUID.Settings);
        }
		void OnShopClick()
		{
			UIMgr.Open(UUID.Shop).Call("BuyOffers");
		}

		public void RefreshItem()
		{
			this.RefreshEngery();
			this.RefreshCoin();
			this.RefreshDiamonds();
		}

		public void RefreshEngery()
		{
			var itemData = CSingleton<PlayerData>.Instance.GetItemById(1001);
			view.txtEngery.text = string.Format("{0}/{1}", itemData.num, itemData.maxNum);
			ShowEngery();
		}

		public void RefreshCoin()
		{
			var num = CSingleton<PlayerData>.Instance.GetItemById(1003).num;
			view.txtCoin.text = string.Format("{0}", num);
			// Counts above 999999 switch the label to font size 32; smaller counts leave the size
			// as it was.
			if (num > 999999)
            {
				view.txtCoin.fontSize = 32;
			}
		}

		public void RefreshDiamonds()
		{
			var num = CSingleton<PlayerData>.Instance.GetItemById(1002).num;
			view.txtDiamond.text = string.Format("{0}", num);

			if (num > 999999)
			{
				view.txtDiamond.fontSize = 32;
			}
		}
		Coroutine engeryTick;
		Coroutine checkAds;
		/// <summary>
		/// Restarts the countdown coroutine on the CD label when energy is below its maximum and
		/// hides the label when energy is full. It also restarts the banner check on every call.
		/// </summary>
		private void ShowEngery()
		{
			var itemData = CSingleton<PlayerData>.Instance.GetItemById(1001);
			if (itemData.num < itemData.maxNum)
			{
				Utility.CustomSetActive(view.txtEngeryCD.gameObject, true);
				if (engeryTick != null)
				{
					view.txtEngeryCD.StopCoroutine(engeryTick);
				}
				engeryTick = view.txtEngeryCD.StartCoroutine(DoEngeryTick());
			}
			else
			{
				Utility.CustomSetActive(view.txtEngeryCD.gameObject, false);
			}

			if (this.checkAds != null)
            {
				this.view.txtEngery.StopCoroutine(this.checkAds);
			}
			this.checkAds = this.view.txtEngery.StartCoroutine(DoCheckAdView());
		}

		/// <summary>
		/// Sends DestroyBanner to the ad SDK five times, one second apart, then clears its own
		/// handle.
		/// </summary>
		IEnumerator DoCheckAdView()
        {
			var second = new WaitForSeconds(1f);
			for (int i = 0; i < 5; i++)
			{
				SdkMgr.Get(SdkID.Admob).SendMessage("DestroyBanner");
				yield return second;
			}
			checkAds = null;
		}

		/// <summary>
		/// Updates the countdown every half second, and while server time reads 0 nothing is shown.
		/// If now is earlier than lastProductTime, lastProductTime is reset to now and the label
		/// shows 00:00. Otherwise the wait is Period minus the elapsed time, floored at 0: with
		/// Period 300 and 175 elapsed, 125 seconds shows "02:05".
		/// </summary>
		IEnumerator DoEngeryTick()
		{
			var itemData = CSingleton<PlayerData>.Instance.GetItemById(1001);
			var second = new WaitForSeconds(0.5f);
			while (true)
			{
				var now = TimeManager.Instance.GetServerCurTime();
				if (now == 0)
				{
					yield return second;
					continue;
				}

				float curCD = now - itemData.lastProductTime;
				if (curCD < 0)
				{
					curCD = PlayerData.Period;
					itemData.lastProductTime = now;
				}

				var waitTime = (int)(PlayerData.Period - curCD);
				if (waitTime < 0)
				{
					waitTime = 0;
				}

				int minute = waitTime / 60;
				int sec = waitTime % 60;
				var timeStr = string.Format("{0:D2}:{1:D2}", minute, sec);
				view.txtEngeryCD.text = timeStr;
				yield return second;
			}
		}

		/// <summary>
		/// idx is a zero-based chapter position, turned into a count from the end of the list. With
		/// 10 chapters and idx 3, idx becomes 2 and then 8, so curY = 395 + 400 * 7 - viewport.
		/// With a 1000 viewport and 4025 content, delta 3025 gives 2195 / 3025, about 0.73. Nothing
		/// moves when the content fits the viewport.
		/// </summary>
		void GotoChapterByIdx(int idx)
		{
			if (idx > 0)
            {
				idx--;
			}
			idx = this.mapChapterList.Count - idx;
			if (idx < 0)
			{
				idx = 0;
			}

			var scroll = this.view.chapterScroll;
			var contentSize = scroll.content.rect.size;
			var viewportSize = scroll.viewport.rect.size;
			var delta = contentSize.y - viewportSize.y;
			if (delta <= 0)
			{
				return;
			}
			var curY = 395 + 400 * (idx - 1) - viewportSize.y ;
			if (curY < 0)
			{
				curY = 0;
			}

			var pos = curY / delta;
			scroll.verticalNormalizedPosition =  Mathf.Clamp01(pos);
        }

		/// <summary>
		/// Works like GotoChapterByIdx but counts grid rows. With 20 levels and idx 5, idx becomes
		/// 4 and then 16. A constraintCount of 2 gives 8 rows, so curY = 8 * cellSize.y + 7 *
		/// spacing.y - viewport, clamped at 0 and then divided by the overflow delta.
		/// </summary>
		void GotoLevelByIdx(int idx)
		{
			if (idx > 0)
			{
				idx--;
			}

			idx = this.levelItemList.Count - idx;
			if (idx < 0)
			{
				idx = 0;
			}

			var scroll = this.view.lvScroll;
			var contentSize = scroll.content.rect.size;
			var viewportSize = scroll.viewport.rect.size;
			var delta = contentSize.y - viewportSize.y;
			if (delta <= 0)
			{
				return;
			}

			var lines = idx / this.view.lvGridLayout.constraintCount;
			if (idx % 2 != 0)
			{
				//最后一行的唯一一个item
				lines++;
			}

			if (lines < 0)
            {
				lines = 0;
            }

			var curY = lines * this.view.lvGridLayout.cellSize.y + this.view.lvGridLayout.spacing.y * (lines - 1) - viewportSize.y;
			if (curY < 0)
			{
				curY = 0;
			}

			var pos = curY / delta;
			scroll.verticalNormalizedPosition = Mathf.Clamp01(pos);
		}

		UIGiftPopup giftPopup;
		/// <summary>
		/// CollectGift() with no argument yields the gift config or null, and with null no popup
		/// opens.
		/// </summary>
		void OnGiftClick()
        {
			var giftCfg = CSingleton<OnlineGiftMgr>.Instance.CollectGift();
			if (giftCfg == null)
            {
				return;
            }

			this.giftPopup.Show(giftCfg);
        }

		UIEnergyPopup energyPopup;
	}
}
