using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameCore;
using GameLogic;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The end of a level, from the game's start: the win popup and the next level, save-me by a rewarded video, the fail
    // popup and a retry.
    public class EndOfLevelTests
    {
        // Level 1's board is 3 x 8 around the screen's centre, 128 px a unit; its star runs along y = 0.
        const string CutTop = "swipe 40 1024 680 1024", CutUpper = "swipe 40 768 680 768", CutLower = "swipe 40 486 680 486";
        const string HitStar = "swipe 40 640 680 640";

        // A player who has done level 1's lesson, so the level is played by free cuts; on level 1 with three swords.
        static GameProcess OnLevelOne()
        {
            var game = GameProcess.WithPrefs("{ \"Tutorial_Slash\": 1 }");
            game.OpenLevel();
            Assert.Contains("@Hear_Num \"3\"", game.Screen());
            return game;
        }

        // The map's card of a level, from the screen's text.
        internal static string LevelCard(string screen, int level)
        {
            return screen.Split(new[] { "@Item_level_tpl(Clone)" }, StringSplitOptions.None).Single(b => b.Contains("Title \"" + level + "\""));
        }

        [Fact]
        public void WinningLevelOneShowsItsStarsAndCoinsAndNextPlaysLevelTwo()
        {
            using (var game = OnLevelOne())
            {
                game.Run(CutTop);
                game.Run(CutUpper);
                Assert.Contains("[AppsFlyer] af_level_achieved {level: 1}", game.Run(CutLower) + game.Run("wait 240"));
                var won = game.Screen();
                Assert.Contains("@Popup_Win", won);
                Assert.Contains("@txtCoint \"30\"", won);

                // The stars light one by one: level 1 has no score star, so all three.
                game.Run("wait 180");
                won = game.Screen();
                for (int i = 1; i <= 3; i++) Assert.Contains("@win_star_0" + i + " [on]", won);

                game.Run("click BtnNext");
                game.Run("wait 230");
                var next = game.Screen();
                Assert.DoesNotContain("Canvas_Loading", next);
                Assert.DoesNotContain("@Popup_Win", next);
                Assert.Contains("@Hear_Num \"3\"", next);

                // The level now played is not passed yet: the pause popup's skip offers the paid skip (on level 1 it
                // would go on at once).
                game.Run("click @BtnPause");
                game.Run("wait 60");
                game.Run("click BtnSkip");
                game.Run("wait 60");
                Assert.Contains("@Popup_Skip", game.Screen());

                // Back on the map: level 1 with its three stars, level 2 open, level 3 still closed.
                game.Run("click BtnExit");
                game.Run("wait 120");
                var map = game.Screen();
                var one = LevelCard(map, 1);
                Assert.Contains("star1 [on]", one);
                Assert.Contains("star3 [on]", one);
                Assert.Contains("isPass", one);
                Assert.Contains("Open", LevelCard(map, 2));
                Assert.DoesNotContain("isPass", LevelCard(map, 2));
                Assert.Contains("Close", LevelCard(map, 3));
                Assert.Contains("@Coin_Text \"130\"", map);
                Assert.DoesNotContain("[Exception]", game.Log);
            }
        }

        [Fact]
        public void AHitPastHalfTheTargetOffersSaveMeAndAVideoGoesOnWithTheLevel()
        {
            using (var game = OnLevelOne())
            {
                // 9 of the 14.4 that level 1 asks for is cut: the bar is below half.
                game.Run(CutTop);
                game.Run(CutUpper);
                game.Run("wait 30");
                game.Run(HitStar);
                game.Run("wait 240");
                var offer = game.Screen();
                Assert.Contains("@Popup_SaveMe", offer);
                Assert.Contains("BtnUse2 (click)", offer);

                Assert.Contains("af_video_show", game.Run("click BtnUse2"));
                game.Run("wait 120");
                var on = game.Screen();
                Assert.DoesNotContain("@Popup_SaveMe", on);
                Assert.Contains("@Hear_Num \"3\"", on);

                // The level goes on: the last cut wins it.
                game.Run(CutLower);
                game.Run("wait 240");
                Assert.Contains("@Popup_Win", game.Screen());
            }
        }

        [Fact]
        public void WithNoSwordLeftTheFailPopupOpensAndRetryPlaysAgainWithOneEnergyFewer()
        {
            using (var game = OnLevelOne())
            {
                game.Run(HitStar);
                game.Run("wait 480");
                game.Run(HitStar);
                game.Run("wait 480");
                Assert.Contains("[AppsFlyer] af_level_failed {level: 1}", game.Run(HitStar) + game.Run("wait 300"));
                var failed = game.Screen();
                Assert.Contains("@Popup_Fail", failed);
                Assert.Contains("@Hear_Num \"0\"", failed);

                game.Run("click BtnRetry");
                game.Run("wait 200");
                var again = game.Screen();
                Assert.DoesNotContain("@Popup_Fail", again);
                Assert.Contains("@Hear_Num \"3\"", again);
                // Back in the new play pauses it: the fail popup no longer counts as shown.
                game.Run("key Escape");
                game.Run("wait 60");
                Assert.Contains("@Popup_Pause", game.Screen());
                game.Run("click BtnResume");
                game.Run("wait 60");

                // Won this time and back to the map: the failed play cost one energy of five, the won one none.
                game.Run(CutTop);
                game.Run(CutUpper);
                game.Run(CutLower);
                game.Run("wait 240");
                Assert.Contains("@Popup_Win", game.Screen());
                game.Run("click BtnClose");
                game.Run("wait 120");
                Assert.Contains("@Engery_Text \"4/5\"", game.Screen());
            }
        }
    }

    // The rules under those jobs, on the game running in this process (InProcessGame); each test puts back what it
    // changed.
    public class EndOfLevelRuleTests
    {
        readonly InProcessGame game = InProcessGame.Map();
        static readonly FieldInfo Active = typeof(GameController).GetField("_active", BindingFlags.NonPublic | BindingFlags.Static);

        static PlayerData Player { get { return CSingleton<PlayerData>.Instance; } }

        // Runs work with a level's controller (not started) holding a level with that many score stars, and with no
        // level record yet; the records, the coins and the controller are put back afterwards.
        void WithLevel(int levelID, int scoreStars, Action<GameController> work)
        {
            game.Do(() =>
            {
                var was = Active.GetValue(null);
                var records = Player.data.lvMap;
                int coins = Player.GetItemById(1003).num;
                var go = new GameObject("GameController");
                go.SetActive(false);
                var gc = go.AddComponent<GameController>();
                gc.starCtrl = new StarController { scoreStarNum = scoreStars };
                gc.levelData = new CLevelItem { levelID = levelID };
                Active.SetValue(null, gc);
                Player.data.lvMap = new Dictionary<int, LevelData>();
                try { work(gc); }
                finally
                {
                    Active.SetValue(null, was);
                    UnityEngine.Object.Destroy(go);
                    Player.data.lvMap = records;
                    Player.GetItemById(1003).SetNum(coins);
                }
            });
        }

        [Fact]
        public void TheStarRatingCountsTheSlicedScoreStarsAndCoinsPayOnlyForABetterRecord()
        {
            WithLevel(1, 2, gc =>
            {
                var keeper = new NewScoreKeeper();
                // Of three stars, those the level has no score star for come free: 2 score stars, none sliced, 1 star.
                Assert.Equal(1, keeper.numStars);
                keeper.AddNumStar();
                Assert.Equal(2, keeper.numStars);
                keeper.AddNumStar();
                keeper.AddNumStar();
                Assert.Equal(3, keeper.numStars);
                // A failed stage loses the stars sliced in it.
                keeper.CurrentShapeFailed();
                Assert.Equal(1, keeper.numStars);
                gc.starCtrl.scoreStarNum = 0;
                Assert.Equal(3, keeper.numStars);

                // Each star above the level's record pays setting 103 in coins (item 1003) and raises the record.
                gc.starCtrl.scoreStarNum = 2;
                int per = CSingleton<GameDataMgr>.Instance.cfg.GetGameSettingById(103).IntValue;
                int coins = Player.GetItemById(1003).num;
                keeper.AddNumStar();
                Assert.Equal(2 * per, keeper.CalculationReward());
                var record = Player.data.GetLvDataByID(1);
                Assert.True(record.isPass);
                Assert.Equal(2, record.maxStar);
                Assert.Equal(0, keeper.CalculationReward());
                keeper.AddNumStar();
                Assert.Equal(per, keeper.CalculationReward());
                Assert.Equal(coins + 3 * per, Player.GetItemById(1003).num);
                // Fewer stars pay nothing and keep the record.
                keeper.Reset();
                Assert.Equal(0, keeper.CalculationReward());
                Assert.Equal(3, record.maxStar);
            });
        }

        [Fact]
        public void SaveMeByVideoIsOfferedTwiceALevelADayAndTheCountersStartOverNextDay()
        {
            game.Do(() =>
            {
                var records = Player.data.lvMap;
                var daily = Player.data.dailyData;
                Player.data.lvMap = new Dictionary<int, LevelData>();
                try
                {
                    var model = Activator.CreateInstance(typeof(PlayerData).Assembly.GetType("GameLogic.GameModel"), true);
                    Func<string, object[], object> call = (name, args) => model.GetType().GetMethod(name).Invoke(model, args);
                    var one = new CLevelItem { levelID = 1 };
                    call("SetCfg", new object[] { one });
                    Assert.True((bool)call("CanUseAds", null));
                    call("AddUseAdsCount", null);
                    Assert.True((bool)call("CanUseAds", null));
                    call("AddUseAdsCount", null);
                    Assert.False((bool)call("CanUseAds", null));
                    call("AddSaveMeCount", null);
                    Assert.Equal(1, (int)call("GetSaveMeCount", null));

                    // The counters are the level's: another level offers the video again.
                    call("SetCfg", new object[] { new CLevelItem { levelID = 2 } });
                    Assert.True((bool)call("CanUseAds", null));

                    // Back on level 1 the same day they hold; a day later they start over.
                    call("SetCfg", new object[] { one });
                    Assert.False((bool)call("CanUseAds", null));
                    Player.data.GetLvDataByID(1).timestamp -= 86400;
                    call("SetCfg", new object[] { one });
                    Assert.True((bool)call("CanUseAds", null));
                    Assert.Equal(0, (int)call("GetSaveMeCount", null));

                    // The day's revive count (it prices save-me in diamonds) starts over once the day's boundary is past.
                    Player.data.dailyData = new DailyData { timestamp = TimeManager.Instance.GetServerCurTime() - 1, currentRelive = 4 };
                    Player.data.dailyData.Check();
                    Assert.Equal(0, Player.data.dailyData.currentRelive);
                }
                finally
                {
                    Player.data.lvMap = records;
                    Player.data.dailyData = daily;
                }
            });
        }

        [Fact]
        public void AWonLevelsRecordIsSavedAndTheMapReadsItBack()
        {
            var data = game.Do(() => Player.data);
            try
            {
                // Won with 2 of 3 stars (one of two score stars sliced), then saved and read back as a new start does.
                string saved = null;
                WithLevel(1, 2, gc =>
                {
                    var keeper = new NewScoreKeeper();
                    keeper.AddNumStar();
                    keeper.CalculationReward();
                    Player.data.GetLvDataByID(1).maxCombo = 4;
                    Player.Save();
                    saved = PlayerPrefs.GetString("PlayerData");
                });
                game.Do(() => { Player.data = TinyJson.JSON.JSONParser.FromJson<SvrData>(StringUtils.Decrypt(saved)); });
                var back = game.Do(() => Player.data.GetLvDataByID(1));
                Assert.True(back.isPass);
                Assert.Equal(2, back.maxStar);
                Assert.Equal(4, back.maxCombo);
                Assert.Equal(1, game.Do(() => Player.data.GetMaxPassLv()));

                // The map entered afresh shows it in chapter 1: level 1 with its two stars, level 2 open, level 3 closed.
                game.ToMap();
                game.Run("click @Item_chapter_tpl(Clone)");
                game.Frames(30);
                var map = game.Screen();
                var one = EndOfLevelTests.LevelCard(map, 1);
                Assert.Contains("star2 [on]", one);
                Assert.Contains("star3 [off]", one);
                Assert.Contains("isPass", one);
                Assert.Contains("Open", EndOfLevelTests.LevelCard(map, 2));
                Assert.Contains("Close", EndOfLevelTests.LevelCard(map, 3));
            }
            finally { game.Do(() => { Player.data = data; Player.Save(); }); }
        }

        // A rewarded video that reports failure grants nothing: the extra-swords popup stays and the swords are as they
        // were, and the skip popup skips no level. A video that succeeds closes the extra-swords popup with three swords.
        [Fact]
        public void AFailedVideoGivesNoSwordsAndSkipsNoLevel()
        {
            using (game.NewSave())
            {
                game.Enter(game.Do(() => CSingleton<GameDataMgr>.Instance.levelData.items.First(l => l.levelID == 2)));
                var admob = (Sdk_Admob)game.Do(() => SdkMgr.Get(SdkID.Admob));
                Action<string, string, bool> video = (popup, button, fails) => game.Do(() =>
                {
                    GameRunner.FindNode(popup).transform.Find(button).GetComponent<GameCore.UGUI.CUIButton>().onClick.Invoke();
                    if (fails) admob.HandleRewardBasedVideoFailedToLoad(null, null);
                });
                Func<int> swords = () => game.Do(() => GameController.active.swordCount);

                game.Do(() => Singleton<GameLogicMgr>.Instance.game.SetSwordCount(1, false));
                game.Do(() => typeof(GameWrapper).GetMethod("ShowExtraSwordBuyPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Singleton<GameLogicMgr>.Instance.game, null));
                game.Frames(60);
                video("@Popup_AddHp", "win/BtnUse2", true);
                game.Frames(60);
                Assert.Equal(1, swords());
                Assert.Contains("@Popup_AddHp", game.Screen());
                video("@Popup_AddHp", "win/BtnUse2", false);
                game.Frames(120);
                Assert.Equal(3, swords());
                Assert.DoesNotContain("@Popup_AddHp", game.Screen());

                game.Click("@BtnPause");
                game.Frames(60);
                game.Click("BtnSkip");
                game.Frames(60);
                video("@Popup_Skip", "win/BtnUseVideo", true);
                game.Frames(60);
                Assert.Contains("@Popup_Skip", game.Screen());
                Assert.True(game.Do(() => Singleton<GameLogicMgr>.Instance.game.IsPaused()));
            }
        }
    }
}
