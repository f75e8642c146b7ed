/*
 * Holds the current level's config and reads or bumps that level's daily revive counters in saved
 * player data, always looked up by lvCfg.levelID.
 */
using GameCore;

namespace GameLogic
{
    class GameModel : UIModel
    {
        public CLevelItem lvCfg;
        public int fullBarScore;

        /// <summary>
        /// Must run before the other methods, which all dereference lvCfg; it also runs Check on
        /// the level's saved data.
        /// </summary>
        public void SetCfg(CLevelItem lvCfg)
        {
            this.lvCfg = lvCfg;
            CSingleton<PlayerData>.Instance.data.GetLvDataByID(lvCfg.levelID).Check();
        }
        /// <summary>
        /// 是否可以使用广告续命
        /// </summary>
        public bool CanUseAds()
        {
            // Allows at most two video revives per day: counts 0 and 1 pass, 2 fails.
            return CSingleton<PlayerData>.Instance.data.GetLvDataByID(lvCfg.levelID).GetTodaySaveMeByVideo() < 2;
        }
        public void AddUseAdsCount()
        {
            CSingleton<PlayerData>.Instance.data.GetLvDataByID(lvCfg.levelID).AddTodaySaveMeByVideo();
        }
        public void AddSaveMeCount()
        {
            CSingleton<PlayerData>.Instance.data.GetLvDataByID(lvCfg.levelID).AddTodaySaveMeByDiamond();
        }
        /// <summary>
        /// 已经续命几次
        /// </summary>
        public int GetSaveMeCount()
        {
            return CSingleton<PlayerData>.Instance.data.GetLvDataByID(lvCfg.levelID).GetTodaySaveMeByDiamond();
        }
    }
}
