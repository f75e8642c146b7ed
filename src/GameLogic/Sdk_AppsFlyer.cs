using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

namespace GameLogic
{
    /// <summary>
    /// Apps flyer
    /// </summary>
    public class Sdk_AppsFlyer : SdkController
    {
        bool tokenSent;


        public override void OnRegister()
        {
        }

        /// <summary>
        /// Removes the per-frame handler added in Startup. Without this, Update keeps running after
        /// the controller is unregistered.
        /// </summary>
        public override void OnUnregister()
        {
            GameCore.CSingleton<HotfixMgr>.Instance.onUpdate -= Update;
        }

        public override void Startup()
        {
            GameCore.CSingleton<HotfixMgr>.Instance.onUpdate += Update;
        }

        /// <summary>
        /// Runs every frame through HotfixMgr.onUpdate once Startup has subscribed it. Escape is
        /// the Android back key. Pressing it sends the activity to the background instead of
        /// quitting the app. This goes through the Android Java bridge, so it needs an Android
        /// player.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                currentActivity.Call<bool>("moveTaskToBack", true);
            }
        }

        /// <summary>
        /// Unknown keys are ignored. The level events read args[0]. Purchase and cart events read
        /// args[0] as the currency and args[1] as the revenue. A missing argument throws
        /// IndexOutOfRangeException, and a null one throws on ToString.
        /// </summary>
        public override void SendMessage(string msgKey, params object[] args)
        {
            switch (msgKey)
            {

                case "af_level_achieved":
                    {
                        Dictionary<string, string> afParams = new Dictionary<string, string>();
                        afParams.Add("level", args[0].ToString());
                        AppsFlyer.trackRichEvent("af_level_achieved", afParams);
                    }
                    break;
                case "af_level_failed":
                    {
                        Dictionary<string, string> afParams = new Dictionary<string, string>();
                        afParams.Add("level", args[0].ToString());
                        AppsFlyer.trackRichEvent("af_level_failed", afParams);
                    }
                    break;
                // These keys share one handler and reuse msgKey as the event name. Each call
                // counts one occurrence with the value "+1".
                case "af_video_click":
                case "af_video_show":
                case "af_interstitial_click":
                case "af_interstitial_show":
                case "af_banner_click":
                    {
                        Dictionary<string, string> afParams = new Dictionary<string, string>();
                        afParams.Add("num", "+1");
                        AppsFlyer.trackRichEvent(msgKey, afParams);
                    }
                    break;
                case "af_purchase":
                    {
                        Dictionary<string, string> customDict = new Dictionary<string, string>();
                        customDict.Add("af_currency", args[0].ToString());
                        customDict.Add("af_revenue", args[1].ToString());
                        // Quantity is always one, so the revenue is reported per event and not per
                        // unit.
                        customDict.Add("af_quantity", "1");
                        AppsFlyer.trackRichEvent("af_purchase", customDict);
                    }
                    break;
                case "af_add_to_cart":
                    {
                        Dictionary<string, string> customDict = new Dictionary<string, string>();
                        customDict.Add("af_currency", args[0].ToString());
                        customDict.Add("af_revenue", args[1].ToString());
                        customDict.Add("af_quantity", "1");
                        AppsFlyer.trackRichEvent("af_add_to_cart", customDict);
                    }
                    break;
                case "af_enter_game":
                    {
                        Dictionary<string, string> afParams = new Dictionary<string, string>();
                        afParams.Add("num", "+1");
                        AppsFlyer.trackRichEvent("af_enter_game", afParams);
                    }
                    break;
            }
        }

        public void Purchase()
        {
            Dictionary<string, string> purchaseEvent = new Dictionary<string, string>();
            //! revenue from that purchase
            purchaseEvent.Add("af_revenue", "300");
            //! type of the content, e.g. "category_a"
            purchaseEvent.Add("af_content_type", "category_a");
            //! id of the content, in this example the SKU
            purchaseEvent.Add("af_content_id", "1234567");
            //! currency used. has to be an ISO currency code listed under ISO 4217
            purchaseEvent.Add("af_currency", "USD");
            //! log your in-app event with the according event name and the defined dictionary
            AppsFlyer.trackRichEvent("af_purchase", purchaseEvent);
        }

        #region XMethod
        /**
		* This is an optional method.
		* This is a callback method. The method will be called once we by the AppsFlyerTrackerCallback 
		* gameObject that you would have instantiated in the start scene. <br/>
		* You will get the conversion data in an NSDictionary object. Print it to get key-value pairs.
		* Conversion data contains a key called af_status. <br/>
		* For organic users the af_status wil be Organic. For non-organic users the af_status will be Non-Organic
		* which means the conversion is attributed to a media source. Based on this information do customisation tasks.
		*/
        public void didReceiveConversionData(string conversionData)
        {
        }
        /** This is an optional method. <br/>
        * This method will be called if the plugin encounters error while calling the server or
        * due to no internet connection. Retry logic should be put inside this.
        */
        public void didReceiveConversionDataWithError(string error)
        {
        }
        /**
		* This is an optional method. This method will give a callback for deeplinking activities happening in the system.
		* Based on your implementation do customisation activities inside this method.<br/>
		* It gives a call back with validated result
		*/
        public void onAppOpenAttribution(string validateResult)
        {
        }

        /** This is an optional method.<br/>
        * This method will give the failure result of the deeplink call.
        */
        public void onAppOpenAttributionFailure(string error)
        {
        }
        #endregion XMethod
    }
}
