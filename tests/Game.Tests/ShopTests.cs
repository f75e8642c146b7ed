using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using GameCore;
using GameLogic;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        // From the host: the map's shop button opens the shop on its offers, the coin button on its packs; the first
        // pack costs 20 diamonds and gives 500 coins, shown in the result popup and on the map.
        [Fact]
        public void TheMapOpensTheShopWhereAPackIsBoughtWithDiamonds()
        {
            using (var game = new GameProcess())
            {
                for (int i = 0; i < 20 && !game.Screen().Contains("@BtnPlay (click)"); i++) game.Run("wait 30");
                game.Run("click @BtnPlay");
                for (int i = 0; i < 20 && !game.Screen().Contains("@BtnShop (click)"); i++) game.Run("wait 30");
                var map = game.Screen();
                Assert.Contains("@Coin_Text \"100\"", map);
                Assert.Contains("@Diamond_Text \"50\"", map);

                game.Run("click @BtnShop");
                game.Run("wait 30");
                var offers = game.Screen();
                Assert.Contains("@tab_offers [on]", offers);
                Assert.Contains("title \"Starter Pack\"", offers);
                Assert.Contains("title \"Booster Pack\"", offers);
                Assert.Contains("title \"Free Diamonds\"", offers);
                Assert.Contains("title \"No Ads\"", offers);
                Assert.DoesNotContain("@CoinTable", offers);

                game.Run("click @btnClose");
                game.Run("click @Coin");
                game.Run("wait 30");
                var coins = game.Screen();
                Assert.Contains("@tab_coins [on]", coins);
                Assert.DoesNotContain("@OffersTable", coins);
                Assert.Contains("price \"20\"\n        amount \"X500\"", coins.Replace("\r", ""));
                Assert.Contains("amount \"X1200\"", coins);

                game.Run("click @tpl_coins(Clone)");
                game.Run("wait 60");
                var bought = game.Screen();
                Assert.Contains("message \"Purchase successful!\"", bought);
                Assert.Contains("@Coin_Text \"600\"", bought);
                Assert.Contains("@Diamond_Text \"30\"", bought);
                Assert.DoesNotContain("[Exception]", game.Log);
            }
        }
    }

    // Purchases checked on the game in this process, so that the test itself can make the billing stand-in pay
    // (GooglePlayBilling.GoogleSdk.PayNextPurchase), which no player command can do.
    [Collection("Engine")]
    public class ShopPurchaseTests
    {
        [Fact]
        public void APaidGooglePlayPurchaseGrantsThePackThroughTheRecharge()
        {
            var game = InProcessGame.Get();
            game.OpenShop("@Coin");
            int diamonds = game.Do(() => Count(1002));

            game.Do(() => GooglePlayBilling.GoogleSdk.PayNextPurchase());
            game.ClickRow("@tpl_coins(Clone)", "X100");
            game.Frames(120);

            Assert.Equal(diamonds + 100, game.Do(() => Count(1002)));
            var screen = game.Screen();
            Assert.Contains("message \"Purchase successful!\"", screen);
            Assert.DoesNotContain("== Canvas_Waiting", screen);
        }

        [Fact]
        public void AnUnpaidGooglePlayPurchaseShowsTheFailureAndGrantsNothing()
        {
            var game = InProcessGame.Get();
            game.OpenShop("@Coin");
            int diamonds = game.Do(() => Count(1002));

            game.ClickRow("@tpl_coins(Clone)", "X550");
            Assert.Contains("== Canvas_Waiting", game.Screen());
            game.Frames(120);

            Assert.Equal(diamonds, game.Do(() => Count(1002)));
            var screen = game.Screen();
            Assert.Contains("message \"Purchase failed.\"", screen);
            Assert.DoesNotContain("== Canvas_Waiting", screen);
        }

        [Fact]
        public void AnOfferBoughtWithDiamondsGrantsItsItems()
        {
            var game = InProcessGame.Get();
            game.Do(() => { if (Count(1002) < 60) CSingleton<PlayerData>.Instance.AddItemNum(1002, 60); return 0; });
            game.OpenShop("@BtnShop");
            int diamonds = game.Do(() => Count(1002));
            int[] boosters = game.Do(() => new[] { 2001, 2002, 2003, 2004 }.Select(Count).ToArray());

            game.ClickRow("@tpl_offers(Clone)", "Booster Pack");
            game.Frames(60);

            Assert.Equal(diamonds - 60, game.Do(() => Count(1002)));
            Assert.Equal(boosters.Select(n => n + 1), game.Do(() => new[] { 2001, 2002, 2003, 2004 }.Select(Count).ToArray()));
            Assert.Contains("message \"Purchase successful!\"", game.Screen());
        }

        static int Count(int item) { return CSingleton<PlayerData>.Instance.GetItemById(item).num; }
    }

    // The game started in this process by the host's own start (GameRunner), on a thread of its own that stays the
    // engine's main thread, and logged in against the game's server stand-in up to the map. Started once; the
    // tests that use it are in the "Engine" collection, one at a time.
    sealed class InProcessGame
    {
        static readonly object s_Lock = new object();
        static InProcessGame s_Game;
        readonly BlockingCollection<Action> m_Work = new BlockingCollection<Action>();
        GameRunner m_Runner;

        public static InProcessGame Get()
        {
            lock (s_Lock) return s_Game ?? (s_Game = new InProcessGame());
        }

        InProcessGame()
        {
            string dir = Path.GetDirectoryName(typeof(InProcessGame).Assembly.Location);
            string dll = Path.GetFullPath(Path.Combine(dir, "..", "..", "GameServer", Path.GetFileName(dir), "GameServer.dll"));
            var server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port 0") { RedirectStandardOutput = true, UseShellExecute = false });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { server.Kill(); } catch (Exception) { } };
            string first = server.StandardOutput.ReadLine();
            Environment.SetEnvironmentVariable("GAME_SERVER", first.Substring(first.IndexOf("http", StringComparison.Ordinal)));
            new Thread(() => { foreach (var work in m_Work.GetConsumingEnumerable()) work(); }) { IsBackground = true }.Start();

            Do(() =>
            {
                m_Runner = new GameRunner { Paced = true };
                m_Runner.Start(GameRunner.FindRoot(), Path.Combine(Path.GetTempPath(), "slice-shop-" + Guid.NewGuid().ToString("N")));
                return 0;
            });
            WaitFor("@BtnPlay (click)");
            Run("click @BtnPlay");
            WaitFor("@BtnShop (click)");
        }

        public T Do<T>(Func<T> work)
        {
            T result = default(T);
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                m_Work.Add(() =>
                {
                    try { result = work(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
            return result;
        }

        public void Do(Action work) { Do(() => { work(); return 0; }); }

        public string Run(string command) { return Do(() => m_Runner.Execute(command)); }
        public string Screen() { return Run("screen"); }
        public void Frames(int n) { Do(() => m_Runner.Frames(n)); }

        void WaitFor(string text)
        {
            for (int i = 0; i < 40 && !Screen().Contains(text); i++) Frames(30);
            Assert.Contains(text, Screen());
        }

        // Opens the shop afresh from the map's button (the shop's own close button first, when it is open).
        public void OpenShop(string mapButton)
        {
            if (Do(() => GameRunner.FindNode("@btnClose") != null)) Run("click @btnClose");
            Run("click " + mapButton);
            Frames(30);
        }

        // Clicks the shown row whose texts include the given one, as a finger on that row would.
        public void ClickRow(string rowName, string text)
        {
            Do(() =>
            {
                var row = GameRunner.Forms().SelectMany(f => f.GetComponentsInChildren<Transform>())
                    .First(t => t.name == rowName && t.gameObject.activeInHierarchy && t.GetComponentsInChildren<Text>().Any(x => x.text == text));
                ExecuteEvents.ExecuteHierarchy(row.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                m_Runner.Frames(2);
            });
        }
    }
}
