/*
 * Binds the shop screen's widgets after the view loads: it looks up the close button, two tab
 * toggles, two scroll frames, two tables and two row templates by their "@"-prefixed names, then
 * hides both templates.
 */
namespace GameLogic {
	using UnityEngine;
	using GameCore.UGUI;

	public class ShopView : UIView
	{
        public CUIToggle[] tabs = new CUIToggle[2];

        public CUIButton btnClose;

        public CUITableView coinsTable;

        public CUITableView offersTable;

        public GameObject[] frames = new GameObject[2];

        public GameObject tplOffer;

        public GameObject tplCoint;

        protected override void OnViewLoaded() {
            base.OnViewLoaded();

            this.btnClose = this.Get<CUIButton>("@btnClose", false);
            // Tabs and frames share indices, with 0 for offers and 1 for coins, so each tab pairs
            // with its frame by position.
            this.tabs[0] = this.Get<CUIToggle>("@tab_offers", false);
            this.tabs[1] = this.Get<CUIToggle>("@tab_coins", false);

            this.frames[0] = this.Get("@ScrollView_Offers", false).gameObject;
            this.frames[1] = this.Get("@ScrollView_Coins", false).gameObject;

            this.coinsTable = this.Get<CUITableView>("@CoinTable", false);
            this.offersTable = this.Get<CUITableView>("@OffersTable", false);

            this.tplOffer = this.Get("@tpl_offers", false).gameObject;
            this.tplCoint = this.Get("@tpl_coins", false).gameObject;

            // Both templates are hidden right after lookup, so they stay out of view.
            Utility.CustomSetActive(this.tplOffer, false);
            Utility.CustomSetActive(this.tplCoint, false);
        }
    }
}
