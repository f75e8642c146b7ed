using System;
using System.Collections.Generic;
using UnityEngine;
using miraTo;
using T = Star.enType;
using Obs = ObstacleShape.enType;
using Ring = DeathRing.enType;

// The levels: 3 chapters of 10, in world units around the board's centre (the board is at most
// 5 wide and 8 high, x in -2.5..2.5, y in -4..4; the tutorial's guided cuts are in these units).
// Outlines run clockwise: the inside of the board lies to the right of each edge, which is how
// iMath pushes stars back inside.
static class Levels
{
    public static List<CLevelItem> All()
    {
        return new List<CLevelItem>
        {
            // Chapter 1
            // 1: tutorial, guided cuts (-1.5,-3)-(1.5,-2.25) and (-1.5,2.25)-(1.5,3); the star runs along y = 0.
            Lv(1, 0.4f, 1, Rect(3, 8)).S(T.Standard, 0, 0, 1f, 0),
            Lv(1, 0.35f, 2, Rect(4, 6)).S(T.Standard, 0, 0),
            Lv(1, 0.3f, 1, Ngon(6, 2.4f, 3.6f)).S(T.Standard, -0.8f, 0.5f).S(T.Standard, 0.8f, -0.5f),
            // 4: tutorial, the score star sits still on the guided cut (0.17,-4)-(2.5,-2.85).
            Lv(1, 0.3f, 2, Rect(5, 8)).S(T.Score, 1.6f, -3.294f, 0).S(T.Standard, 0, 1.5f, 1.2f, 0),
            Lv(1, 0.3f, 1, Ngon(4, 2.5f, 4f)).S(T.Fast, 0, 1).S(T.Standard, 0, -1),
            Lv(1, 0.3f, 2, Ngon(8, 2.5f, 3.8f, 67.5f)).S(T.Big, 0, 0.5f).S(T.Standard, 0, -1.5f),
            Lv(1, 0.3f, 3, Rect(5, 7)).Obstacle(Obs.Pushpin, 0, 0, 0, 30).S(T.Standard, -1.2f, 1.5f).S(T.Standard, 1.2f, -1.5f),
            Lv(1, 0.3f, 1, StarShape(5, 2.5f, 3.8f, 0.55f)).S(T.Ghost, 0, 0.3f).S(T.Standard, 0, -0.6f),
            Lv(1, 0.3f, 4, Rect(5, 8)).Laser(0, -3, 0).S(T.Standard, -1, 2).S(T.Score, 1, 2),
            Lv(1, 0.3f, 5, Ngon(8, 2.5f, 3.8f, 67.5f)).Boss(enBossType.Doom, 0, 1).S(T.Score, 0, -2),
            // Chapter 2
            Lv(2, 0.3f, 4, Rect(5, 8)).Pods(-2, 0, 2, 0).S(T.Standard, 0, 2).S(T.Standard, 0, -2),
            Lv(2, 0.3f, 3, Ngon(6, 2.4f, 3.6f)).DeathRing(Ring.e1, 0, 2).S(T.Standard, 0, -1),
            // 13: tutorial, the TimeScale star sits still on the guided cut (-2.5,-3.2)-(2.5,-3.2).
            Lv(2, 0.3f, 2, Rect(5, 8)).S(T.TimeScale, 0, -3.2f, 0).S(T.Standard, 0, 1, 1.2f, 0),
            // 14: the bomb star sits still at (0,-3).
            Lv(2, 0.3f, 5, Ngon(8, 2.5f, 3.8f, 67.5f)).Boss(enBossType.Breed, 0, 1).S(T.Bomb, 0, -3, 0),
            Lv(2, 0.3f, 3, Plus(5, 8, 2.4f)).S(T.Doom, 0, 0).S(T.Shield, 0, 2.5f).Obstacle(Obs.Staple_1, 0, -2.5f, 90),
            Lv(2, 0.3f, 5, Rect(5, 8)).Boss(enBossType.Expand, 0, 1).S(T.Score, 0, -2),
            Lv(2, 0.3f, 1, StarShape(6, 2.5f, 3.8f, 0.6f)).S(T.Fast, 0, 0).S(T.Standard, 0, 1),
            Lv(2, 0.3f, 5, Ngon(6, 2.4f, 3.6f)).Boss(enBossType.Accelerate, 0, 1).Laser(0, -2.5f, 0),
            Lv(2, 0.3f, 4, Rect(5, 8)).Pods(-2, 2.5f, 2, 2.5f).DeathRing(Ring.e2, 0, -2).S(T.Standard, -1, 0).S(T.Fast, 1, 0),
            Lv(2, 0.3f, 5, Ngon(8, 2.5f, 3.8f, 67.5f)).Boss(enBossType.Ghost, 0, 1).S(T.Ghost, 0, -2),
            // Chapter 3
            Lv(3, 0.3f, 5, Rect(5, 8)).Boss(enBossType.Smoke, 0, 1).S(T.Standard, 0, -2),
            Lv(3, 0.3f, 4, Rect(5, 8)).Laser(-1.5f, -3, 20).Laser(1.5f, 3, 180, 20).S(T.Big, 0, 0),
            Lv(3, 0.3f, 3, Plus(5, 8, 2.4f)).Obstacle(Obs.Staple_1, 0, 2.5f, 90).Obstacle(Obs.Pushpin, -1.8f, 0, 0, 45).S(T.Fast, 0, -1).S(T.Fast, 1.5f, 0),
            Lv(3, 0.3f, 4, Ngon(8, 2.5f, 3.8f, 67.5f)).DeathRing(Ring.e2, -1, 2).DeathRing(Ring.e3, 1, -2).S(T.Standard, 0, 0),
            Lv(3, 0.3f, 4, Rect(5, 8)).Pods(-2, -1, 2, -1).S(T.Score, 0, 2).S(T.Bomb, 0, -3).S(T.Standard, 0, 1),
            Lv(3, 0.3f, 5, Ngon(6, 2.4f, 3.6f)).Boss(enBossType.Doom, 0, 1).Obstacle(Obs.Staple_1, 0, -2, 0),
            // 27: tutorial, a power slash along the guided cut (-1.8,2)-(1.8,2); the star runs along y = -1.
            Lv(3, 0.3f, 1, Rect(3.6f, 7.6f)).S(T.Standard, 0, -1, 1.2f, 0),
            Lv(3, 0.3f, 5, Rect(5, 8)).Boss(enBossType.Breed, 0, 1.5f).Obstacle(Obs.Pushpin, -1.5f, -2).Obstacle(Obs.Pushpin, 1.5f, -2),
            Lv(3, 0.3f, 5, Ngon(8, 2.5f, 3.8f, 67.5f)).Boss(enBossType.Accelerate, -1, 1.5f).Boss(enBossType.Ghost, 1, -1.5f),
            Lv(3, 0.25f, 5, Rect(5, 8)).Boss(enBossType.Smoke, 0, 2).Boss(enBossType.Expand, 0, -1.5f).Pods(-2, 0.3f, 2, 0.3f).Laser(-1.8f, -3.3f, -30),
        };
    }

    // ---- outline templates ----

    static Vector2[] Rect(float w, float h)
    {
        return new[] { new Vector2(-w / 2, -h / 2), new Vector2(-w / 2, h / 2), new Vector2(w / 2, h / 2), new Vector2(w / 2, -h / 2) };
    }

    // n corners on an ellipse rx x ry, the first at angle a0 (degrees), going clockwise.
    static Vector2[] Ngon(int n, float rx, float ry, float a0 = 90)
    {
        var pts = new Vector2[n];
        for (int i = 0; i < n; i++)
        {
            float a = (a0 - i * 360f / n) * Mathf.Deg2Rad;
            pts[i] = new Vector2(rx * Mathf.Cos(a), ry * Mathf.Sin(a));
        }
        return pts;
    }

    // n tips on an ellipse rx x ry, with notches at inner times the tips' radius.
    static Vector2[] StarShape(int n, float rx, float ry, float inner)
    {
        var tips = Ngon(2 * n, rx, ry);
        for (int i = 1; i < tips.Length; i += 2) tips[i] *= inner;
        return tips;
    }

    // A plus sign w x h whose arms are arm wide.
    static Vector2[] Plus(float w, float h, float arm)
    {
        float a = arm / 2, x = w / 2, y = h / 2;
        return new[]
        {
            new Vector2(-a, -y), new Vector2(-a, -a), new Vector2(-x, -a), new Vector2(-x, a), new Vector2(-a, a), new Vector2(-a, y),
            new Vector2(a, y), new Vector2(a, a), new Vector2(x, a), new Vector2(x, -a), new Vector2(a, -a), new Vector2(a, -y),
        };
    }

    // ---- level and object builders ----

    static CLevelItem Lv(int chapter, float passPercent, int guideID, Vector2[] outline)
    {
        var lv = new CLevelItem { chapterID = chapter, PassPercent = passPercent, guideID = guideID };
        foreach (var p in outline) lv.points.Add(new LevelShapePointData(p, ShapePointType.Normal));
        return lv;
    }

    static readonly Dictionary<T, float> speeds = new Dictionary<T, float>
    {
        { T.Standard, 1.5f }, { T.Fast, 3f }, { T.Big, 1f }, { T.Ghost, 1.5f }, { T.Doom, 1.2f },
        { T.Score, 1f }, { T.TimeScale, 1f }, { T.Bomb, 1f }, { T.Shield, 1f }, { T.Boss, 1f },
    };

    // Places an object: a negative angle means a random start direction, otherwise that fixed angle (degrees, 0 = +x).
    static O Place<O>(O o, string name, float x, float y, float speed, float angle, MoveableRotateType rotate, float spin) where O : CShapeObject
    {
        o.name = name;
        o.bornPosition = new Vector2(x, y);
        o.moveAngleType = angle < 0 ? MoveAngleType.Random : MoveAngleType.Fixed;
        o.moveAngle = angle < 0 ? 0 : angle;
        o.rotateType = rotate;
        o.rotateSpeed = spin;
        o.moveSpeed = speed;
        return o;
    }

    static CStar NewStar(T type, float x, float y, float speed = -1, float angle = -1)
    {
        var s = Place(new CStar { type = type }, "star_" + type, x, y, speed < 0 ? speeds[type] : speed, angle, MoveableRotateType.CW, 180);
        return s;
    }

    static CLevelItem S(this CLevelItem lv, T type, float x, float y, float speed = -1, float angle = -1)
    {
        lv.stars.Add(NewStar(type, x, y, speed, angle));
        return lv;
    }

    static CLevelItem Obstacle(this CLevelItem lv, Obs type, float x, float y, float angle = 0, float spin = 0)
    {
        lv.obs_normal.Add(Place(new CObs_Normal { type = type }, "obs_" + type, x, y, 0, 0, spin > 0 ? MoveableRotateType.CW : MoveableRotateType.None, spin));
        lv.obs_normal[lv.obs_normal.Count - 1].bornAngle = angle;
        return lv;
    }

    // A flamethrower at (x,y) whose flame points along angle (degrees, 0 = up), on 2 s and off 2 s after a 1 s delay.
    static CLevelItem Laser(this CLevelItem lv, float x, float y, float angle, float spin = 0)
    {
        var l = Place(new CLaser { width = 0.4f, length = 2.5f, delayStar = 1, onDuration = 2, offDuration = 2, isLoop = true, delayLoop = 0 },
            "laser", x, y, 0, 0, spin > 0 ? MoveableRotateType.CW : MoveableRotateType.None, spin);
        l.bornAngle = angle;
        lv.lasers.Add(l);
        return lv;
    }

    // Two pods joined by a beam (the first connects to the second), on 2 s and off 2 s after a 1 s delay.
    static CLevelItem Pods(this CLevelItem lv, float x1, float y1, float x2, float y2)
    {
        int id = lv.electricPods.Count + 1;
        lv.electricPods.Add(Pod(id, id + 1, x1, y1));
        lv.electricPods.Add(Pod(id + 1, 0, x2, y2));
        return lv;
    }

    static CElectricPods Pod(int podID, int connectId, float x, float y)
    {
        return Place(new CElectricPods { podID = podID, connectId = connectId, delayStar = 1, onDuration = 2, offDuration = 2, isLoop = true, delayLoop = 0 },
            "pod" + podID, x, y, 0, 0, MoveableRotateType.None, 0);
    }

    static CLevelItem DeathRing(this CLevelItem lv, Ring type, float x, float y)
    {
        lv.deathRings.Add(Place(new CBoomerang { type = type }, "ring_" + type, x, y, 1.5f, -1, MoveableRotateType.CW, 360));
        return lv;
    }

    // A boss: idle, warn, skill cycle in whole seconds, plus its own setting.
    static CLevelItem Boss(this CLevelItem lv, enBossType boss, float x, float y)
    {
        switch (boss)
        {
            case enBossType.Doom: lv.doomBoss.Add(Skill(new CDoomStar { childCfg = NewStar(T.Standard, 0, 0) }, boss, x, y, 5, 2, 1)); break;
            case enBossType.Breed: lv.breedBoss.Add(Skill(new CBreedStar { childLifetime = 6, childCfg = NewStar(T.Fast, 0, 0) }, boss, x, y, 4, 2, 1)); break;
            case enBossType.Expand: lv.expandBoss.Add(Skill(new CExpandStar { scale = 1.6f }, boss, x, y, 4, 2, 4)); break;
            case enBossType.Accelerate: lv.accelBoss.Add(Skill(new CAccelerateStar { speedScale = 2 }, boss, x, y, 4, 2, 3)); break;
            case enBossType.Ghost: lv.ghostBoss.Add(Skill(new CGhostStar { flashFrequency = 1f }, boss, x, y, 4, 2, 4)); break;
            case enBossType.Smoke: lv.smokeBoss.Add(Skill(new CSmokeStar(), boss, x, y, 5, 2, 5)); break;
            default: throw new ArgumentException("boss " + boss);
        }
        return lv;
    }

    static B Skill<B>(B b, enBossType boss, float x, float y, float idle, float warn, float skill) where B : CSkillStar
    {
        Place(b, "boss_" + boss, x, y, speeds[T.Boss], -1, MoveableRotateType.CW, 90);
        b.type = T.Boss;
        b.bossType = boss;
        b.idleTime = idle;
        b.warnTime = warn;
        b.skillTime = skill;
        return b;
    }
}
