/*
 * Registry of the UI screens set up in Init, keyed by integer ids from UUID. Init builds a model,
 * view and controller for each screen, links them together and gives the view its prefab path. The
 * static Open, Close, Get and Load calls then look up the controller through the singleton
 * instance. Unknown ids do nothing: Open, Close and Get return null, and Load skips. SetLanguage
 * refreshes text only on screens that are currently open.
 */
using System;
using System.Collections.Generic;
namespace GameLogic {
    class UIMgr : Singleton<UIMgr> {
        private Dictionary<int, UIController> ctrlMap = new Dictionary<int, UIController>();
        protected override void Init() {
            base.Init();

            RegisterUI<MainModel, MainView, MainCtrl>(UUID.Main, "assets/bundle/ui/canvas_main.prefab");
            RegisterUI<MapModel, MapView, MapCtrl>(UUID.Map, "assets/bundle/ui/canvas_map.prefab");
            RegisterUI<GameModel, GameView, GameCtrl>(UUID.Game, "assets/bundle/ui/canvas_game.prefab");
            RegisterUI<GameLoaderModel, GameLoaderView, GameLoaderCtrl>(UUID.GameLoading, "assets/bundle/ui/Canvas_Loading.prefab");
            RegisterUI<SinginModel, SinginView, SinginCtrl>(UUID.Singin, "assets/bundle/ui/Canvas_Singin.prefab");
            RegisterUI<SettingsModel, SettingsView, SettingsCtrl>(UUID.Settings, "assets/bundle/ui/Canvas_Settings.prefab");
            RegisterUI<PopupTipsModel, PopupTipsView, PopupTipsCtrl>(UUID.PopupTips, "assets/bundle/prefabs/ugui/Canvas_PopupTips.prefab");
            RegisterUI<ShopModel, ShopView, ShopCtrl>(UUID.Shop, "assets/bundle/ui/Canvas_Shop.prefab");
            RegisterUI<BuyItemModel, BuyItemView, BuyItemCtrl>(UUID.BuyItem, "assets/bundle/ui/Canvas_BuyItem.prefab");
            RegisterUI<TutorialModel, TutorialView, TutorialCtrl>(UUID.Tutorial, "assets/bundle/ui/Canvas_Tutorial.prefab");
            RegisterUI<WaitingModel, WaitingView, WaitingCtrl>(UUID.Waiting, "assets/bundle/ui/Canvas_Waiting.prefab");
        }

        /// <summary>
        /// Creates fresh instances through parameterless constructors and links them both ways:
        /// model and view point to the controller, and the controller holds both. Registering a
        /// uuid twice makes Dictionary.Add throw.
        /// </summary>
        public void RegisterUI<M, V, C>(int uuid, string pfbName) where M : UIModel , new() where V:UIView, new() where C:UIController, new() {
            UIModel m = new M();
            UIView v = new V();
            UIController c = new C();

            m.SetController(c);
            v.SetController(c);
            v.SetPrefabName(pfbName);
            c.SetModel(m);
            c.SetView(v);
            ctrlMap.Add(uuid, c);
        }

        public static T Open<T>(int uuid, Action<UIController> onLoaded = null) where T : UIController {
            return Open(uuid, onLoaded) as T;
        }

        public static UIController Open(int uuid, Action<UIController> onLoaded = null) {
            UIController ctrl;
            if(Singleton<UIMgr>.Instance.ctrlMap.TryGetValue(uuid, out ctrl)) {
                // Reopening a screen that is already open doesn't reload it, but onLoaded is still
                // queued and runs at once if the form exists; a null onLoaded is ignored.
                ctrl.Open();
                ctrl.CallViewLoadEvent(onLoaded);
            }
            return ctrl;
        }

        public static UIController Close(int uuid) {
            UIController ctrl;
            if (Singleton<UIMgr>.Instance.ctrlMap.TryGetValue(uuid, out ctrl)) {
                ctrl.Close();
            }
            return ctrl;
        }

        public static T Get<T>(int uuid) where T: UIController {
            return Get(uuid) as T;
        }

        public static UIController Get(int uuid) {
            UIController ctrl;
            if(Singleton<UIMgr>.Instance.ctrlMap.TryGetValue(uuid, out ctrl)) {
                return ctrl;
            }
            return null;
        }

        public static void Load(int uuid) {
            UIController ctrl;
            if (Singleton<UIMgr>.Instance.ctrlMap.TryGetValue(uuid, out ctrl)) {
                // Preloads the screen's normalized prefab name synchronously under AbTag.Global
                // without opening the view.
                GameCore.ABSystem.game.LoadImme(AbTag.Global, GameCore.enResType.UI, ctrl.GetView().GetPrefabName(), true);
            }
        }

        public static void SetLanguage() {
            foreach (var c in Singleton<UIMgr>.Instance.ctrlMap) {
                // Closed screens are skipped here; they get their text from the SetLanguage call
                // in the view's OnLoaded the next time they open.
                if (c.Value.isOpen)
                    c.Value.SetLanguage();
            }
        }
    }
}
