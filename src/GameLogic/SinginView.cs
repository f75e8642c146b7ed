/*
 * Sign-in view that adds nothing beyond the base load.
 */
namespace GameLogic {
	using UnityEngine;
	using UnityEngine.UI;
	using GameCore.UGUI;

	public class SinginView : UIView
	{
        protected override void OnViewLoaded() {
            base.OnViewLoaded();
        }
    }
}
