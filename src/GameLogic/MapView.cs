/*
 * Binds the map screen's widgets by looking up "@"-named children once the view loads. These are
 * the menu buttons and resource texts, the hidden chapter and level item templates, the two scroll
 * views, the chapter and level mode roots, and the gift button with its timer and effect. After
 * binding, it lowers the top edges on tall screens and sends a "DestroyBanner" message to the
 * Admob SDK entry. The public fields are the handles other map code reads; none of them are valid
 * until OnViewLoaded has run.
 */
namespace GameLogic
{
    using GameCore.UGUI;
    using UnityEngine;
    using UnityEngine.UI;

    internal class MapView : UIView
    {
        /// <summary>
        /// 按钮
        /// </summary>
        public CUIButton btnSettings;
        public CUIButton btnShop;
        public CUIButton btnEngery;
        public CUIButton btnCoin;
        public CUIButton btnDiamond;

        public Text txtEngery;
        public Text txtCoin;
        public Text txtDiamond;
        public Text txtEngeryCD;

        /// <summary>
        /// item预设
        /// </summary>
        public GameObject itemChapterPrefab;
        public GameObject itemLvPrefab;
        /// <summary>
        /// 所有章节父
        /// </summary>
        public ScrollRect chapterScroll;
        /// <summary>
        /// 某章节的关卡根
        /// </summary>
        public ScrollRect lvScroll;
        /// <summary>
        /// 关卡根节点布局
        /// </summary>
        public GridLayoutGroup lvGridLayout;

        // 章节模式(大地图)和关卡模式切换
        public RectTransform chapters;
        public RectTransform levels;

       
        public CUIButton btnBack2Chapter;

        /// <summary>
        /// 菜单栏根
        /// </summary>
        public RectTransform menuRoot;

        /// <summary>
        /// 礼物相关
        /// </summary>
        public GameObject goGift;
        public CUIButton btnGift;
        public Text txtGiftTimer;
        public GameObject giftFx;

        /// <summary>
        /// The float cast keeps the ratio fractional. A 1125x2436 screen gives about 2.17 and gets
        /// menu, chapters and levels pulled down 45 units from the top, while 1080x1920 gives 1.78
        /// and is left untouched. Nothing changes if menuRoot is missing.
        /// </summary>
        private void FitiPhoneXScreen()
        {
            if (((float)(Screen.height)) / Screen.width > 2f)
            {
                if (menuRoot)
                {
                    menuRoot.offsetMax = new Vector2(0, -45);
                    chapters.offsetMax = new Vector2(0, -45);
                    levels.offsetMax = new Vector2(0, -45);
                }
            }
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            // Templates are hidden immediately so that only clones made from them appear on
            // screen.
            itemChapterPrefab = Get("@Item_chapter_tpl").gameObject;
            Utility.CustomSetActive(itemChapterPrefab, false);
            itemLvPrefab = Get("@Item_level_tpl").gameObject;
            Utility.CustomSetActive(itemLvPrefab, false);

            btnSettings = Get<CUIButton>("@BtnSettings");
            btnShop = Get<CUIButton>("@BtnShop");
            txtEngery = Get<Text>("@Engery_Text");
            txtCoin = Get<Text>("@Coin_Text");
            txtDiamond = Get<Text>("@Diamond_Text");
            txtEngeryCD = Get<UnityEngine.UI.Text>("@Engery_CD");

            chapterScroll = Get<ScrollRect>("@MapScrollView");
            lvScroll = Get<ScrollRect>("@ChapterScrollView");
            // The grid is read from lvScroll's content, so lvScroll must be fetched before this
            // step.
            lvGridLayout = lvScroll.content.GetComponent<GridLayoutGroup>();

            chapters = Get<RectTransform>("@Chapter");
            menuRoot = Get<RectTransform>("@Menu");
            levels = Get<RectTransform>("@Levels");
            btnBack2Chapter = Get<CUIButton>("@BtnBack2Chapter");
            btnEngery = Get<CUIButton>("@Engery");
            btnCoin = Get<CUIButton>("@Coin");
            btnDiamond = Get<CUIButton>("@Diamond");
            btnGift = Get<CUIButton>("@btnGift");
            goGift = btnGift.gameObject;
            txtGiftTimer = Get<Text>("@giftTimer");
            giftFx = Get("@giftFx").gameObject;
            Utility.CustomSetActive(giftFx, false);

            // Runs after menuRoot, chapters and levels are bound, since it adjusts all three.
            FitiPhoneXScreen();

            SdkMgr.Get(SdkID.Admob).SendMessage("DestroyBanner");
        }
    }
}
