/*
 * Keeps one controller per integer SDK id in a singleton dictionary that Init fills with four
 * controllers, and passes Startup on to every registered one. Other code looks a controller up by
 * id through the static Get.
 */
using System.Collections.Generic;

namespace GameLogic
{
    public class SdkMgr : GameCore.CSingleton<SdkMgr>
    {
        Dictionary<int, SdkController> sdkMap = new Dictionary<int, SdkController>();

        public void Register(int id, SdkController ctrl)
        {
            // OnRegister runs before the add, so a duplicate id still calls OnRegister on the new
            // controller before Dictionary.Add throws.
            ctrl.OnRegister();
            sdkMap.Add(id, ctrl);
        }

        public static SdkController Get(int uuid)
        {
            SdkController controller;
            // An unknown id gives null, so callers that chain SendMessage onto the result rely on
            // that id having been registered in Init.
            if(GameCore.CSingleton<SdkMgr>.Instance.sdkMap.TryGetValue(uuid, out controller))
            {
                return controller;
            }
            return null;
        }
        protected override void Init()
        {
            base.Init();
            Register(SdkID.AppsFlyer, new Sdk_AppsFlyer());
            Register(SdkID.Facebook, new Sdk_Facebook());
            Register(SdkID.Admob, new Sdk_Admob());
            Register(SdkID.GooglePay, new Sdk_GooglePay());
        }

        public void Startup()
        {
            foreach (KeyValuePair<int, SdkController> item in sdkMap)
            {
                item.Value.Startup();
            }
        }
    }
}
