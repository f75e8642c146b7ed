/*
 * Controls the waiting spinner window. On init it starts a long rotation loop and a timer that
 * closes the window if it is still open when the timer fires. OnOpen and OnClose keep the open
 * flag that the timer checks.
 */
using UnityEngine;
using DG.Tweening;
using GameCore;
namespace GameLogic
{ 
    public class WaitingCtrl : UIController
    {
        public WaitingView view { get; private set; }
        bool m_bShow = false;
        public override void SetView(UIView v)
        {
            base.SetView(v);
            this.view = v as WaitingView;
        }
        public override void InitView()
        {
            base.InitView();
            // 10000 loops of a full turn lasting 1.5 seconds, with this controller as the tween
            // id.
            view.m_waitingImg.DORotate(new Vector3(0, 0, 360), 1.5f, RotateMode.FastBeyond360).SetLoops(10000).SetId(this).Play();
            // Created once per InitView, not on each OnOpen.
            CSingleton<CTimerManager>.Instance.AddTimer(5000, 1, (int _) => {

                if (m_bShow)
                {
                    UIMgr.Close(UUID.Waiting);
                }
            });
        }
        public override void OnOpen()
        {
            base.OnOpen();
            m_bShow = true;
        }
        public override void OnClose()
        {
            base.OnClose();
            m_bShow = false;
        }

        public override void Call(string msgKey, params object[] args)
        {
            switch (msgKey)
            {
                case "ShowMessageBox": 
                    break;
            }
        }
    }
}
