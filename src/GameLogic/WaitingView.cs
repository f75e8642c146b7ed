/*
 * Finds the spinner image, the @Image node, when the view loads, so WaitingCtrl can rotate it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameLogic
{
    public class WaitingView : UIView
    {
        public RectTransform m_waitingImg;
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            Transform tForm = this.uiform.transform;
            m_waitingImg = Get<RectTransform>("@Image");
        }
    }
}
