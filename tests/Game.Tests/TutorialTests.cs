using System;
using System.Collections.Generic;
using System.Reflection;
using GameCore;
using GameLogic;
using miraTo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Level 1's lesson from the game's start, as a new player meets it: a dialog, two guided cuts where only the guided
    // cut counts, then the pointer at the slice bar; once done it does not come back.
    public class TutorialTests
    {
        [Fact]
        public void LevelOneTeachesTheGuidedCutOnceForANewPlayer()
        {
            string data;
            using (var game = new GameProcess())
            {
                data = game.DataDir;
                game.OpenLevel();
                var dialog = game.Screen();
                Assert.Contains("== Canvas_Tutorial", dialog);
                Assert.Contains("@FadeMask (click)", dialog);
                Assert.Contains("@txtDialogMsgUp \"Swipe across the wood to cut a piece off. Follow the hand!\"", dialog);

                // Escape is swallowed while the mask shows: no pause popup.
                game.Run("key Escape");
                var still = game.Screen();
                Assert.Contains("@txtDialogMsgUp", still);
                Assert.DoesNotContain("@Popup_Pause", still);

                game.Run("click @FadeMask");
                game.Run("wait 60");
                var guided = game.Screen();
                Assert.Contains("Tutorial_Hand_Big(Clone)", guided);
                Assert.DoesNotContain("@Dialog", guided);

                // A cut off the guide is refused; the guided one (-1.5,-3)-(1.5,-2.25), swiped past the edges, is taken.
                game.Run(GameProcess.Swipe(-2.5f, -1f, 2.5f, -1f));
                var refused = game.Screen();
                Assert.DoesNotContain("RemovedSliceBar", refused);
                Assert.Contains("Tutorial_Hand_Big(Clone)", refused);
                game.Run(GameProcess.Swipe(-2.5f, -3.25f, 2.5f, -2f));
                Assert.Contains("RemovedSliceBar_0", game.Screen());

                // The second guided cut (-1.5,2.25)-(1.5,3), then the wait, then the pointer at the slice bar.
                game.Run("wait 60");
                game.Run(GameProcess.Swipe(-2.5f, 2f, 2.5f, 3.25f));
                game.Run("wait 120");
                var pointer = game.Screen();
                Assert.Contains("@txtDialogMsgUp \"This bar shows how much wood is left. Cut it down to win!\"", pointer);
                Assert.Contains("@HintMaskImg", pointer);
                Assert.Contains("@Arrow_Up", pointer);
                Assert.Contains("Mask (click)", pointer);
                Assert.DoesNotContain("Tutorial_Hand_Big(Clone)", pointer);

                game.Run("click Mask");
                game.Run("wait 60");
                var done = game.Screen();
                Assert.DoesNotContain("Mask (click)", done);
                Assert.DoesNotContain("@Dialog", done);
                Assert.DoesNotContain("[Exception]", game.Log);
            }

            // After a restart the lesson is not offered again.
            using (var again = new GameProcess(dataDir: data))
            {
                again.OpenLevel();
                var level = again.Screen();
                Assert.Contains("== canvas_game", level);
                Assert.DoesNotContain("== Canvas_Tutorial", level);
            }
        }
    }

    // The rules under the lessons, on the game's own classes in this process.
    public class TutorialRuleTests : IDisposable
    {
        readonly InProcessGame game = InProcessGame.Map();
        readonly List<GameObject> m_Made = new List<GameObject>();

        public void Dispose()
        {
            game.Do(() => { foreach (var go in m_Made) UnityEngine.Object.Destroy(go); });
            game.Frames(1);
        }

        // Where a swipe from (x1,y1) to (x2,y2) crosses the edges of level 1's 3 x 8 board (clockwise, as the levels are written).
        List<IntersectionPoint> Crossings(float x1, float y1, float x2, float y2)
        {
            var points = new[]
            {
                new ShapePoint(-1.5f, -4f, ShapePointType.Normal, 0), new ShapePoint(-1.5f, 4f, ShapePointType.Normal, 1),
                new ShapePoint(1.5f, 4f, ShapePointType.Normal, 2), new ShapePoint(1.5f, -4f, ShapePointType.Normal, 3),
            };
            var hits = new List<IntersectionPoint>();
            game.Do(() =>
            {
                var go = new GameObject("Shape");
                m_Made.Add(go);
                var shape = go.AddComponent<DynamicShape>();
                shape.Init(points, new Material[3], new MeshCreatorSettings(0.01f, 0.99f));
                shape.GetSegmentIntersectionPoints(new Vector2(x1, y1), new Vector2(x2, y2), ref hits);
            });
            Assert.Equal(2, hits.Count);
            return hits;
        }

        static IntersectionPoint P(float x, float y) { return new IntersectionPoint(x, y, x, y, ShapePointType.Normal, 0); }

        [Fact]
        public void OnlyACutAlongTheGuideCounts()
        {
            var guide = new TutorialSlashAction(new Vector2(-1.5f, -3f), new Vector2(1.5f, -2.25f), 1f);

            // Along the guide, past the board's edges, in either direction.
            var along = Crossings(-2.5f, -3.25f, 2.5f, -2f);
            Assert.True(guide.IsCorrectSlice(along[0], along[1]));
            var back = Crossings(2.5f, -1.75f, -2.5f, -3.5f);
            Assert.True(guide.IsCorrectSlice(back[0], back[1]));

            // Across the middle, or along the other guided cut of the lesson: refused.
            var middle = Crossings(-2.5f, -1f, 2.5f, -1f);
            Assert.False(guide.IsCorrectSlice(middle[0], middle[1]));
            var other = Crossings(-2.5f, 2f, 2.5f, 3.25f);
            Assert.False(guide.IsCorrectSlice(other[0], other[1]));

            // The tolerance is a square box per end: 1 off on both axes passes, just over 1 on one axis fails.
            Assert.True(guide.IsCorrectSlice(P(-0.5f, -2f), P(0.5f, -1.25f)));
            Assert.False(guide.IsCorrectSlice(P(-1.5f, -4.01f), P(1.5f, -2.25f)));

            // The lesson asks its current step; with no step, or no lesson, every cut counts.
            var lesson = new TutorialData();
            Assert.True(lesson.IsCorrectSlice(middle[0], middle[1]));
            lesson.curAction = guide;
            Assert.False(lesson.IsCorrectSlice(middle[0], middle[1]));
            Assert.True(lesson.IsCorrectSlice(along[0], along[1]));
            Assert.True(game.Do(() => CSingleton<TutorialMgr>.Instance.IsCorrectSlice(middle[0], middle[1])));
        }

        [Fact]
        public void ALessonIsShownOnceAndComesBackOnlyIfLeftUnfinished()
        {
            game.Do(() =>
            {
                var activeField = typeof(GameController).GetField("_active", BindingFlags.NonPublic | BindingFlags.Static);
                var was = activeField.GetValue(null);
                var go = new GameObject("GameController");
                go.SetActive(false);
                m_Made.Add(go);
                var gc = go.AddComponent<GameController>();
                gc.levelData = new CLevelItem { levelID = 1 };
                activeField.SetValue(null, gc);

                var mgr = CSingleton<TutorialMgr>.Instance;
                var queue = (Queue<TutorialData>)typeof(TutorialMgr).GetField("tutorials", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mgr);
                var gameReady = typeof(TutorialMgr).GetMethod("OnGameReady", BindingFlags.NonPublic | BindingFlags.Instance);
                int before = queue.Count;
                try
                {
                    // Level 1 is ready: its lesson is queued.
                    gameReady.Invoke(mgr, null);
                    Assert.Equal(before + 1, queue.Count);
                    var lesson = Last(queue);

                    // Left midway (the game exits): the key stays unset, so the next start of level 1 offers it again.
                    lesson.Abort();
                    Assert.False(PlayerPrefs.HasKey("Tutorial_Slash"));
                    gameReady.Invoke(mgr, null);
                    Assert.Equal(before + 2, queue.Count);
                    lesson = Last(queue);

                    // Finished (no step left): the key is set, and level 1 queues no lesson any more.
                    lesson.actions.Clear();
                    Assert.False(lesson.OnUpdate());
                    lesson.OnExit();
                    Assert.Equal(1, PlayerPrefs.GetInt("Tutorial_Slash"));
                    gameReady.Invoke(mgr, null);
                    Assert.Equal(before + 2, queue.Count);

                    // Another level queues nothing.
                    gc.levelData = new CLevelItem { levelID = 2 };
                    PlayerPrefs.DeleteKey("Tutorial_Slash");
                    gameReady.Invoke(mgr, null);
                    Assert.Equal(before + 2, queue.Count);

                    // Left while a lesson still waits in the queue: the exit drops it, so it does not come up in a later game.
                    gc.levelData = new CLevelItem { levelID = 1 };
                    gameReady.Invoke(mgr, null);
                    Assert.Equal(before + 3, queue.Count);
                    typeof(TutorialMgr).GetMethod("OnGameExit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mgr, null);
                    Assert.Empty(queue);
                }
                finally
                {
                    // Put the manager back as it was.
                    var kept = new List<TutorialData>(queue);
                    queue.Clear();
                    for (int i = 0; i < before && i < kept.Count; i++) queue.Enqueue(kept[i]);
                    activeField.SetValue(null, was);
                }
            });
        }

        static TutorialData Last(Queue<TutorialData> queue)
        {
            TutorialData last = null;
            foreach (var t in queue) last = t;
            return last;
        }
    }
}
