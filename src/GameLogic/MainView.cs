/*
 * After the view loads, finds the play and Facebook buttons by "@" names and the effect transform
 * by a fixed child path, which MainCtrl then animates, wires and scales.
 */
using UnityEngine;

namespace GameLogic
{
    internal class MainView : UIView
    {
        public GameCore.UGUI.CUIButton btnPlay;
        public GameCore.UGUI.CUIButton btnFB;
        public Transform fx;

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            btnPlay = this.Get<GameCore.UGUI.CUIButton>("@BtnPlay");
            btnFB = this.Get<GameCore.UGUI.CUIButton>("@BtnFb");
            fx = uiform.transform.Find("Root/EF_kaitou_1");
        }
    }
}
