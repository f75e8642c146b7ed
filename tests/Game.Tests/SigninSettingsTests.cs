/*
 * Drives a game process from the host with wait, click and key commands, and matches its printed
 * screen and log. A second process started on the same data directory shows what was saved.
 * SigninSettingsRuleTests checks the rules under those screens on one in-process game. It sets the
 * server time directly and puts back whatever it changed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using GameCore;
using GameLogic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The daily sign-in, the settings, the message box and the waiting screen, run from the host as the player does.
    public class SigninSettingsTests
    {
        // Polls the screen until it shows the text (about 10 s at most) and returns the last screen.
        static string WaitFor(GameProcess game, string text)
        {
            string screen = game.Screen();
            // The screen is checked before the first wait, so text already showing returns at
            // once. After 20 tries the last screen comes back without failing, and the caller's
            // assert reports the miss.
            for (int i = 0; i < 20 && !screen.Contains(text); i++)
            {
                game.Run("wait 30");
                screen = game.Screen();
            }
            return screen;
        }

        [Fact]
        public void ANewPlayerClaimsDayOneAndTheCalendarStaysShutThatDay()
        {
            // The data directory is kept so that the second process starts from this run's save.
            string dir;
            using (var game = new GameProcess())
            {
                dir = game.DataDir;
                game.Run("wait 120");
                game.Run("click @BtnPlay");
                var screen = WaitFor(game, "== Canvas_Singin");
                Assert.Contains("== Canvas_Singin", screen);
                Assert.Contains("title \"Day 1\"", screen);
                Assert.Contains("title \"Day 7\"", screen);
                // hadReward marks a claimed day, and a new player has none yet.
                Assert.DoesNotContain("hadReward", screen);
                Assert.Contains("@Coin_Text \"100\"", screen);

                // Claiming day one adds 100 coins, so the coin label goes from 100 to 200.
                game.Run("click btnPlay");
                screen = game.Screen();
                Assert.Contains("Text \"Coins+100\"", screen);
                Assert.Contains("hadReward", screen);
                Assert.Contains("@Coin_Text \"200\"", screen);

                // A second claim on the same day leaves coins at 200.
                game.Run("click btnPlay");
                game.Run("wait 10");
                Assert.Contains("@Coin_Text \"200\"", game.Screen());

                game.Run("click btnClose");
                game.Run("wait 60");
                Assert.DoesNotContain("== Canvas_Singin", game.Screen());
            }
            // Restarted on the same data and the same day, the calendar stays shut and the 200
            // coins are kept.
            using (var game = new GameProcess(dataDir: dir))
            {
                game.Run("wait 120");
                game.Run("click @BtnPlay");
                // After the coin label appears, 30 more frames pass so a calendar that opens late
                // would show before its absence is checked.
                var screen = WaitFor(game, "@Coin_Text");
                game.Run("wait 30");
                screen = game.Screen();
                Assert.Contains("@Coin_Text \"200\"", screen);
                Assert.DoesNotContain("== Canvas_Singin", screen);
            }
        }

        [Fact]
        public void SettingsSwitchesSurviveARestartAndChineseRelabelsTheOpenScreens()
        {
            string dir;
            using (var game = new GameProcess())
            {
                dir = game.DataDir;
                game.Run("wait 120");
                game.Run("click @BtnPlay");
                WaitFor(game, "== Canvas_Singin");
                game.Run("click @BtnSettings");
                game.Run("wait 10");
                var screen = game.Screen();
                // A fresh data directory starts with both switches off.
                Assert.Contains("@Sounds [off]", screen);
                Assert.Contains("@Music [off]", screen);
                Assert.Contains("#10152 \"Settings\"", screen);
                Assert.Contains("Label \"English\"", screen);

                game.Run("click @Sounds");
                game.Run("click @Music");
                game.Run("click @Dropdown");
                // Picking the second language relabels every open screen, the settings and the
                // sign-in calendar below it, which the text ids show.
                game.Run("click Item 1: 简体中文");
                screen = game.Screen();
                Assert.Contains("@Sounds [on]", screen);
                Assert.Contains("@Music [on]", screen);
                Assert.Contains("Label \"简体中文\"", screen);
                Assert.Contains("#10152 \"设置\"", screen);
                Assert.Contains("#10153 \"音效\"", screen);
                Assert.Contains("#10150 \"每日签到\"", screen);
                Assert.Contains("#10151 \"领取\"", screen);

                game.Run("click @BtnRate");
                // The rate button is seen only through the OpenURL line it writes to the log.
                Assert.Contains("[OpenURL] https://play.google.com/store/apps/details?id=com.torrivo.sliceup", game.Log);
                game.Run("click @BtnClose");
                Assert.DoesNotContain("== Canvas_Settings", game.Screen());
            }
            // After a restart on the same data, both switches are still on.
            using (var game = new GameProcess(dataDir: dir))
            {
                game.Run("wait 120");
                game.Run("click @BtnPlay");
                WaitFor(game, "@BtnSettings (click)");
                game.Run("click @BtnSettings");
                game.Run("wait 10");
                var screen = game.Screen();
                Assert.Contains("@Sounds [on]", screen);
                Assert.Contains("@Music [on]", screen);
            }
        }

        [Fact]
        public void AMessageBoxButtonRunsItsCallbackAndCancelOrEscapeOnlyCloses()
        {
            // With no server, login fails, which brings up the login-failed box used below.
            using (var game = new GameProcess(withServer: false))
            {
                game.Run("wait 120");
                // Escape on the main screen opens the quit prompt, where btn2 is Cancel and only
                // closes it.
                game.Run("key Escape");
                game.Run("wait 40");
                var screen = game.Screen();
                Assert.Contains("message \"Do you want to quit the game?\"", screen);
                Assert.Contains("text \"Quit\"", screen);
                Assert.Contains("text \"Cancel\"", screen);
                game.Run("click btn2");
                game.Run("wait 40");
                Assert.DoesNotContain("@dlg1", game.Screen());

                game.Run("click @BtnPlay");
                screen = WaitFor(game, "text \"Retry\"");
                Assert.Contains("message \"Login failed. Please check your network.\"", screen);
                // The login-failed box has only btn1 (Retry); clicking it logs in again, so the
                // waiting screen shows until that attempt fails too.
                Assert.DoesNotContain("btn2", screen);
                game.Run("click btn1");
                screen = WaitFor(game, "== Canvas_Waiting");
                Assert.Contains("== Canvas_Waiting", screen);

                // Escape on the login-failed box closes it without opening the quit prompt.
                WaitFor(game, "text \"Retry\"");
                game.Run("key Escape");
                game.Run("wait 40");
                Assert.DoesNotContain("@dlg1", game.Screen());

                // Quit on the quit prompt ends the game.
                game.Run("key Escape");
                Assert.Contains("text \"Quit\"", game.Screen());
                // EndsAfter is true when the process exits after the command, which shows Quit
                // really ends the game.
                Assert.True(game.EndsAfter("click btn1"));
                Assert.DoesNotContain("[Exception]", game.Log);
            }
        }

        [Fact]
        public void TheWaitingScreenClosesItselfAfterFiveSeconds()
        {
            // A server that takes the request and never answers, so only the waiting screen's own timer can close it.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            // The finally stops the listener even when an assert fails.
            try
            {
                string url = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port;
                using (var game = new GameProcess(withServer: false, serverUrl: url))
                {
                    game.Run("wait 120");
                    game.Run("click @BtnPlay");
                    // Because the server never answers, the waiting screen is still up here; the
                    // further 90 frames carry past its own timer, and the main screen is back.
                    game.Run("wait 240");
                    Assert.Contains("== Canvas_Waiting", game.Screen());
                    game.Run("wait 90");
                    var screen = game.Screen();
                    Assert.DoesNotContain("== Canvas_Waiting", screen);
                    Assert.Contains("== canvas_main", screen);
                }
            }
            finally { silent.Stop(); }
        }
    }

    // The rules under those jobs, on the game in this process; each test puts back what it changed.
    public class SigninSettingsRuleTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test calls InProcessGame.Map() for
        /// itself.
        /// </summary>
        readonly InProcessGame game = InProcessGame.Map();

        /// <summary>
        /// Local time on a fixed day as Unix seconds, e.g. Local(10, 23, 59, 59) is the last second
        /// of day 10.
        /// </summary>
        static int Local(int day, int hour, int minute = 0, int second = 0) { return InProcessGame.Local(day, hour, minute, second); }
        static void SetServerTime(int unixSeconds) { InProcessGame.SetServerTime(unixSeconds); }

        [Fact]
        public void SignInOpensOncePerLocalDayAndTheStreakWrapsOrBreaks()
        {
            using (game.NewSave())
                game.Do(() =>
                {
                    var singin = new SinginData();
                    // At server time 0, a new SinginData reports sign-in as not open.
                    SetServerTime(0);
                    Assert.False(singin.IsEnableSingin());

                    // Claimed at any hour, the next claim opens at the next local midnight, not before.
                    foreach (int hour in new[] { 0, 9, 16, 20, 23 })
                    {
                        // A fresh SinginData for each hour makes every claim a first claim, with
                        // streak 1.
                        singin = new SinginData();
                        SetServerTime(Local(10, hour, 30));
                        Assert.True(singin.IsEnableSingin());
                        singin.DoSingin();
                        Assert.Equal(1, singin.maxSinginDay);
                        // Whatever the hour, the next claim opens at 00:00:01 of day 11, so claims
                        // at 00:30 and 23:30 give the same time.
                        Assert.Equal(Local(11, 0, 0, 1), singin.nextSinginTime);
                        Assert.False(singin.IsEnableSingin());
                        // One second before midnight the calendar is still shut.
                        SetServerTime(Local(10, 23, 59, 59));
                        Assert.False(singin.IsEnableSingin());
                    }

                    // Next day: the streak goes on; six more days wrap the seventh claim back to 0.
                    for (int day = 11; day <= 16; day++)
                    {
                        // Check runs with each new day's time before sign-in is asked about, in
                        // the same order on every day of the loop.
                        SetServerTime(Local(day, 8));
                        singin.Check();
                        Assert.True(singin.IsEnableSingin());
                        singin.DoSingin();
                        // The streak count after each claim: day 11 gives 2, day 15 gives 6, and
                        // day 16 gives 7 % 7 = 0, the wrap.
                        Assert.Equal((day - 9) % 7, singin.maxSinginDay);
                    }
                    Assert.Equal(0, singin.maxSinginDay);
                    // Day 17 continues from 0, so its claim brings the streak to 1.
                    SetServerTime(Local(17, 8));
                    singin.Check();
                    singin.DoSingin();
                    Assert.Equal(1, singin.maxSinginDay);

                    // A missed day breaks the streak.
                    SetServerTime(Local(19, 8));
                    singin.Check();
                    Assert.Equal(0, singin.maxSinginDay);
                    Assert.True(singin.IsEnableSingin());
                });
        }

        /// <summary>
        /// The subclass exists only to read the manager's isEnabled from the test.
        /// </summary>
        class ProbeSoundManager : SoundManager
        {
            public bool On { get { return isEnabled; } }
        }

        [Fact]
        public void TheSoundAndMusicSwitchesAreKeptInPlayerPrefsAndHeard()
        {
            game.Do(() =>
            {
                GameDataMgr data = CSingleton<GameDataMgr>.Instance;
                bool soundWas = data.isSoundEnabled, musicWas = data.isMusicEnabled;
                // The private static _instance is saved through reflection so that the finally can
                // put the game's own SoundManager back after the probe is made.
                var instance = typeof(SoundManager).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
                object gameSound = instance.GetValue(null);
                data.isSoundEnabled = true;
                data.isMusicEnabled = true;
                // The GameObject is built with an AudioSource before the probe manager is added to
                // it.
                var go = new GameObject("probe", typeof(AudioSource));
                var sound = go.AddComponent<ProbeSoundManager>();
                bool? music = null;
                Action<bool> onMusic = on => music = on;
                // The handler keeps the last value the music event sent; it stays null if the
                // event never fires.
                EventManager.OnMusicStatusChanged += onMusic;
                try
                {
                    Assert.True(sound.On);
                    data.isSoundEnabled = false;
                    data.isMusicEnabled = false;
                    Assert.False(sound.On);
                    Assert.False(music);
                    // The default of 1 makes these checks pass only on a stored 0, and the default
                    // of 0 further down passes only on a stored 1.
                    Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled", 1));
                    Assert.Equal(0, PlayerPrefs.GetInt("MusicEnabled", 1));

                    data.isSoundEnabled = true;
                    data.isMusicEnabled = true;
                    Assert.True(sound.On);
                    Assert.True(music);
                    Assert.Equal(1, PlayerPrefs.GetInt("SoundEnabled", 0));
                    Assert.Equal(1, PlayerPrefs.GetInt("MusicEnabled", 0));
                }
                finally
                {
                    // Removes the handler, destroys the probe, and restores the instance and both
                    // switches even when an assert fails.
                    EventManager.OnMusicStatusChanged -= onMusic;
                    UnityEngine.Object.DestroyImmediate(go);
                    instance.SetValue(null, gameSound);
                    data.isSoundEnabled = soundWas;
                    data.isMusicEnabled = musicWas;
                }
            });
        }
    }
}
