// Stand-in for the Java class com.game.google.GoogleSdk (the game's Google Play billing plug-in, behind AndroidJavaClass): prices are $0.99, every purchase comes back unpaid unless a test called PayNextPurchase; answers reach the GameObject "_GoogleSdk" in the next frame, as UnitySendMessage would; InitPay is written to the console; OnExitRequest ends the app with Application.Quit(), as the plug-in does on the device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using UnityEngine;

namespace GooglePlayBilling
{
    public static class GoogleSdk
    {
        static bool s_PayNext;

        // For tests only: the next BuyItem is paid, then reported and consumed as the plug-in would.
        public static void PayNextPurchase() { s_PayNext = true; }

        // Runs when the stubs assembly is first used, so the Java class is there before the game calls it.
#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Register() { AndroidJavaObject.Register("com.game.google.GoogleSdk", Call); }

        // InitPaySKU finds no pending purchase, so nothing is consumed.
        static object Call(string method, object[] args)
        {
            switch (method)
            {
                case "InitPay": Console.WriteLine("[GooglePlayBilling] InitPay"); Send("OnInitSuc", ""); break;
                case "QueryItem": Query((string)args[0], (AndroidJavaProxy)args[1]); break;
                case "BuyItem": Buy((string)args[0]); break;
                case "OnExitRequest": Application.Quit(); break;
            }
            return null;
        }

        // Answers (true, JSON array of SkuDetails JSON strings) for "id1,id2,".
        static void Query(string skus, AndroidJavaProxy callback)
        {
            var details = skus.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(sku => JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "productId", sku }, { "type", "inapp" }, { "price", "$0.99" }, { "price_amount_micros", 990000 },
                { "price_currency_code", "USD" }, { "title", sku }, { "description", sku },
            })).ToArray();
            string json = JsonConvert.SerializeObject(details);
            Engine.Context.Post(_ => callback.Invoke("onCallback", new object[] { true, json }), null);
        }

        // Unpaid: OnPayNotify with empty purchaseData, which the game reports to the shop as a failure.
        static void Buy(string sku)
        {
            string purchaseData = s_PayNext ? JsonConvert.SerializeObject(new Dictionary<string, string> { { "productId", sku } }) : "";
            Send("OnPayNotify", JsonConvert.SerializeObject(new Dictionary<string, string> { { "purchaseData", purchaseData } }));
            if (!s_PayNext) return;
            s_PayNext = false;
            Send("OnConsumeSuc", sku);
        }

        static void Send(string method, string arg)
        {
            Engine.Context.Post(_ => GameObject.Find("_GoogleSdk").SendMessage(method, arg), null);
        }
    }
}
