using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using GameCore;
using GameLogic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The booster buttons of a level, from the host: Item_01..04 are items 2001 power slash, 2002 bomb, 2003 zen time
    // (Buddha) and 2004 shield; one in stock is used (its count goes down and its icon shows on the HUD), none in stock
    // opens the buy popup, which spends diamonds (item 1002) or sends the player to the shop.
    public class BoosterTests
    {
        // A saved player (as the game writes it to PlayerPrefs) with levels 1..maxPass passed, the given diamonds and one of
        // each booster unless told otherwise; the lessons are done, so levels are played by free cuts.
        static GameProcess NewGame(int maxPass, int diamonds, params int[] itemAndCount)
        {
            var items = new Dictionary<int, int> { { 1001, 5 }, { 1002, diamonds }, { 1003, 100 }, { 2001, 1 }, { 2002, 1 }, { 2003, 1 }, { 2004, 1 } };
            for (int i = 0; i < itemAndCount.Length; i += 2) items[itemAndCount[i]] = itemAndCount[i + 1];
            return GameProcess.Player(maxPass, items.SelectMany(p => new[] { p.Key, p.Value }).ToArray());
        }

        // The count shown on a booster button ("Item_0N/Num/Text").
        static int Count(string screen, int button)
        {
            var m = Regex.Match(screen, "Item_0" + button + @" \(click\)\s+Num\s+Text ""(\d+)""");
            Assert.True(m.Success, screen);
            return int.Parse(m.Groups[1].Value);
        }

        [Fact]
        public void EachBoosterInStockIsUsedFromItsButton()
        {
            using (var game = NewGame(0, 50))
            {
                game.OpenLevel(1);

                // Shield: its counter shows on the HUD and takes the star's hit instead of a sword.
                game.Run("click Item_04");
                var screen = game.Screen();
                Assert.Equal(0, Count(screen, 4));
                Assert.Contains("ShieldCounter", screen);
                game.Run(GameProcess.Swipe(-2.8f, 0f, 2.8f, 0f));
                game.Run("wait 300");
                screen = game.Screen();
                Assert.Contains("@Hear_Num \"3\"", screen);
                Assert.DoesNotContain("ShieldCounter", screen);

                // Power slash: its counter shows for the rest of the level.
                game.Run("click Item_01");
                screen = game.Screen();
                Assert.Equal(0, Count(screen, 1));
                Assert.Contains("PowerSlashTimer", screen);

                // Zen time: its timer counts 3 s down on the HUD, then goes.
                game.Run("click Item_03");
                screen = game.Screen();
                Assert.Equal(0, Count(screen, 3));
                Assert.Contains("BuddhaTimer", screen);
                game.Run("wait 240");
                Assert.DoesNotContain("BuddhaTimer", game.Screen());

                // Bomb: level 1 has a single star, which a bomb never takes; nothing is spent.
                game.Run("click Item_02");
                screen = game.Screen();
                Assert.Equal(1, Count(screen, 2));
                Assert.Contains("Text \"Explodable Star is less!\"", screen);
                Assert.Contains("PowerSlashTimer", screen);
                Assert.DoesNotContain("[Exception]", game.Log);
            }
        }

        [Fact]
        public void TheBombExplodesOneOfTwoStars()
        {
            using (var game = NewGame(2, 50, 2002, 2))
            {
                // Level 3 has two stars: the first bomb takes one, the second finds only one left and spends nothing.
                game.OpenLevel(3);
                game.Run("click Item_02");
                game.Run("wait 30");
                var screen = game.Screen();
                Assert.Equal(1, Count(screen, 2));
                Assert.DoesNotContain("Explodable Star is less!", screen);

                game.Run("click Item_02");
                game.Run("wait 30");
                screen = game.Screen();
                Assert.Equal(1, Count(screen, 2));
                Assert.Contains("Text \"Explodable Star is less!\"", screen);
                Assert.DoesNotContain("[Exception]", game.Log);
            }
        }

        [Fact]
        public void WithNoneInStockTheBuyPopupSpendsDiamondsOrOpensTheShop()
        {
            using (var game = NewGame(0, 20, 2004, 0))
            {
                game.OpenLevel(1);

                // 20 diamonds buy one shield (game setting 110: item 2004, 1, 20 diamonds).
                game.Run("click Item_04");
                game.Run("wait 60");
                var screen = game.Screen().Replace("\r", "");
                Assert.Contains("@Pupop_BuyItem2", screen);
                Assert.Contains("title \"Shield\"", screen);
                Assert.Contains("btnPlay (click)\n        Text \"20\"", screen);
                Assert.Contains("Text \"+1\"", screen);
                game.Run("click btnPlay");
                game.Run("wait 60");
                screen = game.Screen();
                Assert.DoesNotContain("@Pupop_BuyItem2", screen);
                Assert.Contains("Text \"Shield+1\"", screen);
                Assert.Equal(1, Count(screen, 4));

                game.Run("click Item_04");
                screen = game.Screen();
                Assert.Equal(0, Count(screen, 4));
                Assert.Contains("ShieldCounter", screen);

                // No diamonds left: the buy button sends the player to the shop's diamond packs and adds nothing.
                game.Run("click Item_04");
                game.Run("wait 60");
                game.Run("click btnPlay");
                game.Run("wait 60");
                screen = game.Screen();
                Assert.Contains("== Canvas_Shop", screen);
                Assert.Contains("@tab_coins [on]", screen);
                Assert.Equal(0, Count(screen, 4));

                // Back on the map the diamonds show what was spent.
                game.Run("click @btnClose");
                game.Run("click btnClose");
                game.Run("wait 60");
                game.Run("click @BtnPause");
                game.Run("wait 40");
                game.Run("click BtnExit");
                game.Run("wait 120");
                Assert.Contains("@Diamond_Text \"0\"", game.Screen());
                Assert.DoesNotContain("[Exception]", game.Log);
            }
        }
    }

    // The boosters' and bonuses' effects, checked on the game running in this process (InProcessGame), where the board
    // can be read: a level is entered as its map card does (GameLogicMgr.PlayGame) and played by the host's own swipe,
    // tap and click commands.
    public class BoosterEffectTests
    {
        static GameController Gc { get { return GameController.active; } }

        static string Tap(Vector3 p)
        {
            return string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", 360 + 128 * p.x, 640 + 128 * p.y);
        }

        static InProcessGame Enter(int levelID, params int[] boosters)
        {
            var game = InProcessGame.Map();
            game.Enter(game.Do(() =>
            {
                foreach (var id in boosters) CSingleton<PlayerData>.Instance.AddItemNum(id, 1);
                return CSingleton<GameDataMgr>.Instance.levelData.items.First(l => l.levelID == levelID);
            }));
            return game;
        }

        // Waits (up to 30 s) until the horizontal line at lineY has every star but those skipped on one side of it, at
        // least margin away, and returns its height: a cut there keeps the stars' side.
        static float ClearLine(InProcessGame game, Func<float?> lineY, Func<Star, bool> skip, float margin)
        {
            for (int i = 0; i < 1800; i++)
            {
                float? y = game.Do(() =>
                {
                    var line = lineY();
                    if (line == null) return null;
                    var others = Gc.starCtrl.stars.Where(s => !skip(s)).Select(s => s.transform.position.y).ToList();
                    return others.All(o => o > line + margin) || others.All(o => o < line - margin) ? line : null;
                });
                if (y != null) return y.Value;
                game.Frames(1);
            }
            throw new TimeoutException("no clear line");
        }

        [Fact]
        public void TappingTheBonusOfASlicedBombStarExplodesAnotherStar()
        {
            // Level 25: a bomb star, a score star and a standard star, electric pods at y = -1.
            var game = Enter(25);
            Func<Star, bool> isBomb = s => s.type == Star.enType.Bomb;
            float y = ClearLine(game, () =>
            {
                float b = Gc.starCtrl.stars.First(isBomb).transform.position.y;
                return Mathf.Abs(b + 1f) > 0.5f && Mathf.Abs(b) < 3.6f ? b : (float?)null;
            }, isBomb, 0.9f);
            int bombs = game.Do(() => CSingleton<PlayerData>.Instance.GetItemById(2002).num);
            game.Swipe(-2.8f, y, 2.8f, y);

            Bonus bonus = null;
            for (int i = 0; i < 60 && bonus == null; i++)
            {
                game.Frames(1);
                bonus = game.Do(() => UnityEngine.Object.FindObjectsOfType<Bonus>().FirstOrDefault(b => b.gameObject.activeInHierarchy));
            }
            Assert.NotNull(bonus);
            Assert.Equal(BonusType.Bomb, game.Do(() => bonus.type));
            Assert.Equal(2, game.Do(() => Gc.starCtrl.stars.Count));

            // Half a second on it has grown to full size near the top of its arc; a tap on it uses it: a star explodes, and
            // no bomb is spent.
            game.Frames(30);
            game.Run(Tap(game.Do(() => bonus.transform.position)));
            game.Frames(60);
            Assert.Equal(1, game.Do(() => Gc.starCtrl.stars.Count));
            Assert.False(game.Do(() => bonus.gameObject.activeSelf));
            Assert.Equal(bombs, game.Do(() => CSingleton<PlayerData>.Instance.GetItemById(2002).num));
        }

        [Fact]
        public void OnlyAPowerSlashCutsThroughAnObstacle()
        {
            // Level 7: a 5 x 7 board with a pushpin at its centre and two stars.
            var game = Enter(7, 2001);
            // A cut above the pushpin takes the top off.
            float area = game.Do(() => Gc.boundaryShape.currentArea);
            ClearLine(game, () => Gc.starCtrl.stars.All(s => s.transform.position.y < 1.7f) ? 2.5f : (float?)null, s => false, 0.8f);
            game.Swipe(-2.8f, 2.5f, 2.8f, 2.5f);
            game.Frames(10);
            float cut = game.Do(() => Gc.boundaryShape.currentArea);
            Assert.InRange(cut, area - 5.5f, area - 4.5f);

            // A normal slash across the pushpin stops at it.
            ClearLine(game, () => 0f, s => false, 0.8f);
            game.Swipe(-2.8f, 0f, 2.8f, 0f);
            game.Frames(10);
            Assert.Equal(cut, game.Do(() => Gc.boundaryShape.currentArea));

            // A power slash cuts through it.
            game.Run("click Item_01");
            Assert.Equal(SlashType.PowerSlash, game.Do(() => Gc.slashType));
            ClearLine(game, () => 0f, s => false, 0.8f);
            game.Swipe(-2.8f, 0f, 2.8f, 0f);
            game.Frames(10);
            Assert.InRange(game.Do(() => Gc.boundaryShape.currentArea), cut * 0.35f, cut * 0.65f);
        }

        [Fact]
        public void ZenTimeSlowsTheGameForThreeSeconds()
        {
            var game = Enter(7, 2003);
            game.Run("click Item_03");
            Assert.Equal(0.3f, game.Do(() => Time.timeScale), 3);
            game.Frames(150);
            Assert.Equal(0.3f, game.Do(() => Time.timeScale), 3);
            game.Frames(90);
            Assert.Equal(1f, game.Do(() => Time.timeScale), 3);
            Assert.DoesNotContain("BuddhaTimer", game.Screen());
        }
    }
}
