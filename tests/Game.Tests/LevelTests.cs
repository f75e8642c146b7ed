using System;
using System.Collections.Generic;
using System.Reflection;
using GameLogic;
using miraTo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Playing a level from the game's start: main -> map -> level 1, then swipes that cut the board or hit its star.
    public class LevelTests
    {
        // Level 1's board is 3 x 8 world units around the screen's centre. Its star runs along y = 0. A player who has done
        // its lesson (its PlayerPrefs key is set) plays it by free cuts.
        static GameProcess NewGame() { return GameProcess.WithPrefs("{ \"Tutorial_Slash\": 1 }"); }

        [Fact]
        public void CutsFromTheStartWinLevelOne()
        {
            using (var game = NewGame())
            {
                var loading = game.OpenLevel();
                Assert.Contains("== Canvas_Loading", loading);
                Assert.Contains("@tipsMsg \"", loading);
                var hud = game.Screen();
                Assert.DoesNotContain("Canvas_Loading", hud);
                Assert.Contains("== canvas_game", hud);
                Assert.Contains("@Hear_Num \"3\"", hud);

                // Each cut misses the star; the bar loses a piece at once.
                game.Run(GameProcess.Swipe(-2.5f, 3f, 2.5f, 3f));
                Assert.Contains("RemovedSliceBar_0", game.Screen());
                game.Run(GameProcess.Swipe(-2.5f, 1f, 2.5f, 1f));
                Assert.DoesNotContain("@Popup_Win", game.Screen());

                // 9 + 8.4 of 24 is gone: more than the 60% level 1 asks for.
                game.Run(GameProcess.Swipe(-2.5f, -1.2f, 2.5f, -1.2f));
                game.Run("wait 240");
                var won = game.Screen();
                Assert.Contains("@Popup_Win", won);
                Assert.Contains("BtnNext (click)", won);
                Assert.Contains("@Hear_Num \"3\"", won);
            }
        }

        [Fact]
        public void ASlashThroughAStarCostsASwordAndTheLastFailsTheLevel()
        {
            using (var game = NewGame())
            {
                game.OpenLevel();
                game.Run(GameProcess.Swipe(-2.5f, 0f, 2.5f, 0f));
                game.Run("wait 300");
                var hurt = game.Screen();
                Assert.Contains("@Hear_Num \"2\"", hurt);
                Assert.DoesNotContain("@Popup_Fail", hurt);

                // The stage comes back after its refresh; two more hits break the other swords.
                game.Run("wait 180");
                game.Run(GameProcess.Swipe(-2.5f, 0f, 2.5f, 0f));
                game.Run("wait 480");
                game.Run(GameProcess.Swipe(-2.5f, 0f, 2.5f, 0f));
                game.Run("wait 300");
                var failed = game.Screen();
                Assert.Contains("@Hear_Num \"0\"", failed);
                Assert.Contains("@Popup_Fail", failed);
                Assert.Contains("BtnRetry (click)", failed);
            }
        }
    }

    // The cut's rules, on the game in this process, through the game's own shape (DynamicShape), geometry (iMath) and
    // GameWrapper code: a chord splits the board in two, the side with the stars is kept, and stars on both sides refuse
    // the cut.
    public class LevelCutRuleTests : IDisposable
    {
        readonly InProcessGame game = InProcessGame.Map();
        readonly List<GameObject> m_Made = new List<GameObject>();

        public void Dispose()
        {
            game.Do(() => { foreach (var go in m_Made) UnityEngine.Object.Destroy(go); });
            game.Frames(1);
        }

        GameObject Make(string name, bool active = true)
        {
            var go = new GameObject(name);
            go.SetActive(active);
            m_Made.Add(go);
            return go;
        }

        // A 3 x 8 board (clockwise, as the levels are written) and a horizontal cut through it at height y.
        SliceInfo Cut(float y)
        {
            return game.Do(() =>
            {
                var points = new[]
                {
                    new ShapePoint(-1.5f, -4f, ShapePointType.Normal, 0), new ShapePoint(-1.5f, 4f, ShapePointType.Normal, 1),
                    new ShapePoint(1.5f, 4f, ShapePointType.Normal, 2), new ShapePoint(1.5f, -4f, ShapePointType.Normal, 3),
                };
                var shape = Make("Shape").AddComponent<DynamicShape>();
                shape.Init(points, new Material[3], new MeshCreatorSettings(0.01f, 0.99f));
                var hits = new List<IntersectionPoint>();
                shape.GetSegmentIntersectionPoints(new Vector2(-3f, y), new Vector2(3f, y), ref hits);
                Assert.Equal(2, hits.Count);
                SliceInfo info;
                Assert.True(shape.GetSlices(hits[0], hits[1], out info));
                return info;
            });
        }

        // Which parts GameWrapper would keep with stars at these points.
        (bool, bool) Decide(SliceInfo info, params Vector2[] stars)
        {
            return game.Do(() =>
            {
                // The wrapper reads the level's objects through GameController.active; an inactive one holds them here.
                var gc = Make("GameController", false).AddComponent<GameController>();
                var active = typeof(GameController).GetField("_active", BindingFlags.NonPublic | BindingFlags.Static);
                var was = active.GetValue(null);
                active.SetValue(null, gc);
                gc.starCtrl = new StarController();
                gc.flameCtrl = new FlamethrowerController();
                gc.podCtrl = new ElectricPodController();
                gc.winBladeCtrl = new WindBladeController();
                foreach (var p in stars)
                {
                    var star = Make("Star", false).AddComponent<Star>();
                    typeof(MoveableObject).GetField("_position", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(star, (Vector3)p);
                    gc.starCtrl.AddStar(star);
                }
                var args = new object[] { new List<Star>(), info.part1, info.part2, false, false };
                try
                {
                    typeof(GameWrapper).GetMethod("DecideToRemaningPart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new GameWrapper(), args);
                }
                finally { active.SetValue(null, was); }
                return ((bool)args[3], (bool)args[4]);
            });
        }

        [Fact]
        public void TheSideWithTheStarsIsKept()
        {
            // The cut splits the board in two parts that make its area; the star is in the small top part: that part
            // stays, though it is the smaller one.
            var info = Cut(3f);
            Assert.Equal(24f, iMath.ShapeArea(info.part1) + iMath.ShapeArea(info.part2), 3);
            var (keep1, keep2) = Decide(info, new Vector2(0f, 3.5f));
            Assert.True(keep1 != keep2);
            var kept = keep1 ? info.part1 : info.part2;
            Assert.True(iMath.PointInPolygon(new Vector2(0f, 3.5f), kept));
            Assert.Equal(3f, iMath.ShapeArea(kept), 3);

            // With the star below the cut, the big part stays and the top 3 of 24 is what the cut removes.
            (keep1, keep2) = Decide(info, new Vector2(0f, 0f));
            Assert.True(keep1 != keep2);
            Assert.Equal(21f, iMath.ShapeArea(keep1 ? info.part1 : info.part2), 3);
        }

        [Fact]
        public void ACutWithStarsOnBothSidesIsRefused()
        {
            var (keep1, keep2) = Decide(Cut(0f), new Vector2(0f, 2f), new Vector2(0f, -2f));
            Assert.True(keep1 && keep2);
        }

        [Fact]
        public void WithNoStarTheLargerPartIsKept()
        {
            var info = Cut(-2f);
            var (keep1, keep2) = Decide(info);
            Assert.True(keep1 != keep2);
            Assert.Equal(18f, iMath.ShapeArea(keep1 ? info.part1 : info.part2), 3);
        }
    }
}
