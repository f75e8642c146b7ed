/*
 * View for the tips popup that caches its "Common" child as the tips root.
 */
namespace GameLogic
{
    using GameCore.UGUI;
    using UnityEngine;

    public class PopupTipsView : UIView
    {

        public RectTransform m_commonTipsRoot;
       
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            var root = uiform.transform;

          
            // The as-cast leaves this null if "Common" is missing.
            m_commonTipsRoot = root.Find("Common") as RectTransform;
        }
    }
}
