/*
 * Connects Unity to the Android billing class named in CLASS through static calls made by
 * AndroidHelper. Startup creates a listener bound to this controller and calls InitPay.
 * OnInit(true) gathers the product IDs from the config's Offers and Coins: a comma list is sent to
 * QueryItem to fetch prices into gpItems, and a pipe list is kept in m_sku for SetGoogleSKUS (the
 * "CheckCosume" message). A purchase stores a single pending callback, which OnPaySuc or OnPayFail
 * invokes once and then clears. Call("GetGoogleItems") returns the price table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace GameLogic
{
    /// <summary>
    /// Each product string returned by the query is deserialised into this type, so the field names
    /// must match the JSON keys.
    /// </summary>
    public class GPItem
    {
        public string productId;
        public string type;
        public string price;
        public long price_amount_micros;
        public string price_currency_code;
        public string title;
        public string description;
    }

    public class Sdk_GooglePay : SdkController
    {
        private GooglePayListener listener;
        /// <summary>
        /// Only one purchase can be pending. A second BuyItem before the first finishes overwrites
        /// this field, and the first caller is never notified.
        /// </summary>
        private Action<bool, string> payCallback;

        public Dictionary<string, GPItem> gpItems = new Dictionary<string, GPItem>();

        public string CLASS = "com.game.google.GoogleSdk";

        public string base64Pub = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
        private string m_sku = "";

        public void OnInit(bool bSuc)
        {
            if (!bSuc)
            {
                return;
            }
            //构造一个列表的SKU
            string COIN_SKU = "";
            // Both lists skip entries with an empty GoogleID. For example, Offers "a" and "b" plus
            // Coins "c" give message "a,b,c," (the trailing comma is kept) and COIN_SKU
            // "a|b|c|123".
            StringBuilder message = new StringBuilder();
            foreach (var item in GameCore.CSingleton<GameDataMgr>.Instance.cfg.Offers)
            {
                if (string.IsNullOrEmpty(item.GoogleID))
                {
                    continue;
                }
                message.Append(item.GoogleID);
                message.Append(",");

                COIN_SKU += item.GoogleID;
                COIN_SKU += "|";
            }
            foreach (var item in GameCore.CSingleton<GameDataMgr>.Instance.cfg.Coins)
            {
                if (string.IsNullOrEmpty(item.GoogleID))
                {
                    continue;
                }

                message.Append(item.GoogleID);
                message.Append(",");

                COIN_SKU += item.GoogleID;
                COIN_SKU += "|";
            }
            // A fixed entry is appended last, so COIN_SKU never ends with a separator and is
            // non-empty even when no config item has an ID.
            COIN_SKU += "123";

            //查询价格
            QueryItem(message.ToString(), (bool isOK, string json) =>
            {
                if (!isOK)
                {
                    return;
                }
                // The response is a JSON array of strings, and each string is itself a JSON object
                // that is parsed separately.
                string[] item = JsonHelper.JsonToObject<string[]>(json);
                // The table is cleared only after a successful reply, so a failed query leaves
                // earlier entries in place.
                gpItems.Clear();
                foreach (var v in item)
                {
                    GPItem g = JsonHelper.JsonToObject<GPItem>(v);
                    // For duplicate productIds, the first entry is kept.
                    if (!gpItems.ContainsKey(g.productId))
                    {
                        gpItems.Add(g.productId, g);
                    }
                }
            });

            // m_sku is set right away, without waiting for the price query, and it does not depend
            // on that query's outcome.
            m_sku = COIN_SKU;
        }

        

        public override void OnRegister()
        {
        }

        public override void OnUnregister()
        {
        }

        public override void Startup()
        {
            listener = GooglePayListener.Init(this);
            AndroidHelper.CallStaticMethod(CLASS, "InitPay", base64Pub, GameUtility.isDebugMode);
        }


        public void SetGoogleSKUS()
        {
            AndroidHelper.CallStaticMethod(CLASS, "InitPaySKU", m_sku);
        }



        public override void SendMessage(string msgKey, params object[] args)
        {
            switch (msgKey)
            {
                case "CheckCosume":
                    SetGoogleSKUS();
                    break;
                case "BuyItem":
                    // Expected args are: product key, model string, then the Action<bool, string>
                    // result callback.
                    string itemKey = (string)args[0];
                    string itemModel = (string)args[1];
                    payCallback = (Action<bool, string>)args[2];
                    AndroidHelper.CallStaticMethod(CLASS, "BuyItem", itemKey, itemModel);
                    break;
                case "QueryItem":
                    string strItemKey = (string)args[0];
                    Action<bool, string> codeCallback = (Action<bool, string>)args[1];
                    QueryItem(strItemKey, codeCallback);
                    break;
                default:
                    break;
            }
        }

        void QueryItem(string itemKey, Action<bool, string> callback)
        {
           // The callback is wrapped in JAction.Two so that it can be passed through to the
           // Android side.
           AndroidHelper.CallStaticMethod(CLASS, "QueryItem", itemKey,new JAction.Two<bool, string>(callback));
        }

        public override T Call<T>(string msgKey)
        {
            switch (msgKey)
            {
                case "GetGoogleItems":
                    // The caller gets the live dictionary, not a copy. T must be compatible with
                    // Dictionary<string, GPItem>, or the cast throws. Other keys fall through to
                    // the base class.
                    return (T)(object)gpItems;
            }
            return base.Call<T>(msgKey);
        }

        internal void OnPayFail()
        {
            // The callback is cleared after use so that a repeated result cannot notify the same
            // caller twice.
            payCallback?.Invoke(false, "");
            payCallback = null;
        }

        internal void OnPaySuc(string productId)
        {
            payCallback?.Invoke(true, productId);
            payCallback = null;
        }
    }
}
