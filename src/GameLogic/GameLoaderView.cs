/*
 * Once the view loads, looks up the tip text and tip icon widgets by their "@" names so the
 * controller can fill them.
 */
using UnityEngine.UI;

namespace GameLogic
{
    class GameLoaderView : UIView
    {
        public Text tipsMsg;
        public Image tipsIcon;

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            var current = uiform.transform;
            tipsIcon = Get<Image>("@tipsIcon");
            tipsMsg = Get<Text>("@tipsMsg");
        }
    }
}
