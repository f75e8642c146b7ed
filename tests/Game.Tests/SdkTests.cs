using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Game.Tests
{
    // The SDKs from the game's start, read from the stand-ins' console lines: they start once the levels have loaded,
    // the main screen's Facebook button logs in and goes on as play does, and AdMob's banner, interstitial and rewarded
    // video answer as Sdk_Admob sets out, with the no-ads item (3001) switching the banner and the interstitial off.
    public class SdkTests
    {
        [Fact]
        public void TheSdksStartOnceTheLevelsLoadAndFacebookLogsInToTheMap()
        {
            using (var game = new GameProcess())
            {
                game.Run("wait 120");
                foreach (var line in new[] { "[Facebook] FB.Init", "[GoogleMobileAds] MobileAds.Initialize", "[GoogleMobileAds] interstitial requested",
                    "[GoogleMobileAds] rewarded video requested", "[GooglePlayBilling] InitPay" })
                    Assert.Contains(line, game.Log);
                Assert.Contains("@BtnFb (click)", game.Screen());

                Assert.Contains("[Facebook] logged in as ", game.Run("click @BtnFb"));
                game.Run("wait 120");
                var map = game.Screen();
                Assert.Contains("== canvas_map", map);
                Assert.DoesNotContain("== canvas_main", map);
                Assert.DoesNotContain("[Exception]", game.Log);
            }
        }

        // What one player's run printed at each step.
        class Steps
        {
            public string Level, EarlyExit, Video, Gift, FirstPlay, SecondPlay;
        }

        // A player past levels 1..maxPassed (and the lessons) with 5 energy and, when noAds, the no-ads item 3001.
        static GameProcess Player(int maxPassed, bool noAds)
        {
            return noAds ? GameProcess.Player(maxPassed, 1001, 5, 3001, 1) : GameProcess.Player(maxPassed, 1001, 5);
        }

        // Level 1 (banner), left within the first minute (interstitial held back); after a minute the map's gift by
        // rewarded video; then two plays, each skipped on to the next level (AddPlayCount: the second asks for an
        // interstitial).
        static Steps Play(GameProcess game)
        {
            var run = new Steps();
            game.Run("wait 120");
            game.Run("click @BtnPlay");
            game.Run("wait 180");
            if (game.Screen().Contains("Canvas_Singin")) game.Run("click btnClose");
            game.Run("wait 30");
            game.Run("click @Item_chapter_tpl(Clone)");
            game.Run("wait 30");
            run.Level = game.Run("click @Item_level_tpl(Clone)") + game.Run("wait 150");
            game.Run("click @BtnPause");
            game.Run("wait 20");
            run.EarlyExit = game.Run("click BtnExit") + game.Run("wait 120");

            game.Run("wait 3600");
            game.Run("click @btnGift");
            game.Run("wait 60");
            run.Video = game.Run("click btnVideo") + game.Run("wait 120");
            run.Gift = game.Screen();

            game.Run("click @Item_level_tpl(Clone)");
            game.Run("wait 150");
            game.Run("click @BtnPause");
            game.Run("wait 20");
            run.FirstPlay = game.Run("click BtnSkip") + game.Run("wait 150");
            game.Run("click @BtnPause");
            game.Run("wait 20");
            run.SecondPlay = game.Run("click BtnSkip") + game.Run("wait 150");
            Assert.DoesNotContain("[Exception]", game.Log);
            return run;
        }

        [Fact]
        public async Task NoAdsSwitchesOffTheBannerAndInterstitialWhileTheRewardedVideoStillGrantsTheGift()
        {
            // Three players at once (each game runs in real time): past level 11, the same with no-ads, past level 10 only.
            using (var ads = Player(11, false))
            using (var noAds = Player(11, true))
            using (var early = Player(10, false))
            {
                var runs = await Task.WhenAll(new[] { ads, noAds, early }.Select(g => Task.Run(() => Play(g))));
                Steps a = runs[0], n = runs[1], e = runs[2];

                // The level asks for a banner, except with no-ads; leaving destroys it. No interstitial in the first minute.
                Assert.Contains("[GoogleMobileAds] banner requested", a.Level);
                Assert.Contains("[GoogleMobileAds] banner destroyed", a.EarlyExit);
                Assert.DoesNotContain("[GoogleMobileAds] banner", n.Level + n.EarlyExit);
                Assert.Contains("[GoogleMobileAds] banner requested", e.Level);
                foreach (var r in new[] { a, n, e }) Assert.DoesNotContain("interstitial shown", r.EarlyExit);

                // The rewarded video plays for everyone, calls back true with its reward, and the gift is collected.
                foreach (var r in new[] { a, n, e })
                {
                    Assert.Contains("[GoogleMobileAds] rewarded video shown", r.Video);
                    Assert.Contains("[GoogleMobileAds] rewarded video rewarded", r.Video);
                    Assert.Contains("Text \"Coins+50\"", r.Gift);
                    Assert.Contains("@Coin_Text \"50\"", r.Gift);
                    Assert.DoesNotContain("@Pupop_GetGift", r.Gift);
                }

                // After a minute the second counted play shows an interstitial: not with no-ads, not up to level 10.
                Assert.DoesNotContain("interstitial shown", a.FirstPlay);
                Assert.Contains("[GoogleMobileAds] interstitial shown", a.SecondPlay);
                Assert.DoesNotContain("interstitial shown", n.FirstPlay + n.SecondPlay);
                Assert.DoesNotContain("interstitial shown", e.FirstPlay + e.SecondPlay);
            }
        }
    }
}
