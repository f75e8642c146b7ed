using System;
using System.Linq;
using GameCore;
using GameLogic;
using Host;
using Xunit;

namespace Game.Tests
{
    public class MapTests
    {
        // From the host: play enters the map, which lists the three chapters (only the first open); a chapter's card
        // shows its levels (only the first open); back returns to the chapters, and back again to the main screen.
        [Fact]
        public void PlayShowsTheChaptersAChapterItsLevelsAndBackReturns()
        {
            using (var game = new GameProcess())
            {
                for (int i = 0; i < 20 && !game.Screen().Contains("@BtnPlay (click)"); i++) game.Run("wait 30");
                game.Run("click @BtnPlay");
                for (int i = 0; i < 20 && !game.Screen().Contains("@Item_chapter_tpl(Clone)"); i++) game.Run("wait 30");

                var cards = Cards(game.Screen(), "@Item_chapter_tpl(Clone)");
                Assert.Equal(3, cards.Length);
                Assert.Contains("chapter \"chapter 1\"", cards[0]);
                Assert.Contains("title \"1-10\"", cards[0]);
                Assert.Contains("starNum \"0/30\"", cards[0]);
                Assert.Contains("title \"11-20\"", cards[1]);
                Assert.Contains("Close", cards[1]);
                Assert.DoesNotContain("Open", cards[1]);
                Assert.Contains("title \"21-30\"", cards[2]);

                game.Run("click @Item_chapter_tpl(Clone)");
                game.Run("wait 10");
                var levels = Cards(game.Screen(), "@Item_level_tpl(Clone)");
                Assert.Equal(10, levels.Length);
                Assert.Contains("Title \"1\"", levels[0]);
                Assert.Contains("star1 [off]", levels[0]);
                Assert.Contains("BoundaryShape", levels[0]);
                Assert.Contains("Title \"2\"", levels[1]);
                Assert.Contains("Close", levels[1]);
                Assert.DoesNotContain("Open", levels[1]);

                game.Run("click @BtnBack2Chapter");
                var chapters = game.Screen();
                Assert.Contains("@Item_chapter_tpl(Clone)", chapters);
                Assert.DoesNotContain("@Item_level_tpl(Clone)", chapters);

                game.Run("click @BtnBack2Chapter");
                var main = game.Screen();
                Assert.Contains("@BtnPlay (click)", main);
                Assert.DoesNotContain("== canvas_map", main);
                Assert.DoesNotContain("[Exception]", game.Log);
            }
        }

        // The map screen's part of a `screen` print, cut into the blocks of the named list items, in order.
        internal static string[] Cards(string screen, string item)
        {
            screen = screen.Replace("\r", "");
            int start = screen.IndexOf("== canvas_map", StringComparison.Ordinal);
            Assert.True(start >= 0, screen);
            int end = screen.IndexOf("\n== ", start + 1, StringComparison.Ordinal);
            var map = end < 0 ? screen.Substring(start) : screen.Substring(start, end - start);
            var parts = map.Split(new[] { item }, StringSplitOptions.None).Skip(1).ToArray();
            // The last item's block ends where the list ends: at the next line as shallow as the item.
            if (parts.Length > 0)
            {
                var last = parts[parts.Length - 1].Split('\n');
                int depth = map.Substring(0, map.IndexOf(item, StringComparison.Ordinal)).Split('\n').Last().Length;
                int cut = Array.FindIndex(last, 1, l => l.Length - l.TrimStart().Length <= depth && l.Trim().Length > 0);
                if (cut > 0) parts[parts.Length - 1] = string.Join("\n", last.Take(cut));
            }
            return parts;
        }
    }

    // The map's rules, checked on the game in this process: a save is set up, the map entered afresh (ToMap), and
    // what it shows and grants is read back.
    public class MapRuleTests
    {
        readonly InProcessGame game = InProcessGame.Map();

        static PlayerData Player { get { return CSingleton<PlayerData>.Instance; } }
        static int Count(int item) { return Player.GetItemById(item).num; }

        // A new player's save with levels 1..maxPass passed with n % 3 + 1 stars for level n, shown on the map.
        IDisposable Save(int maxPass)
        {
            var save = game.NewSave();
            try
            {
                game.Do(() =>
                {
                    for (int lv = 1; lv <= maxPass; lv++)
                    {
                        Player.data.GetLvDataByID(lv).isPass = true;
                        Player.data.GetLvDataByID(lv).maxStar = lv % 3 + 1;
                    }
                });
                game.ToMap();
                return save;
            }
            catch (Exception) { save.Dispose(); throw; }
        }

        // Clicks as a finger would, then lets the popups move (one second).
        void Click(string name, string path = null)
        {
            game.Click(name, path);
            game.Frames(60);
        }

        [Fact]
        public void AChapterOpensOnceTheLevelBeforeItsFirstIsPassedAndCountsItsStars()
        {
            using (Save(10))
            {
                var cards = MapTests.Cards(game.Screen(), "@Item_chapter_tpl(Clone)");
                // Chapter 1: levels 1..10 passed with 2,3,1,2,3,1,2,3,1,2 stars = 20 of 30; its last level passed.
                Assert.Contains("starNum \"20/30\"", cards[0]);
                Assert.Contains("isPass", cards[0]);
                // Chapter 2 starts at level 11: open with a max pass of 10, no stars yet, not passed.
                Assert.Contains("starNum \"0/30\"", cards[1]);
                Assert.DoesNotContain("isPass", cards[1]);
                Assert.Contains("Close", cards[2]);
                Assert.DoesNotContain("Open", cards[2]);

                // Chapter 2's levels: 11 open (the next one to play), 12 and on locked.
                Click("@Item_chapter_tpl(Clone) | chapter 2");
                var levels = MapTests.Cards(game.Screen(), "@Item_level_tpl(Clone)");
                Assert.Equal(10, levels.Length);
                Assert.Contains("Title \"11\"", levels[0]);
                Assert.Contains("star1 [off]", levels[0]);
                Assert.Contains("Close", levels[1]);
                Assert.DoesNotContain("Open", levels[1]);
            }

            using (Save(9))
            {
                // One level short: chapter 2 is locked and its card does not react.
                var cards = MapTests.Cards(game.Screen(), "@Item_chapter_tpl(Clone)");
                Assert.Contains("starNum \"18/30\"", cards[0]);
                Assert.DoesNotContain("isPass", cards[0]);
                Assert.Contains("Close", cards[1]);
                Assert.DoesNotContain("Open", cards[1]);
                Click("@Item_chapter_tpl(Clone) | chapter 2");
                Assert.DoesNotContain("@Item_level_tpl(Clone)", game.Screen());

                // Chapter 1's levels: 1..9 open with their stars and pass marks, 10 open as the next one.
                Click("@Item_chapter_tpl(Clone) | chapter 1");
                var levels = MapTests.Cards(game.Screen(), "@Item_level_tpl(Clone)");
                Assert.Equal(10, levels.Length);
                Assert.Contains("star1 [on]", levels[2]);
                Assert.Contains("star2 [off]", levels[2]);
                Assert.Contains("star3 [on]", levels[1]);
                Assert.Contains("isPass", levels[8]);
                Assert.Contains("Open", levels[9]);
                Assert.DoesNotContain("isPass", levels[9]);
            }
        }

        [Fact]
        public void EnergyIsBoughtWithDiamondsOrAVideoOnlyBelowItsMax()
        {
            using (Save(0))
            {
                Assert.Contains("@Engery_Text \"5/5\"", game.Screen());
                Click("@Engery");
                Assert.DoesNotContain("@Pupop_Energy", game.Screen());

                // Below the max: setting 107 (20 diamonds) buys setting 105 (5 energy).
                game.Do(() => Player.GetItemById(1001).SetNum(2));
                var map = game.Screen();
                Assert.Contains("@Engery_Text \"2/5\"", map);
                Assert.Matches("@Engery_CD \"(10:00|09:5\\d)\"", map);
                Click("@Engery");
                var popup = game.Screen();
                Assert.Contains("tips \"Get more energy to keep playing!\"", popup);
                Assert.Matches("diamond\\s+btn \\(click\\)\\s+text \"20\"\\s+text \"\\+5\"", popup);
                Assert.Matches("video\\s+btn \\(click\\)\\s+text \"3/3\"\\s+text \"\\+1\"", popup);
                Assert.Matches("myEnergy\\s+text \"2\"", popup);
                Click("@Pupop_Energy", "win/diamond/btn");
                Assert.Equal(7, game.Do(() => Count(1001)));
                Assert.Equal(30, game.Do(() => Count(1002)));
                map = game.Screen();
                Assert.Contains("Text \"Energy+5\"", map);
                Assert.Contains("@Engery_Text \"7/5\"", map);
                Assert.Contains("@Diamond_Text \"30\"", map);
                Assert.DoesNotContain("@Pupop_Energy", map);

                // A rewarded video gives setting 104 (1 energy) while today's allowance lasts.
                game.Do(() =>
                {
                    Player.GetItemById(1001).SetNum(2);
                    Player.data.dailyData.addEnergyUseVideo = 1;
                });
                Click("@Engery");
                game.Click("@Pupop_Energy", "win/video/btn");
                Click("@Pupop_Energy", "win/video/btn");
                Assert.Equal(3, game.Do(() => Count(1001)));
                Assert.Equal(0, game.Do(() => Player.data.dailyData.addEnergyUseVideo));
                Click("@Engery");
                Assert.False(game.Do(() => GameRunner.FindNode("@Pupop_Energy").transform.Find("win/video/btn").GetComponent<GameCore.UGUI.CUIButton>().enabled));
                Click("@Pupop_Energy", "win/video/btn");
                Assert.Equal(3, game.Do(() => Count(1001)));

                // Too few diamonds: nothing is spent and the shop opens on its packs.
                game.Do(() => Player.GetItemById(1002).SetNum(10));
                Click("@Pupop_Energy", "win/diamond/btn");
                Assert.Equal(3, game.Do(() => Count(1001)));
                Assert.Equal(10, game.Do(() => Count(1002)));
                Assert.Contains("@tab_coins [on]", game.Screen());
            }
        }

        [Fact]
        public void WithNoEnergyALevelShowsTheTipAndTheEnergyPopup()
        {
            using (Save(0))
            {
                game.Do(() => Player.GetItemById(1001).SetNum(0));
                Click("@Item_chapter_tpl(Clone)");
                Click("@Item_level_tpl(Clone)");
                var screen = game.Screen();
                Assert.Contains("Text \"Energy is not enough!\"", screen);
                Assert.Contains("@Pupop_Energy", screen);
                Assert.Contains("@Item_level_tpl(Clone)", screen);
            }
        }

        [Fact]
        public void TheOnlineGiftIsCollectedAfterItsWaitAndGrantsItsRewards()
        {
            using (Save(0))
            {
                // Gift 1 (50 coins by a video) waits 60 s from when it is offered: not collectable yet.
                var map = game.Screen();
                Assert.Contains("@btnGift (click)", map);
                Assert.Matches("@giftTimer \"(01:00|00:5\\d)\"", map);
                Assert.DoesNotContain("@giftFx", map);
                Assert.Null(game.Do(() => CSingleton<OnlineGiftMgr>.Instance.CollectGift()));
                Click("@btnGift");
                Assert.DoesNotContain("@Pupop_GetGift", game.Screen());

                // Its wait over: the effect shows, and a click lists the reward, collected by the video button.
                game.Do(() => Player.data.dailyData.giftTime -= 60);
                game.Frames(40);
                Assert.Contains("@giftFx", game.Screen());
                Click("@btnGift");
                var popup = game.Screen();
                Assert.Contains("btnVideo (click)", popup);
                Assert.DoesNotContain("btnCollect", popup);
                Assert.Matches("tpl\\(Clone\\)\\s+icon\\s+text \"50\"", popup);
                // A second tap while the popup slides away collects nothing more.
                game.Click("btnVideo");
                Click("btnVideo");
                Assert.Equal(150, game.Do(() => Count(1003)));
                Assert.Equal(new[] { 1 }, game.Do(() => Player.data.dailyData.gift.ToArray()));
                map = game.Screen();
                Assert.Contains("Text \"Coins+50\"", map);
                // Gift 2 needs level 3 passed: none left to show.
                Assert.DoesNotContain("@btnGift", map);
            }
        }
    }
}
