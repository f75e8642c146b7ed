/*
 * Manages flamethrowers built from laser-shaped level data. Each entry spawns from one prefab with
 * a flame width and length, then gets a flame timing made of a start delay, on and off durations,
 * and looping. RemoveFlamethrower and the private clear-all destroy objects, while DetachObject
 * only removes one from the list. CheckFlamethrowerCollidesSegment blocks a slice that hits a
 * bound flamethrower's body, and CheckFlamethrowerFlameCollidesSegment damages the player when a
 * slice crosses a flame, optionally only for unbinded ones. Both stop at the first hit in list
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using miraTo;
using GameLogic;
using GameCore;

public class FlamethrowerController : IController
{
    /// <summary>
    /// The flamethrowers property exposes this same list instance.
    /// </summary>
    private List<Flamethrower> _flamethrowers = new List<Flamethrower>();
    public List<Flamethrower> flamethrowers { get { return _flamethrowers; } }

    #region Interface implementation
    public void Reset()
    {
    }

    public void DetachAll()
    {
        // Every pass reads index 0, so the loop ends only once each Detach shrinks this list.
        for (int i = 0; i < _flamethrowers.Count; i++)
        {
            var obstacle = _flamethrowers[i];
            obstacle.Detach();
            i--;
        }
    }

    public void LateUpdate()
    {
    }
    #endregion

    #region Methods

    public void SetFlamethrowers(List<CLaser> data)
    {
        // Null data keeps the current flamethrowers; an empty list clears them.
        if (data == null)
            return;
        if (_flamethrowers.Count > 0)
        {
            RemoveAllFlamethrowers();
        }

        foreach (var d in data)
        {
            // The speeds come from the same entry but are passed separately, so other callers of
            // the data overload can supply their own.
            AddFlamethrower(d, d.rotateSpeed, d.moveSpeed);
        }
    }

    /// <summary>
    /// Spawns a new Flamethrower and returns, if the prafab could not be found or loaded, then return null
    /// </summary>
    /// <returns>The Flamethrower; otherwise null.</returns>
    public Flamethrower AddFlamethrower(CLaser data, float rotateSpeed, float moveSpeed)
    {
        // Width and length set the flame's size; unbinded goes to Init and later filters both
        // segment tests.
        var flamethrower = AddFlamethrower(data.bornPosition, data.bornAngle, data.GetMoveAngle(), data.rotateType, rotateSpeed, moveSpeed, data.pathData, data.unbinded, data.width, data.length);
        // Called only when a flamethrower was spawned.
        if (flamethrower != null)
            flamethrower.SetFlame(data.delayStar, data.onDuration, data.offDuration, data.isLoop, data.delayLoop);
        return flamethrower;
    }

    /// <summary>
    /// Spawns a new Flamethrower and returns, if the prafab could not be found or loaded, then return null
    /// </summary>
    /// <returns>The Flamethrower; otherwise null.</returns>
    public Flamethrower AddFlamethrower(Vector2 bornPosition, float bornAngle, float moveAngle,
            MoveableRotateType rotateType, float rotateSpeed, float moveSpeed,
            PathData pathData, bool unbinded, float flameWidth, float flameLength)
    {
        var flamethrowerPrefab = GameLogicMgr.Instance.res.GetPrefab("Flamethrower");
        if (flamethrowerPrefab == null)
            return null;

        var go = GameObject.Instantiate(flamethrowerPrefab) as GameObject;

        var flamethrower = go.GetComponent<Flamethrower>();

        var boundaryShape = GameController.active.boundaryShape;

        // Init receives the geometry and movement only; flame timing is set afterwards by the data
        // overload.
        flamethrower.Init(GameController.active, boundaryShape, boundaryShape.othersContainer, bornPosition, bornAngle, moveAngle,
            rotateType, rotateSpeed, moveSpeed, pathData, unbinded, flameWidth, flameLength);

        if(GameController.active.isDebugMode) 
        {
            flamethrower.isDebugMode = true;
        }

        _flamethrowers.Add(flamethrower);
        
        // The name uses the count after adding, so names can repeat after removals.
        go.name = "Flamethrower " + _flamethrowers.Count; ;

        return flamethrower;
    }

    public void RemoveFlamethrower(Flamethrower flamethrower)
    {
        // Destroyed or null objects are skipped, but the list entry is removed regardless.
        if (flamethrower != null && flamethrower.gameObject)
        {
            flamethrower.Destroy();
        }

        _flamethrowers.Remove(flamethrower);
    }

    void RemoveAllFlamethrowers()
    {
        if (_flamethrowers.Count == 0)
            return;

        foreach (var flamethrower in _flamethrowers)
        {
            flamethrower.Destroy();
        }
        _flamethrowers.Clear();
    }

    /// <summary>
    /// The body test skips unbinded flamethrowers entirely, so a slice passes over them; a hit on a
    /// bound body plays the iron block.
    /// </summary>
    public bool CheckFlamethrowerCollidesSegment(Vector2 point1, Vector2 point2)
    {
        foreach (var flamethrower in _flamethrowers)
        {
            Vector2 intersectionPoint;
            if (!flamethrower.unbinded && flamethrower.GetSegmentIntersectionPoint(point1, point2, out intersectionPoint))
            {
                // The angle is in degrees, minus 90. For example, a slice heading straight down
                // from point1 gives atan2 of -90, so the result is -180.
                GameHelper.Game.SliceCollidedWithIron(intersectionPoint,
                Mathf.Atan2(intersectionPoint.y - point1.y, intersectionPoint.x - point1.x) * 180 / Mathf.PI - 90f);
                GameController.active.levelStats.CollidedWithObject("Flamethrower", 1);
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// With onlyUnbinded true, only unbinded flamethrowers are tested. Whether a flame counts as
    /// hit at a given moment is decided by IsFlameCollideWithSegment.
    /// </summary>
    public bool CheckFlamethrowerFlameCollidesSegment(Vector2 point1, Vector2 point2, bool onlyUnbinded = false)
    {
        foreach (var flamer in _flamethrowers)
        {
            if (!onlyUnbinded || flamer.unbinded)
            {
                Vector3 collidePoint;
                if (flamer.IsFlameCollideWithSegment(point1, point2, out collidePoint))
                {
                    PlayerCollidedWithFlamethrowerFlame(collidePoint);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only remove item from list not Destroy game object
    /// Use only for sticking obstacle on others obstacle
    /// </summary>
    public void DetachObject(Flamethrower flamethrower)
    {
        // Removes the flamethrower from the list only; its game object stays alive.
        _flamethrowers.Remove(flamethrower);
    }
    #endregion

    private void PlayerCollidedWithFlamethrowerFlame(Vector3 collidePosition)
    {
        GameHelper.Game.PlayerHadDamage(collidePosition);
        GameController.active.levelStats.CollidedWithObject("FlamehrowersFlame", 1);
    }
}
