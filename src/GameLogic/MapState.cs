/*
 * Game state for the level map. Entering opens the BuyItem and Map UIs, hands the level list to
 * the map model, closes the main screen once the map view has loaded, and plays "MainBGM" when a
 * music manager exists. Leaving closes the map and clears map-tagged bundle assets.
 */
using GameCore;

namespace GameLogic
{
    class MapState : GameStateBase
    {
        static public string StateName = "MapState";

        public override void OnStateEnter()
        {
            base.OnStateEnter();

            UIMgr.Open(UUID.BuyItem);
            var go = UIMgr.Open(UUID.Map);
            var mapCtrl = go as MapCtrl;
            mapCtrl.model.SetLevelsData(CSingleton<GameDataMgr>.Instance.levelData.items);
            mapCtrl.CallViewLoadEvent(_ =>
            {
                UIMgr.Close(UUID.Main);
            });

            if (MusicManager.Instance != null)
            {
                MusicManager.Instance.Play("MainBGM");
            }
        }


        public override void OnStateLeave()
        {
            base.OnStateLeave();

            UIMgr.Close(UUID.Map);
            ABSystem.Instance.ClearAssetTag(AbTag.Map);
        }
    }
}
