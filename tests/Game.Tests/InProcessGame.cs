using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using GameCore;
using GameLogic;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    // The game in this process: started once by the host's own start (GameRunner, the only EngineHost.Init here) on a
    // thread of its own, which stays the engine's main thread with the engine's SynchronizationContext, and logged in
    // against the game's server stand-in up to the map. Every piece of game code a test runs goes through Do() on that
    // thread. A test starts from Map(): the game put back to a known state by ToMap().
    sealed class InProcessGame
    {
        static readonly Lazy<InProcessGame> s_Game = new Lazy<InProcessGame>(() => new InProcessGame());
        readonly BlockingCollection<Action> m_Work = new BlockingCollection<Action>();
        readonly Thread m_Thread;
        GameRunner m_Runner;

        public static InProcessGame Map() { var game = s_Game.Value; game.ToMap(); return game; }

        InProcessGame()
        {
            string dir = Path.GetDirectoryName(typeof(InProcessGame).Assembly.Location);
            string dll = Path.GetFullPath(Path.Combine(dir, "..", "..", "GameServer", Path.GetFileName(dir), "GameServer.dll"));
            var server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port 0") { RedirectStandardOutput = true, UseShellExecute = false });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { server.Kill(); } catch (Exception) { } };
            string first = server.StandardOutput.ReadLine();
            Environment.SetEnvironmentVariable("GAME_SERVER", first.Substring(first.IndexOf("http", StringComparison.Ordinal)));
            m_Thread = new Thread(() => { foreach (var work in m_Work.GetConsumingEnumerable()) work(); }) { IsBackground = true };
            m_Thread.Start();

            Do(() =>
            {
                m_Runner = new GameRunner { Paced = true };
                m_Runner.Start(GameRunner.FindRoot(), Path.Combine(Path.GetTempPath(), "slice-rules-" + Guid.NewGuid().ToString("N")));
            });
            Until(() => Singleton<GameLogicMgr>.Instance.isInitOk);
        }

        // Runs the work on the game's thread (at once when called there) and returns its result or throws its error.
        public T Do<T>(Func<T> work)
        {
            if (Thread.CurrentThread == m_Thread) return work();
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

        // True when the screen shows the text (a node name, with " (click)" when it reacts).
        bool Shows(string text) { return Screen().Contains(text); }

        // Runs frames until the condition (checked on the game's thread) holds, for at most the given seconds of frames;
        // false if it never did.
        public bool Until(Func<bool> condition, float seconds = 10)
        {
            for (int i = 0; i < seconds * 60; i++)
            {
                if (Do(condition)) return true;
                Frames(1);
            }
            return Do(condition);
        }

        // A swipe in 4 frames between world points of a level.
        public void Swipe(float x1, float y1, float x2, float y2)
        {
            Run(GameProcess.Swipe(x1, y1, x2, y2) + " 4");
        }

        // Clicks the active node of that name (or the node at path under it) as a finger would, as the host's click does.
        public void Click(string name, string path = null)
        {
            Do(() =>
            {
                var t = GameRunner.FindNode(name).transform;
                if (path != null) t = t.Find(path);
                var data = new PointerEventData(EventSystem.current);
                ExecuteEvents.ExecuteHierarchy(t.gameObject, data, ExecuteEvents.pointerDownHandler);
                ExecuteEvents.ExecuteHierarchy(t.gameObject, data, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.ExecuteHierarchy(t.gameObject, data, ExecuteEvents.pointerClickHandler);
                m_Runner.Frames(2);
            });
        }

        string State() { return Do(() => Singleton<GameStateMgr>.Instance.current?.name); }

        // The popups' own close buttons: the message box, the shop's result and the shop, the settings, the sign-in
        // calendar, the map's energy and gift popups, the level's booster offers.
        static readonly string[][] Closers =
        {
            new[] { "@dlg1", "win/btnClose" }, new[] { "@Pupop_BuyResult", "win/btnClose" }, new[] { "@btnClose", null },
            new[] { "@BtnClose", null }, new[] { "@Popup_Singin", "win/btnClose" }, new[] { "@Pupop_Energy", "win/BtnClose" },
            new[] { "@Pupop_GetGift", "win/btnClose" }, new[] { "@Pupop_BuyItem", "win/btnClose" }, new[] { "@Pupop_BuyItem2", "win/btnClose" },
        };

        void ClosePopups()
        {
            for (int i = 0; i < 10; i++)
            {
                var open = Do(() => Closers.FirstOrDefault(c => GameRunner.FindNode(c[0]) != null));
                if (open == null) return;
                Click(open[0], open[1]);
                Frames(40);
            }
        }

        // Puts the game back to a known state: out of any level, as the player leaves one; the popups closed by their
        // close buttons; the map entered afresh from the main screen by play, so that it shows the save as it is now,
        // on its chapter list; and no tip left floating.
        public void ToMap()
        {
            // Frames paced anew, so that they keep to the clock from here on and do not rush to catch up on the time
            // the game sat idle before (the game's delays, requests and clock go by wall-clock time).
            Do(() => m_Runner = new GameRunner { Paced = true });
            Until(() => !Shows("== Canvas_Waiting") && !Shows("== Canvas_Loading"));
            ClosePopups();
            if (State() == "GameState")
            {
                // By the pause popup's exit (or the fail popup's); when no popup of the level offers it (the win
                // popup, save-me, a stage refresh), by the handler those popups' exits call.
                if (!Shows("BtnExit (click)")) { Run("click @BtnPause"); Frames(40); }
                Run("click BtnExit");
                Frames(10);
                if (State() == "GameState") Do(() =>
                {
                    var ui = typeof(GameLogicMgr).Assembly.GetType("GameLogic.UIMgr").GetMethods().First(m => m.Name == "Get" && !m.IsGenericMethod);
                    var ctrl = ui.Invoke(null, new object[] { 300 });
                    ctrl.GetType().GetMethod("OnExitClick").Invoke(ctrl, null);
                });
                Until(() => Shows("@BtnBack2Chapter (click)"));
                ClosePopups();
            }
            // Back to the chapters and on to the main screen, as the map's back button goes.
            for (int i = 0; i < 2 && Shows("@BtnBack2Chapter (click)"); i++) Click("@BtnBack2Chapter");
            if (!Shows("@BtnPlay (click)"))
            {
                // Neither map nor main screen open: the map as the game's state machine enters it, then back.
                Do(() => Singleton<GameStateMgr>.Instance.GotoState("MapState"));
                Until(() => Shows("@Item_chapter_tpl(Clone)"));
                for (int i = 0; i < 2 && Shows("@BtnBack2Chapter (click)"); i++) Click("@BtnBack2Chapter");
            }
            Run("click @BtnPlay");
            Assert.True(Until(() => Shows("@Item_chapter_tpl(Clone)") && Shows("@BtnShop (click)"), 20), Screen());
            // Play opens the sign-in calendar on a day it can be claimed.
            Frames(10);
            ClosePopups();
            Until(() => GameRunner.FindNode("Canvas_PopupTips").transform.Find("Common").childCount == 0);
            Assert.True(State() == "MapState" && !Shows("@Levels") && Do(() => Closers.All(c => GameRunner.FindNode(c[0]) == null)), Screen());
        }

        // Enters the level as its map card does (GameLogicMgr.PlayGame) and waits until it is played. Play starts after
        // a wall-clock delay (Task.Delay), and paced frames first catch up on any time the game sat idle, so the wait is
        // measured on the clock.
        public void Enter(CLevelItem level)
        {
            Do(() => typeof(GameLogicMgr).GetMethod("PlayGame", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Singleton<GameLogicMgr>.Instance, new object[] { level }));
            Func<GameController> gc = () => GameController.active;
            var until = DateTime.UtcNow.AddSeconds(20);
            while (DateTime.UtcNow < until && !Do(() => gc() != null && gc().status == GameStatus.Playing && gc().touchesEnabled)) Frames(10);
            Assert.True(Do(() => gc() != null && gc().status == GameStatus.Playing), Screen());
        }

        // Gives the player a new save until the result is disposed: the first-run one, as SvrData.Check makes it at the
        // server time given (now, unless told), logged in, energy counted from now, the online gift offered afresh.
        // Dispose puts back the game's save (also in PlayerPrefs), login and server clock.
        public IDisposable NewSave(int serverTime = 0)
        {
            var player = CSingleton<PlayerData>.Instance;
            SvrData data = null;
            bool login = false;
            int stamp = 0, boot = 0;
            Do(() =>
            {
                data = player.data;
                login = player.login;
                stamp = TimeManager.m_curServerTimeStamp;
                boot = TimeManager.m_nLastSyncBootTime;
                if (serverTime != 0) SetServerTime(serverTime);
                player.data = new SvrData();
                player.data.Check();
                player.login = true;
                player.lastSaveTime = Time.time;
                player.GetItemById(1001).lastProductTime = TimeManager.Instance.GetServerCurTime();
                OnlineGiftMgr.DestroyInstance();
            });
            return new Undo(() => Do(() =>
            {
                player.data = data;
                player.login = login;
                TimeManager.m_curServerTimeStamp = stamp;
                TimeManager.m_nLastSyncBootTime = boot;
                player.Save();
                OnlineGiftMgr.DestroyInstance();
            }));
        }

        // A local time in March 2026, as Unix seconds.
        public static int Local(int day, int hour, int minute = 0, int second = 0)
        {
            return (int)new DateTimeOffset(new DateTime(2026, 3, day, hour, minute, second, DateTimeKind.Local)).ToUnixTimeSeconds();
        }

        // A server time that the game's clock (TimeManager) reports from now on.
        public static void SetServerTime(int unixSeconds)
        {
            TimeManager.m_curServerTimeStamp = unixSeconds;
            TimeManager.m_nLastSyncBootTime = Environment.TickCount;
        }

        sealed class Undo : IDisposable
        {
            readonly Action m_Undo;
            public Undo(Action undo) { m_Undo = undo; }
            public void Dispose() { m_Undo(); }
        }
    }
}
