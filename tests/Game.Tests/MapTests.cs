using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using GameCore;
using GameLogic;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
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

    // The map's rules, checked on the game's own map in this process (MapStage): a save is set up, the map entered as
    // MapState does it, and what it shows and grants is read back.
    [Collection("Engine")]
    public class MapRuleTests
    {
        static PlayerData Player { get { return CSingleton<PlayerData>.Instance; } }
        static int Count(int item) { return Player.GetItemById(item).num; }

        [Fact]
        public void AChapterOpensOnceTheLevelBeforeItsFirstIsPassedAndCountsItsStars()
        {
            using (var stage = new MapStage(10))
            {
                var cards = MapTests.Cards(GameRunner.Screen(), "@Item_chapter_tpl(Clone)");
                // Chapter 1: levels 1..10 passed with 2,3,1,2,3,1,2,3,1,2 stars = 20 of 30; its last level passed.
                Assert.Contains("starNum \"20/30\"", cards[0]);
                Assert.Contains("isPass", cards[0]);
                // Chapter 2 starts at level 11: open with a max pass of 10, no stars yet, not passed.
                Assert.Contains("starNum \"0/30\"", cards[1]);
                Assert.DoesNotContain("isPass", cards[1]);
                Assert.Contains("Close", cards[2]);
                Assert.DoesNotContain("Open", cards[2]);

                // Chapter 2's levels: 11 open (the next one to play), 12 and on locked.
                stage.ClickCard("@Item_chapter_tpl(Clone)", "chapter 2");
                var levels = MapTests.Cards(GameRunner.Screen(), "@Item_level_tpl(Clone)");
                Assert.Equal(10, levels.Length);
                Assert.Contains("Title \"11\"", levels[0]);
                Assert.Contains("star1 [off]", levels[0]);
                Assert.Contains("Close", levels[1]);
                Assert.DoesNotContain("Open", levels[1]);
            }

            using (var stage = new MapStage(9))
            {
                // One level short: chapter 2 is locked and its card does not react.
                var cards = MapTests.Cards(GameRunner.Screen(), "@Item_chapter_tpl(Clone)");
                Assert.Contains("starNum \"18/30\"", cards[0]);
                Assert.DoesNotContain("isPass", cards[0]);
                Assert.Contains("Close", cards[1]);
                Assert.DoesNotContain("Open", cards[1]);
                stage.ClickCard("@Item_chapter_tpl(Clone)", "chapter 2");
                Assert.DoesNotContain("@Item_level_tpl(Clone)", GameRunner.Screen());

                // Chapter 1's levels: 1..9 open with their stars and pass marks, 10 open as the next one.
                stage.ClickCard("@Item_chapter_tpl(Clone)", "chapter 1");
                var levels = MapTests.Cards(GameRunner.Screen(), "@Item_level_tpl(Clone)");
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
            using (var stage = new MapStage(0))
            {
                Assert.Contains("@Engery_Text \"5/5\"", GameRunner.Screen());
                stage.Click("@Engery");
                Assert.DoesNotContain("@Pupop_Energy", GameRunner.Screen());

                // Below the max: setting 107 (20 diamonds) buys setting 105 (5 energy).
                Player.GetItemById(1001).SetNum(2);
                var map = GameRunner.Screen();
                Assert.Contains("@Engery_Text \"2/5\"", map);
                Assert.Matches("@Engery_CD \"(10:00|09:5\\d)\"", map);
                stage.Click("@Engery");
                var popup = GameRunner.Screen();
                Assert.Contains("tips \"Get more energy to keep playing!\"", popup);
                Assert.Matches("diamond\\s+btn \\(click\\)\\s+text \"20\"\\s+text \"\\+5\"", popup);
                Assert.Matches("video\\s+btn \\(click\\)\\s+text \"3/3\"\\s+text \"\\+1\"", popup);
                Assert.Matches("myEnergy\\s+text \"2\"", popup);
                stage.Click("@Pupop_Energy", "win/diamond/btn");
                Assert.Equal(7, Count(1001));
                Assert.Equal(30, Count(1002));
                map = GameRunner.Screen();
                Assert.Contains("Text \"Energy+5\"", map);
                Assert.Contains("@Engery_Text \"7/5\"", map);
                Assert.Contains("@Diamond_Text \"30\"", map);
                Assert.DoesNotContain("@Pupop_Energy", map);

                // A rewarded video gives setting 104 (1 energy) while today's allowance lasts.
                Player.GetItemById(1001).SetNum(2);
                Player.data.dailyData.addEnergyUseVideo = 1;
                stage.Click("@Engery");
                stage.Click("@Pupop_Energy", "win/video/btn");
                Assert.Equal(3, Count(1001));
                Assert.Equal(0, Player.data.dailyData.addEnergyUseVideo);
                stage.Click("@Engery");
                Assert.False(GameRunner.FindNode("@Pupop_Energy").transform.Find("win/video/btn").GetComponent<GameCore.UGUI.CUIButton>().enabled);
                stage.Click("@Pupop_Energy", "win/video/btn");
                Assert.Equal(3, Count(1001));

                // Too few diamonds: nothing is spent and the shop opens on its packs.
                Player.GetItemById(1002).SetNum(10);
                stage.Click("@Pupop_Energy", "win/diamond/btn");
                Assert.Equal(3, Count(1001));
                Assert.Equal(10, Count(1002));
                Assert.Contains("@tab_coins [on]", GameRunner.Screen());
            }
        }

        [Fact]
        public void WithNoEnergyALevelShowsTheTipAndTheEnergyPopup()
        {
            using (var stage = new MapStage(0))
            {
                Player.GetItemById(1001).SetNum(0);
                stage.Click("@Item_chapter_tpl(Clone)");
                stage.Click("@Item_level_tpl(Clone)");
                var screen = GameRunner.Screen();
                Assert.Contains("Text \"Energy is not enough!\"", screen);
                Assert.Contains("@Pupop_Energy", screen);
                Assert.Contains("@Item_level_tpl(Clone)", screen);
            }
        }

        [Fact]
        public void TheOnlineGiftIsCollectedAfterItsWaitAndGrantsItsRewards()
        {
            using (var stage = new MapStage(0))
            {
                // Gift 1 (50 coins by a video) waits 60 s from when it is offered: not collectable yet.
                var map = GameRunner.Screen();
                Assert.Contains("@btnGift (click)", map);
                Assert.Matches("@giftTimer \"(01:00|00:5\\d)\"", map);
                Assert.DoesNotContain("@giftFx", map);
                Assert.Null(CSingleton<OnlineGiftMgr>.Instance.CollectGift());
                stage.Click("@btnGift");
                Assert.DoesNotContain("@Pupop_GetGift", GameRunner.Screen());

                // Its wait over: the effect shows, and a click lists the reward, collected by the video button.
                Player.data.dailyData.giftTime -= 60;
                MapStage.Frames(40);
                Assert.Contains("@giftFx", GameRunner.Screen());
                stage.Click("@btnGift");
                var popup = GameRunner.Screen();
                Assert.Contains("btnVideo (click)", popup);
                Assert.DoesNotContain("btnCollect", popup);
                Assert.Matches("tpl\\(Clone\\)\\s+icon\\s+text \"50\"", popup);
                stage.Click("btnVideo");
                Assert.Equal(150, Count(1003));
                Assert.Equal(new[] { 1 }, Player.data.dailyData.gift.ToArray());
                map = GameRunner.Screen();
                Assert.Contains("Text \"Coins+50\"", map);
                // Gift 2 needs level 3 passed: none left to show.
                Assert.DoesNotContain("@btnGift", map);
            }
        }
    }

    // The map as MapState enters it, in this process: a fresh save (the first-run items, levels 1..maxPass passed with
    // n % 3 + 1 stars for level n), the server clock at now, the levels and texts loaded, GameMain driving the timers,
    // the tips screen open; Dispose closes the screens again. The UI manager and the states are internal to the game,
    // so they are reached by name.
    sealed class MapStage : IDisposable
    {
        static readonly Assembly Game = typeof(PlayerData).Assembly;
        const int UUID_PopupTips = 700, UUID_Map = 200, UUID_Shop = 800, UUID_BuyItem = 900;
        readonly SynchronizationContext m_Context = SynchronizationContext.Current;
        readonly GameObject m_Main;

        public MapStage(int maxPass)
        {
            TestEngine.Init();
            // xunit runs each test under its own SynchronizationContext, which would hand the asset loads' callbacks to
            // another thread; with none, they run at once on this one, the thread that runs the frames.
            SynchronizationContext.SetSynchronizationContext(null);
            if (GameMain.Instance == null)
            {
                m_Main = new GameObject("GameMain");
                m_Main.AddComponent<GameMain>();
                Frames(1);
            }
            // As GameLogic.Main does at the start: the saves' requests run as coroutines on GameMain.
            UniHttp.mono = GameMain.Instance;
            int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            TimeManager.m_curServerTimeStamp = now;
            TimeManager.m_nLastSyncBootTime = Environment.TickCount;
            var player = CSingleton<PlayerData>.Instance;
            player.data = new SvrData();
            player.data.Check();
            player.login = true;
            player.GetItemById(1001).lastProductTime = now;
            for (int lv = 1; lv <= 30; lv++)
            {
                var data = player.data.GetLvDataByID(lv);
                data.isPass = lv <= maxPass;
                data.maxStar = lv <= maxPass ? lv % 3 + 1 : 0;
            }
            OnlineGiftMgr.DestroyInstance();

            var gameData = CSingleton<GameDataMgr>.Instance;
            if (gameData.levelData == null)
            {
                // The levels are read on the background worker; a mark queued after the read tells when it is done.
                gameData.LoadLevels();
                Frames(1);
                using (var read = new ManualResetEventSlim())
                {
                    CSingleton<BackgroundWorker>.Instance.AddBackgroudOperation(() => read.Set());
                    Assert.True(read.Wait(20000));
                }
                Frames(2);
            }
            Singleton<TextManager>.Instance.LoadTextDefault();
            Ui("Open", UUID_PopupTips);
            var states = Singleton<GameStateMgr>.Instance;
            states.RegisterState((IState)Activator.CreateInstance(Game.GetType("GameLogic.MapState"), true));
            states.GotoState("MapState");
            for (int i = 0; i < 60 && GameRunner.FindNode("@Item_chapter_tpl(Clone)") == null && GameRunner.FindNode("@Levels") == null; i++) Frames(1);
            Frames(60);
            // The map reopens on the levels of the chapter chosen last (an earlier test's): back to the chapters.
            if (GameRunner.FindNode("@Levels") != null) Click("@BtnBack2Chapter");
        }

        static void Ui(string method, int uuid)
        {
            var ui = Game.GetType("GameLogic.UIMgr");
            var m = ui.GetMethods(BindingFlags.Public | BindingFlags.Static).First(x => x.Name == method && !x.IsGenericMethod);
            m.Invoke(null, m.GetParameters().Length == 1 ? new object[] { uuid } : new object[] { uuid, null });
        }

        // One frame as the player loop runs it; GameMain drives the game's timers and coroutines.
        public static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.RunFrame(); }

        // Clicks the active node of that name (or the node at path under it), as a finger would, then lets the popups
        // move (one second).
        public void Click(string name, string path = null)
        {
            var t = GameRunner.FindNode(name).transform;
            if (path != null) t = t.Find(path);
            ExecuteEvents.ExecuteHierarchy(t.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Frames(60);
        }

        // Clicks the shown list item whose texts include the given one.
        public void ClickCard(string name, string text)
        {
            var card = GameRunner.Forms().SelectMany(f => f.GetComponentsInChildren<Transform>())
                .First(t => t.name == name && t.gameObject.activeInHierarchy && t.GetComponentsInChildren<UnityEngine.UI.Text>().Any(x => x.text == text));
            ExecuteEvents.ExecuteHierarchy(card.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Frames(10);
        }

        public void Dispose()
        {
            foreach (var id in new[] { UUID_Map, UUID_Shop, UUID_BuyItem, UUID_PopupTips }) Ui("Close", id);
            if (m_Main != null) UnityEngine.Object.Destroy(m_Main);
            Frames(2);
            SynchronizationContext.SetSynchronizationContext(m_Context);
        }
    }
}
