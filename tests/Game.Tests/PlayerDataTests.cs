using System;
using GameCore;
using GameLogic;
using Xunit;
using Json = TinyJson.JSON;

namespace Game.Tests
{
    // The save: the job from the host, then its rules on the game's own classes in this process, on a new player's save.
    public class PlayerDataTests
    {
        // 02:00 local time on a fixed day, as Unix seconds.
        static int LocalEarlyMorning() { return InProcessGame.Local(10, 2); }

        // The daily reset moment: one second past the next local midnight.
        static int NextReset(int unixSeconds)
        {
            return (int)new DateTimeOffset(DateTimeOffset.FromUnixTimeSeconds(unixSeconds).LocalDateTime.Date.AddDays(1)).ToUnixTimeSeconds() + 1;
        }

        // Runs the check on the game in this process with a new player's save made at that server time, then puts the
        // game's own save back.
        static void WithNewPlayer(int serverTime, Action<PlayerData> check)
        {
            var game = InProcessGame.Map();
            using (game.NewSave(serverTime)) game.Do(() => check(CSingleton<PlayerData>.Instance));
        }

        // The job from the host: play logs in (the waiting screen, then the map state); a new start on the same data
        // reads the saved player back (LocalLogin reports af_enter_game); with no server, play shows the login failure.
        [Fact]
        public void PlayLogsInToTheMapAndANewStartReadsTheSavedPlayer()
        {
            string dir;
            using (var game = new GameProcess())
            {
                dir = game.DataDir;
                game.Run("wait 120");
                Assert.DoesNotContain("af_enter_game", game.Log);
                game.Run("click @BtnPlay");
                game.Run("wait 60");
                var screen = game.Screen();
                Assert.Contains("== canvas_map", screen);
                Assert.DoesNotContain("== canvas_main", screen);
            }
            using (var game = new GameProcess(dataDir: dir))
            {
                game.Run("wait 120");
                Assert.Contains("[AppsFlyer] af_enter_game", game.Log);
            }
            using (var game = new GameProcess(withServer: false))
            {
                game.Run("wait 120");
                game.Run("click @BtnPlay");
                game.Run("wait 60");
                var screen = game.Screen();
                Assert.Contains("message \"Login failed. Please check your network.\"", screen);
                Assert.Contains("text \"Retry\"", screen);
                Assert.Contains("== canvas_main", screen);
            }
        }

        [Fact]
        public void ASavedPlayerReadsBackTheSameThroughLocalLogin()
        {
            WithNewPlayer(LocalEarlyMorning(), player =>
            {
                Assert.Equal(5, player.GetItemById(1001).num);
                Assert.Equal(50, player.GetItemById(1002).num);
                Assert.False(player.IsNoAD());

                int updates = 0;
                Action onUpdate = () => updates++;
                CSingleton<EventRouter>.Instance.AddEventHandler(EventID.ON_ITEM_UPDATE, onUpdate);
                bool failed = false;
                player.AddItemNum(1002, 25);
                player.UseItem(2001, 1);
                player.UseItem(2002, 5, null, () => failed = true);
                player.AddItemNum(3001, 1);
                CSingleton<EventRouter>.Instance.RemoveEventHandler(EventID.ON_ITEM_UPDATE, onUpdate);
                player.data.GetLvDataByID(3).isPass = true;
                player.data.GetLvDataByID(3).maxStar = 2;
                player.Save();
                Assert.Equal(3, updates);
                Assert.True(failed);

                string saved = Json.JSONWriter.ToJson(player.data);
                player.data = null;
                player.login = false;
                Assert.True(player.LocalLogin());

                Assert.True(player.login);
                Assert.Equal(saved, Json.JSONWriter.ToJson(player.data));
                Assert.Equal(75, player.GetItemById(1002).num);
                Assert.Equal(0, player.GetItemById(2001).num);
                Assert.Equal(1, player.GetItemById(2002).num);
                Assert.True(player.IsNoAD());
                Assert.Equal(3, player.data.GetMaxPassLv());
            });
        }

        // A save made within a minute of the last upload is not sent at once; once the minute is over, the game sends it,
        // so the server (which a login on a new device loads) holds the player's latest items.
        [Fact]
        public void ASaveWithinAMinuteOfTheLastUploadReachesTheServerOnceTheMinuteIsOver()
        {
            var game = InProcessGame.Map();
            using (game.NewSave())
            {
                game.Do(() =>
                {
                    var player = CSingleton<PlayerData>.Instance;
                    player.AddItemNum(1002, 1234);
                    player.lastSaveTime -= 61f;
                    player.lastUpdateTime = -10f;
                    CSingleton<HotfixMgr>.Instance.Update();
                });
                game.Frames(60);
                string saved = null;
                game.Do(() => UniHttp.LoadData((code, json) => saved = code == 0 ? json : ""));
                Assert.True(game.Until(() => saved != null));
                var data = Json.JSONParser.FromJson<SvrData>(StringUtils.Decrypt(saved));
                Assert.Equal(1284, data.itemMap[1002].num);
            }
        }

        [Fact]
        public void DailyCountersResetOncePastTheNextResetMoment()
        {
            int now = LocalEarlyMorning();
            WithNewPlayer(now, player =>
            {
                DailyData daily = player.data.dailyData;
                Assert.Equal(NextReset(now), daily.timestamp);
                Assert.Equal(3, daily.addEnergyUseVideo);

                daily.seeVideo = 2;
                daily.addEnergyUseVideo = 1;
                daily.gift.Add(1);
                InProcessGame.SetServerTime(daily.timestamp - 1);
                daily.Check();
                Assert.Equal(2, daily.seeVideo);
                Assert.Equal(new[] { 1 }, daily.gift);

                int later = daily.timestamp + 1;
                InProcessGame.SetServerTime(later);
                daily.Check();
                Assert.Equal(0, daily.seeVideo);
                Assert.Equal(3, daily.addEnergyUseVideo);
                Assert.Empty(daily.gift);
                Assert.Equal(NextReset(later), daily.timestamp);
                Assert.True(daily.timestamp > later);

                daily.seeVideo = 1;
                InProcessGame.SetServerTime(later + 3600 * 12);
                daily.Check();
                Assert.Equal(1, daily.seeVideo);
            });
        }

        [Fact]
        public void EnergyRefillsOneEachPeriodUpToItsMax()
        {
            int now = LocalEarlyMorning();
            WithNewPlayer(now, player =>
            {
                ItemData energy = player.GetItemById(1001);
                Assert.Equal(5, energy.maxNum);
                int period = (int)PlayerData.Period;

                energy.SetNum(2);
                energy.lastProductTime = now - 2 * period - 10;
                player.lastUpdateTime = -10f;
                CSingleton<HotfixMgr>.Instance.Update();
                Assert.Equal(4, energy.num);
                Assert.Equal(now - 10, energy.lastProductTime);

                energy.lastProductTime = now - 5 * period;
                player.lastUpdateTime = -10f;
                CSingleton<HotfixMgr>.Instance.Update();
                Assert.Equal(5, energy.num);
                Assert.Equal(now, energy.lastProductTime);

                InProcessGame.SetServerTime(now + 3 * period);
                player.lastUpdateTime = -10f;
                CSingleton<HotfixMgr>.Instance.Update();
                Assert.Equal(5, energy.num);
                Assert.Equal(now + 3 * period, energy.lastProductTime);
            });
        }
    }
}
