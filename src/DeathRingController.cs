/*
 * Keeps the list of death rings in the current level. It spawns each ring from a prefab chosen by
 * its type, tracks it, destroys or detaches it, and tests slice segments against the rings.
 * SetDeathRings rebuilds the whole set from level data, with each entry going through the
 * CBoomerang overload into the full-parameter overload, which instantiates, initialises and
 * registers the ring. Every add and remove sets the obstacle controller's willUpdateObstacleCount
 * flag. CheckDeathRingCollidesSegment only reports the first hit, while
 * CheckAndHandleDeathRingCollidesSegment also applies its effect through HandleDeathRingCollide.
 */
using System.Collections.Generic;
using UnityEngine;
using miraTo;
using GameLogic;
using GameCore;

public class DeathRingController : IController
{
    /// <summary>
    /// The deathRings property hands out this same list instance, so callers who change it change
    /// the controller's state directly.
    /// </summary>
    private List<DeathRing> _deathRings = new List<DeathRing>();
    public List<DeathRing> deathRings { get { return _deathRings; } }

    #region Interface implementation
    public void Reset()
    {
    }

    public void DetachAll()
    {
        // Decrementing i after each Detach makes every pass read index 0 again, so the loop ends
        // only once each Detach shrinks this list.
        for (int i = 0; i < _deathRings.Count; i++)
        {
            var obstacle = _deathRings[i];
            obstacle.Detach();
            i--;
        }
    }

    public void LateUpdate()
    {
    }
    #endregion

    #region Methods

    internal void SetDeathRings(List<CBoomerang> data)
    {
        // Null data leaves the current rings untouched; an empty list clears them and adds
        // nothing.
        if (data == null)
            return;
        if (_deathRings.Count > 0)
        {
            RemoveAllDeathRings();
        }

        foreach (var d in data)
        {
            AddDeathRing(d);
        }
    }

    /// <summary>
    /// Spawns a new DeathRing and returns, if the prafab could not be found or loaded, then return null
    /// </summary>
    /// <returns>The DeathRing; otherwise null.</returns>
    public DeathRing AddDeathRing(CBoomerang data)
    {
        // Unpacks the level entry; the move angle comes from GetMoveAngle rather than a stored
        // field.
        return AddDeathRing(data.bornPosition, data.bornAngle, data.GetMoveAngle(), data.rotateType, data.rotateSpeed, data.moveSpeed, data.pathData, data.unbinded, data.type);
    }

    /// <summary>
    /// Spawns a new DeathRing and returns, if the prafab could not be found or loaded, then return null
    /// </summary>
    /// <returns>The DeathRing; otherwise null.</returns>
    public DeathRing AddDeathRing(Vector2 bornPosition, float bornAngle, float moveAngle,
            MoveableRotateType rotateType, float rotateSpeed, float moveSpeed,
            PathData pathData, bool unbinded, DeathRing.enType type)
    {
        // The prefab key is the enum name of the ring type prefixed with dr_, so each enum value
        // in use needs a prefab under that key.
        var deathRingPrefab = GameLogicMgr.Instance.res.GetPrefab("dr_" + type);
        if (deathRingPrefab == null)
            return null;

        var go = GameObject.Instantiate(deathRingPrefab) as GameObject;

        var deathRing = go.GetComponent<DeathRing>();

        var boundaryShape = GameController.active.boundaryShape;

        // The ring is parented under the boundary's others container; the last argument is passed
        // as false whatever unbinded holds.
        deathRing.Init(GameController.active, boundaryShape, boundaryShape.othersContainer, bornPosition, bornAngle, moveAngle,
            rotateType, rotateSpeed, moveSpeed, pathData, false);

        if(GameController.active.isDebugMode) 
        {
            deathRing.isDebugMode = true;
        }

        _deathRings.Add(deathRing);
        
        // The name uses the count after adding, so the first ring is DeathRing 1; after removals a
        // later ring can reuse an existing name.
        go.name = "DeathRing " + _deathRings.Count; ;

        GameController.active.obsCtrl.willUpdateObstacleCount = true;

        return deathRing;
    }

    public void RemoveDeathRing(DeathRing deathRing)
    {
        // Unity's bool check on gameObject skips rings whose object is already destroyed, but the
        // list entry is removed either way.
        if (deathRing != null && deathRing.gameObject)
        {
            deathRing.Destroy();
        }

        _deathRings.Remove(deathRing);
        GameController.active.obsCtrl.willUpdateObstacleCount = true;
    }

    void RemoveAllDeathRings()
    {
        if (_deathRings.Count == 0)
            return;

        foreach (var deathRing in _deathRings)
        {
            deathRing.Destroy();
        }
        _deathRings.Clear();
        GameController.active.obsCtrl.willUpdateObstacleCount = true;
    }

    /// <summary>
    /// Returns the first ring in list order that the segment hits; on a miss the out values are set
    /// to the zero vector and null.
    /// </summary>
    public bool CheckDeathRingCollidesSegment(Vector2 point1, Vector2 point2, out DeathRing deathRing, out Vector3 collidePoint)
    {
        foreach (var dr in _deathRings)
        {
            if (dr.IsCollideWithSegment(point1, point2, out collidePoint))
            {
                deathRing = dr;
                return true;
            }
        }
        collidePoint = Vector3.zero;
        deathRing = null;
        return false;
    }

    public bool CheckAndHandleDeathRingCollidesSegment(Vector2 point1, Vector2 point2)
    {
        foreach (var dr in _deathRings)
        {
            Vector3 collidePoint;
            if (dr.IsCollideWithSegment(point1, point2, out collidePoint))
            {
                // Stops at the first ring whose handling returns true; when handling returns false,
                // later rings are still checked.
                if (HandleDeathRingCollide(dr, point1, point2, collidePoint))
                    return true;
            }
        }
        return false;

    }
    /// <summary>
    /// A burning ring damages the player, and otherwise a normal slash is blocked as if it hit
    /// iron. Only a power slash on a ring that is not burning returns false, which lets the slice
    /// pass through.
    /// </summary>
    public bool HandleDeathRingCollide(DeathRing deathRing, Vector2 slicePoint1, Vector2 slicePoint2, Vector3 intersection)
    {
        if (deathRing.isBurning)
        {
            float posx = intersection.x;
            float posy = intersection.y;
            // The depth is the ring's local z lowered by its size along z, so the damage effect is
            // not placed at the ring's own depth.
            float posz = deathRing.transform.localPosition.z - deathRing.size.z;

            GameHelper.Game.PlayerHadDamage(new Vector3(posx, posy, posz));
            GameController.active.levelStats.CollidedWithObject("DeathRing_FireOn", 1);
            return true;
        }

        if (GameController.active.slashType != SlashType.PowerSlash)
        {
            // The angle is the slice direction from slicePoint1 to the hit point in degrees, minus
            // 90. A slice moving straight up gives atan2 of 90 degrees, so the result is 0.
            GameHelper.Game.SliceCollidedWithIron((Vector2)intersection,
                Mathf.Atan2(intersection.y - slicePoint1.y, intersection.x - slicePoint1.x) * 180 / Mathf.PI - 90f
                );
            GameController.active.levelStats.CollidedWithObject("DeathRing", 1);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only remove item from list not Destroy game object
    /// Use only for sticking obstacle on others obstacle
    /// </summary>
    public void DetachObject(DeathRing deathRing)
    {
        // Only drops the reference and flags the count; the game object is not destroyed here.
        _deathRings.Remove(deathRing);
        GameController.active.obsCtrl.willUpdateObstacleCount = true;
    }
    #endregion

}
