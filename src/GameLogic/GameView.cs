/*
 * Caches the game screen's widgets when its view loads: the pause button, booster slots, reward
 * star toggles, board and mask rects, a hidden score prefab and a hidden transition image. Lookups
 * go by "@" names or fixed child paths, so renaming nodes in the prefab breaks them. After
 * caching, screens at least twice as tall as they are wide get the star bar, the reward group and
 * the pause button shifted down.
 */
using GameCore.UGUI;
using UnityEngine;
using UnityEngine.UI;

namespace GameLogic
{
    class GameView : UIView
    {
        public CUIButton        btnPause;
        public CUIButton[]      btnBooster = new CUIButton[5];
        public RectTransform    root;
        public RectTransform    board;
        public RectTransform    bottomMask;
        public RectTransform    starScorePfb;
        public Text             tutorialMaskTip;
        public RawImage         transition;
        public RectTransform    starBarRoot;
        public Toggle[]         reward_stars = new Toggle[3];
        public RectTransform    rewardRoot;
        public RectTransform    btnPauseRect;

        private void FitiPhoneXScreen()
        {
            // iPhoneX or longer screen.
            bool bFitiPhone = (float)Screen.height / (float)Screen.width >= 2f;
            // Ratio examples: 2436x1125 gives about 2.17 and shifts, 1920x1080 gives 1.78 and does
            // not. Only starBarRoot is null-checked, so this must run after rewardRoot and
            // btnPauseRect are assigned, as OnViewLoaded does by calling it last.
            if (bFitiPhone && starBarRoot)
            {
                // Sets the bar's top edge 50 units below its anchor; the lines below move the
                // reward group and pause button down 45.
                starBarRoot.offsetMax = new Vector2(0, -50);
                rewardRoot.anchoredPosition = new Vector2(rewardRoot.anchoredPosition.x, rewardRoot.anchoredPosition.y - 45f);
                // btnPause
                btnPauseRect.anchoredPosition = new Vector2(btnPauseRect.anchoredPosition.x, btnPauseRect.anchoredPosition.y - 45f);
            }
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            var current = uiform.transform;

            btnPause = Get<CUIButton>("@BtnPause");
            // Same "@BtnPause" node as btnPause, fetched as a RectTransform for the tall-screen
            // shift.
            btnPauseRect = Get<RectTransform>("@BtnPause");
            root = current.Find("Root") as RectTransform;
            var boosters = Get<RectTransform>("@Booster");
            for (int i = 0; i < btnBooster.Length; i++)
            {
                // Fills the five slots from children HLayout/Item_01 to Item_05; D2 pads i+1 to
                // two digits.
                btnBooster[i] = boosters.Find(string.Format("HLayout/Item_{0:D2}", i + 1)).GetComponent<CUIButton>();
            }
            var stars = Get("@Reward");
            for (int i = 1; i <= 3; i++)
            {
                // Children named "01" to "03" fill indices 0 to 2.
                reward_stars[i - 1] = stars.Find(i.ToString("D2")).GetComponent<Toggle>();
            }

            starScorePfb = Get<RectTransform>("@StarScorePfb");
            Utility.CustomSetActive(starScorePfb.gameObject, false);
            transition = Get<RawImage>("@Transition");
            Utility.CustomSetActive(transition.gameObject, false);

            board = Get<RectTransform>("@GameBoard");
            bottomMask = Get<RectTransform>("@BottomMask");
            starBarRoot = Get<RectTransform>("@Starbar");
            // The reward group is the parent of the "@Reward" node, not that node itself.
            rewardRoot = Get("@Reward").parent.GetComponent<RectTransform>();

            FitiPhoneXScreen();
        }
    }
}
