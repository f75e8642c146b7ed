/*
 * View type that BuyItemCtrl casts its base view to; it adds nothing beyond UIView.
 */
using GameCore;
using GameCore.UGUI;
using UnityEngine;
using UnityEngine.UI;

namespace GameLogic
{
    public class BuyItemView : UIView
    {
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
        }
    }
}
