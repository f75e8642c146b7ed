/*
 * Game-play state: entering it prepares the game wrapper and opens the loading screen, and the
 * loader's completion callback initialises the current level with StartGame as its follow-up.
 * Leaving it cleans the game logic, closes the game UI and sends DestroyBanner to the Admob SDK.
 */
using GameCore;
using GameCore.UGUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameLogic {
    class GameState : GameStateBase {
        public static string StateName = "GameState";

        public override void OnStateEnter() {
            base.OnStateEnter();

            Singleton<GameLogicMgr>.Instance.InitGameWrapper();

            // This callback runs once the loading view's form exists, so the map is closed and
            // loading begins only after the loader screen is ready.
            UIMgr.Open<GameLoaderCtrl>(UUID.GameLoading, _ => {
                UIMgr.Close(UUID.Map);
                var loadCtrl = UIMgr.Get<GameLoaderCtrl>(UUID.GameLoading);
                loadCtrl.OnComplete(OnGameLoadingComplete);
                loadCtrl.Load();
            });
        }

        public override void OnStateLeave() {
            base.OnStateLeave();

            Singleton<GameLogicMgr>.Instance.Clean();
            UIMgr.Close(UUID.Game);

            SdkMgr.Get(SdkID.Admob).SendMessage("DestroyBanner");

        }

        private void OnGameLoadingComplete() {
            var curLevel = Singleton<GameLogicMgr>.Instance.curLvData;
            Singleton<GameLogicMgr>.Instance.game.InitGame(curLevel, Singleton<GameLogicMgr>.Instance.game.StartGame);
        }
    }
}
