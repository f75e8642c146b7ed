namespace GameLogic {
	using System.Collections.Generic;
	using GameCore;

	public class ShopModel : UIModel
	{
        private List<pb2.t_Coins> _coins;
        private List<pb2.t_Offers> _offers;
        private Dictionary<string, GPItem> _gpItems;

        public List<pb2.t_Coins> coins {
            get {
                if (this._coins == null) {
                    this._coins = new List<pb2.t_Coins>();
                    this._coins.AddRange(CSingleton<GameDataMgr>.Instance.cfg.Coins);
                }
                return this._coins;
            }
        }


        public List<pb2.t_Offers> offers {
            get {
                if (this._offers == null) {
                    this._offers = new List<pb2.t_Offers>();
                    this._offers.AddRange(CSingleton<GameDataMgr>.Instance.cfg.Offers);
                }
                return this._offers;
            }
        }

        public Dictionary<string, GPItem> gpItems {
            get {
#if UNITY_EDITOR
                if (this._gpItems == null) {
                    this._gpItems = new Dictionary<string, GPItem>();
                    GPItem item = null;
                    if (Packages.developType == DevelopType.kDevelopTypeGoogle) {
                        item = new GPGItem();
                    }
                    else if (Packages.developType == DevelopType.kDevelopTypeAMZ) {
                        item = new GPAItem();
                    }
                    for (int i = 0; i < this.coins.Count; ++i) {
                        this._gpItems[this.coins[i].Gp] = item;
                    }
                    for (int i = 0; i < this.offers.Count; ++i) {
                        this._gpItems[this.offers[i].Gp] = item;
                    }
                }
                return this._gpItems;
#else
                if (this._gpItems == null) {
                    this._gpItems = SdkMgr.Get(SdkID.GooglePay).Call<Dictionary<string, GPItem>>("GetGoogleItems");
                }
                return this._gpItems;
#endif
            }
        }
    }
}
