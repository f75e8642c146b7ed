using System;
using System.Linq;
using GameLogic;
using miraTo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The objects on the shape. From the start, level 9's laser burns a swipe and costs a sword. Then the rules the
    // objects rest on, each kind from its shipped prefab as a level builds it, in the game running in this process
    // (InProcessGame): a level holding the kind is entered as a map card does (GameLogicMgr.PlayGame) and played by the
    // host's swipes; a hazard's hit is the game's PlayerCollided event, a cut a smaller board.
    public class ObjectTests
    {
        [Fact]
        public void FromTheStartALasersFlameCostsASword()
        {
            // A player past levels 1-8 (and their lessons) skips from level 1 to level 9, whose laser at (0, -3) burns
            // upwards for the first 3 s; a swipe at y = -1 crosses the flame.
            using (var game = GameProcess.Player(8, 1001, 5))
            {
                game.OpenLevel(9);
                Assert.Contains("@Hear_Num \"3\"", game.Screen());
                game.Run("swipe 1.6 512 718.4 512 4");
                game.Run("wait 300");
                Assert.Contains("@Hear_Num \"2\"", game.Screen());
                Assert.DoesNotContain("Exception", game.Log);
            }
        }

        [Fact]
        public void OnlyStarsThatCannotBeSlicedHurtTheSwipe()
        {
            var level = Board().Star(Star.enType.Standard, 0, 0).Star(Star.enType.Score, 0, 2.5f);
            Play(level, (game, hits) =>
            {
                // Through the score star: it is sliced with the cut. Then through the standard star: a hit.
                Assert.True(Cut(game, 2.5f));
                Assert.Equal(0, hits());
                Assert.Equal(1, game.Do(() => Gc.starCtrl.stars.Count));
                game.Swipe(-2.8f, 0f, 2.8f, 0f);
                Assert.Equal(1, hits());
            });
        }

        [Fact]
        public void AnObstacleStopsTheSwipeAndACutTakesItAway()
        {
            // A staple (1.6 x 0.3) upright at (0, -2.5): y -3.3..-1.7.
            var level = Board().Star(Star.enType.Standard, 0, 2.5f);
            level.obs_normal.Add(Place(new CObs_Normal { type = ObstacleShape.enType.Staple_1, bornAngle = 90 }, 0, -2.5f));
            Play(level, (game, hits) =>
            {
                Assert.False(Cut(game, -2.5f));
                Assert.Equal(1, game.Do(() => Gc.obsCtrl.obstacles.Count));
                Assert.True(Cut(game, -1.5f));
                Assert.Equal(0, game.Do(() => Gc.obsCtrl.obstacles.Count));
                Assert.Equal(0, hits());
            });
        }

        [Fact]
        public void APodsBeamCostsASword()
        {
            var level = Board().Star(Star.enType.Standard, 0, 3f);
            level.electricPods.Add(Place(new CElectricPods { podID = 1, connectId = 2, delayStar = 1, onDuration = 2, offDuration = 2, isLoop = true }, -2, 0));
            level.electricPods.Add(Place(new CElectricPods { podID = 2 }, 2, 0));
            Play(level, (game, hits) =>
            {
                Assert.True(game.Do(() => Gc.podCtrl.electricPods[0].isElectricityOn));
                game.Swipe(-1f, -4.5f, -1f, 4.5f);
                Assert.Equal(1, hits());
                Assert.Equal(3, game.Do(() => Gc.swordCount));
                game.Frames(300);
                Assert.Equal(2, game.Do(() => Gc.swordCount));
            });
        }

        [Fact]
        public void ADeathRingBurnsTheSwipe()
        {
            var level = Board().Star(Star.enType.Standard, 0, 3f);
            level.deathRings.Add(Place(new CBoomerang { type = DeathRing.enType.e1, moveSpeed = 0.5f, moveAngleType = MoveAngleType.Fixed, moveAngle = 0 }, 0, -1));
            Play(level, (game, hits) =>
            {
                var ring = game.Do(() => Gc.ringCtrl.deathRings[0].position);
                Assert.NotEqual(0f, ring.x);
                game.Swipe(-2.8f, ring.y, 2.8f, ring.y);
                Assert.Equal(1, hits());
            });
        }

        [Fact]
        public void ADoomStarBurstsIntoThreeStarsAfterItsBeeping()
        {
            Play(Board().Star(Star.enType.Doom, 0, 0), (game, hits) =>
            {
                Assert.IsType<DoomStar>(game.Do(() => Gc.starCtrl.stars.Single()));
                Assert.True(game.Until(() => Gc.starCtrl.stars.Count != 1, 12));
                Assert.Equal(3, game.Do(() => Gc.starCtrl.stars.Count(s => s.type == Star.enType.DoomChild)));
                Assert.Equal(3, game.Do(() => Gc.starCtrl.stars.Select(s => s.velocity.normalized).Distinct().Count()));
            });
        }

        // The bosses below idle 1 s (unless told) and warn 1 s, then use their skill, which takes effect once the boss
        // has slowed to a stop (1 s); each effect is looked for within a few seconds of when it is due.
        [Fact]
        public void TheDoomBossGivesWayToTwoStars()
        {
            Play(Board().Boss(new CDoomStar { childCfg = Moving(new CStar { type = Star.enType.Standard }) }, enBossType.Doom), (game, hits) =>
            {
                game.Frames(90);
                Assert.IsType<DoomBoss>(game.Do(() => Gc.starCtrl.stars.Single()));
                Assert.True(game.Until(() => Gc.starCtrl.stars.Count != 1, 4));
                Assert.Equal(new[] { Star.enType.Standard, Star.enType.Standard }, game.Do(() => Gc.starCtrl.stars.Select(s => s.type).ToArray()));
            });
        }

        [Fact]
        public void TheBreedBossBreedsAStarThatDiesAfterItsLifetime()
        {
            Play(Board().Boss(new CBreedStar { childLifetime = 2, childCfg = Moving(new CStar { type = Star.enType.Fast }) }, enBossType.Breed, idle: 2), (game, hits) =>
            {
                Assert.True(game.Until(() => Gc.starCtrl.stars.Count == 2, 6));
                Assert.Equal(new[] { Star.enType.Boss, Star.enType.Fast }, game.Do(() => Gc.starCtrl.stars.Select(s => s.type).ToArray()));
                Assert.True(game.Until(() => Gc.starCtrl.stars.Count == 1, 3));
                Assert.IsType<BreedBoss>(game.Do(() => Gc.starCtrl.stars.Single()));
            });
        }

        [Fact]
        public void TheExpandBossGrowsDuringItsSkillAndShrinksAfter()
        {
            Play(Board().Boss(new CExpandStar { scale = 1.6f }, enBossType.Expand, idle: 2, skill: 2), (game, hits) =>
            {
                var boss = game.Do(() => Gc.starCtrl.stars[0]);
                Assert.True(game.Until(() => Mathf.Abs(boss.transform.localScale.x - 1.6f) < 0.001f, 7));
                Assert.True(game.Until(() => Mathf.Abs(boss.transform.localScale.x - 1f) < 0.001f, 4));
            });
        }

        [Fact]
        public void TheAccelerateBossSpeedsUpDuringItsSkill()
        {
            Play(Board().Boss(new CAccelerateStar { speedScale = 2 }, enBossType.Accelerate, idle: 2, skill: 2), (game, hits) =>
            {
                var boss = game.Do(() => Gc.starCtrl.stars[0]);
                Assert.True(game.Until(() => Mathf.Abs(boss.velocity.magnitude - 2f) < 0.01f, 7));
                Assert.True(game.Until(() => Mathf.Abs(boss.velocity.magnitude - 1f) < 0.01f, 4));
            });
        }

        [Fact]
        public void TheGhostBossFadesDuringItsSkill()
        {
            Play(Board().Boss(new CGhostStar { flashFrequency = 1 }, enBossType.Ghost, idle: 2, skill: 3), (game, hits) =>
            {
                var icon = game.Do(() => Gc.starCtrl.stars[0].transform.Find("Root/Icon").GetComponent<MeshRenderer>().material);
                Assert.True(game.Until(() => icon.GetColor("_Color").a < 0.01f, 7));
                Assert.True(game.Until(() => icon.GetColor("_Color").a > 0.99f, 4));
            });
        }

        [Fact]
        public void TheSmokeBossLetsOutSmokeForAWhile()
        {
            Play(Board().Boss(new CSmokeStar(), enBossType.Smoke, idle: 4), (game, hits) =>
            {
                Func<int> smoke = () => Gc.boundaryShape.fxContainer.Cast<Transform>().Count(t => t.name == "yanwu(Clone)");
                Assert.True(game.Until(() => smoke() == 1, 8));
                Assert.True(game.Until(() => smoke() == 0, 6));
            });
        }

        // ---- playing a level in this process ----

        static GameController Gc { get { return GameController.active; } }

        // A swipe across the board at height y; true when it cut the board.
        static bool Cut(InProcessGame game, float y)
        {
            float area = game.Do(() => Gc.boundaryShape.currentArea);
            game.Swipe(-2.8f, y, 2.8f, y);
            return game.Do(() => Gc.boundaryShape.currentArea) < area - 0.01f;
        }

        // Enters the level from the map and counts the hazard hits while the check runs.
        static void Play(CLevelItem level, Action<InProcessGame, Func<int>> check)
        {
            var game = InProcessGame.Map();
            int hits = 0;
            Action onHit = () => hits++;
            game.Do(() => EventManager.OnPlayerCollided += onHit);
            try
            {
                game.Enter(level);
                check(game, () => hits);
            }
            finally { game.Do(() => EventManager.OnPlayerCollided -= onHit); }
        }

        // A 5 x 8 board (clockwise, as the levels are written), as level 900 of chapter 1.
        static CLevelItem Board()
        {
            var level = new CLevelItem { levelID = 900, chapterID = 1, PassPercent = 0.3f };
            foreach (var p in new[] { new Vector2(-2.5f, -4f), new Vector2(-2.5f, 4f), new Vector2(2.5f, 4f), new Vector2(2.5f, -4f) })
                level.points.Add(new LevelShapePointData(p, ShapePointType.Normal));
            return level;
        }

        static T Place<T>(T o, float x, float y) where T : CShapeObject
        {
            o.bornPosition = new Vector2(x, y);
            o.rotateType = MoveableRotateType.None;
            return o;
        }

        static T Moving<T>(T o) where T : CShapeObject
        {
            o.moveSpeed = 1f;
            o.moveAngleType = MoveAngleType.Random;
            return o;
        }
    }

    static class ObjectLevels
    {
        // A star that stays where it is put, except a Doom star, which roams.
        public static CLevelItem Star(this CLevelItem level, Star.enType type, float x, float y)
        {
            level.stars.Add(new CStar { type = type, bornPosition = new Vector2(x, y), moveSpeed = type == global::Star.enType.Doom ? 1f : 0f, moveAngleType = MoveAngleType.Random });
            return level;
        }

        public static CLevelItem Boss<B>(this CLevelItem level, B boss, enBossType bossType, float idle = 1, float skill = 1) where B : CSkillStar
        {
            boss.type = global::Star.enType.Boss;
            boss.bossType = bossType;
            boss.idleTime = idle;
            boss.warnTime = 1;
            boss.skillTime = skill;
            boss.moveSpeed = 1;
            boss.moveAngleType = MoveAngleType.Random;
            if (boss is CDoomStar) level.doomBoss.Add(boss as CDoomStar);
            if (boss is CBreedStar) level.breedBoss.Add(boss as CBreedStar);
            if (boss is CExpandStar) level.expandBoss.Add(boss as CExpandStar);
            if (boss is CAccelerateStar) level.accelBoss.Add(boss as CAccelerateStar);
            if (boss is CGhostStar) level.ghostBoss.Add(boss as CGhostStar);
            if (boss is CSmokeStar) level.smokeBoss.Add(boss as CSmokeStar);
            return level;
        }
    }
}
