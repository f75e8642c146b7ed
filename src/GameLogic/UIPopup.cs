/*
 * Popup base that tracks visibility in isShow; overrides decide what to do with the callback.
 */
using System;
using UnityEngine;
namespace GameLogic {
    public abstract class UIPopup  {
        public bool isShow;

        public virtual void Show(Action callback = null) {
            isShow = true;
        }

        public virtual void Close(Action callback = null) {
            isShow = false;
        }
    }

}
