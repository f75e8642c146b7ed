/*
 * Loads a screen's prefab asynchronously and exposes its named nodes. Open starts a load and
 * retains the asset unless one is already held. When the load arrives, OnLoaded opens the form
 * through CUIManager, binds its hierarchy, and runs the view hook, the controller's InitView and
 * SetLanguage, then the load event. Close closes the form and releases the asset, so the next Open
 * loads it again.
 */
using System;
using UnityEngine;
using GameCore;
using GameCore.UI;
using GameCore.UGUI;
using DG.Tweening;

namespace GameLogic {
    public class UIView {
        public UIController ctrl { get; protected set; }
        protected virtual void OnViewLoaded()
        {
        }

        public UIBinding uiBinding = new UIBinding();
        public Transform this[string name, bool ignoreNull = false] {
            get { return uiBinding[name, ignoreNull]; }
        }

        public T Get<T>(string name, bool ignoreNull = false) where T : Component {
            return uiBinding.Get<T>(name, ignoreNull);
        }
        public Transform Get(string name, bool ignoreNull = false) {
            return uiBinding.Get(name, ignoreNull);
        }

        public void SetController(UIController c) {
            ctrl = c;
        }

        private string uiPfbName;

        private event System.Action onLoaded;

        public void SetPrefabName(string pfbName) {
            // The stored name is normalized, so OnLoaded and UIMgr.Load both use the normalized
            // form.
            uiPfbName = GameCore.AbUtility.NormalizerAbName(pfbName);
        }

        public string GetPrefabName() {
            return uiPfbName;
        }

        private CAsset uiAsset;

        public void Open() {
            //使用异步加载

            if (uiAsset == null) {
                uiAsset = GameCore.ABSystem.Instance.LoadAsync(null, GameCore.enResType.UI, uiPfbName, OnLoaded);
                // Retain uses this view as the owner, and Close releases it with the same owner.
                uiAsset.Retain(this);
            }
        }

        public void Close() {
            if(uiform != null) {
                uiform.Close();
                uiform = null;
            }
            if(uiAsset != null) {
                uiAsset.Release(this);
                uiAsset = null;
            }
        }

        private void OnLoaded(CAsset bundle)
        {
            var uiForm = CSingleton<CUIManager>.Instance.OpenForm(this.uiPfbName, false, true, false);
            this.uiform = uiForm;
            
            // The binding is reset to the new form's root so a reload scans the new hierarchy, and
            // InitView and SetLanguage run after this so they can find '@' and '#' nodes.
            uiBinding.Init(uiForm.transform);
            OnViewLoaded();
            ctrl.InitView();
            ctrl.SetLanguage();
            InvokeViewLoaded();
        }

        public void AddLoadEvent(System.Action callback) {
            // Unsubscribing first keeps a handler from being added twice; if the form already
            // exists, every subscribed handler fires at once.
            onLoaded -= callback;
            onLoaded += callback;
            if(uiform != null) {
                InvokeViewLoaded();
            }
        }
        private void InvokeViewLoaded() {
            this.onLoaded();
        }

        public CUIForm uiform;

        public void ForEachLabel(Action<UnityEngine.UI.Text, string> callback) {
            uiBinding.ForEachLabel(callback);
        }
    }
}
