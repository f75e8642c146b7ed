/*
 * Base controller that pairs one UIView with one UIModel. Open and Close change state only on a
 * real transition, run the OnOpen or OnClose hook, then forward to the view. A view-loaded
 * callback is held until the view's form exists. It runs either from the view's load event or
 * right away from CallViewLoadEvent if the form is already there, and it is cleared after each
 * run. Helpers convert points between world space and the form's canvas, and SetLanguage fills
 * each '#' label from TextManager.
 */
using UnityEngine;
using UnityEngine.UI;
using GameCore.UI;
namespace GameLogic {
    public abstract class UIController {
        private System.Action<UIController> m_onViewLoaded;
        protected UIView baseView;
        protected UIModel baseModel;

        public bool isOpen { get; private set; }
        public void Open() {
            // Repeated Open calls are ignored, so OnOpen and the view's Open run once per open
            // cycle.
            if (isOpen) return;
            isOpen = true;
            OnOpen();
            baseView.Open();
        }

        public void Close() {
            if (!isOpen) return;
            isOpen = false;
            OnClose();
            baseView.Close();
        }

        public virtual void OnOpen() {

        }

        public virtual void OnClose() {

        }

        public virtual void SetView(UIView v) {
            baseView = v;
            // Subscribing here is what later fires the callbacks queued through CallViewLoadEvent
            // when the form finishes loading.
            baseView.AddLoadEvent(OnViewLoaded);
        }

        public UIView GetView() {
            return baseView;
        }

        public virtual void SetModel(UIModel m) {
            baseModel = m;
        }

        protected virtual void OnViewLoaded() {
            InvokeViewLoaded();
        }
        public virtual void InitView() {

        }

        private void InvokeViewLoaded() {
            m_onViewLoaded?.Invoke(this);
            // Clearing after the invoke makes each queued callback run once; a later load needs a
            // new CallViewLoadEvent.
            m_onViewLoaded = null;
        }

        public void CallViewLoadEvent(System.Action<UIController> act) {
            if (act == null) return;
            // Removing act before adding it keeps the same delegate from being queued twice;
            // callbacks queued earlier stay queued and run together with it.
            if (m_onViewLoaded != null) {
                m_onViewLoaded -= act;
            }
            m_onViewLoaded += act;
            // If the form is already loaded, the callback runs immediately, together with any
            // others still queued.
            if (baseView.uiform != null) {
                InvokeViewLoaded();
            }
        }

        public virtual void Call(string msgKey, params object[] args) {

        }

        public virtual T Call<T>(string msgKey, params object[] args) {
            return default(T);
        }

        #region UI Utils
        public Vector3 World2Anchor(Vector3 worldPos, Camera cam = null) {
            // Falls back to Camera.main; all three helpers read baseView.uiform, so they need the
            // view to have finished loading.
            if (cam == null) cam = Camera.main;
            CUIForm form = baseView.uiform;
            return CUIUtils.World_To_UGUI_LocalPoint(cam, form.GetCamera(), worldPos, form.transform as RectTransform);
        }

        public Vector3 World2UI(Vector3 worldPos, Camera cam = null) {
            if (cam == null) cam = Camera.main;
            CUIForm form = baseView.uiform;
            return CUIUtils.World_To_UGUI_WorldPoint(cam, form.GetCamera(), worldPos, form.transform as RectTransform);
        }

        public Vector3 UI2World(Vector2 uiPos, Camera cam = null, float z = 0.0f) {
            if (cam == null) cam = Camera.main;
            CUIForm form = baseView.uiform;
            // The UI position is projected to screen space through the form's camera, then
            // CUIUtils turns that screen point into a world point using cam and z.
            Vector3 p = form.GetCamera().WorldToScreenPoint(uiPos);
            return CUIUtils.ScreenToWorldPoint(cam, p, z);
        }
        #endregion

        public void SetLanguage() {
            baseView.ForEachLabel((label, key)=> {
                label.text = Singleton<TextManager>.Instance.GetText(key);
            });
        }
    }
}
