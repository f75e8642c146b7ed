/*
 * Manages the death sticks of the current level. One shared prefab is instantiated, initialised
 * with position, length and rotation data, tracked in a list and flagged to the obstacle
 * controller on every add or remove. RemoveDeathStick destroys a stick, while DetachObject only
 * drops it from the list. Slice segments are tested in list order: CheckDeathStickCollidesSegment
 * just reports the first hit, and CheckAndHandleDeathStickCollidesSegment also hands hits to
 * HandleDeathStickCollide, which chooses between player damage, an iron-style block, or letting a
 * power slash through.
 */
using System.Collections.Generic;
using UnityEngine;
using miraTo;
using GameLogic;
using GameCore;

public class DeathStickController : IController
{
    /// <summary>
    /// The deathSticks property exposes this same list instance.
    /// </summary>
    private List<DeathStick> _deathSticks = new List<DeathStick>();
    public List<DeathStick> deathSticks { get { return _deathSticks; } }

    #region
    public void Reset()
    {
    }

    public void DetachAll()
    {
        // The index returns to 0 after each Detach, so the loop terminates only if Detach removes
        // the stick from this list.
        for (int i = 0; i < _deathSticks.Count; i++)
        {
            var obstacle = _deathSticks[i];
            obstacle.Detach();
            i--;
        }
    }

    public void LateUpdate()
    {
    }
    #endregion

    #region Methods

    /// <summary>
    /// Spawns a new DeathStick and returns, if the prafab could not be found or loaded, then return null
    /// </summary>
    /// <returns>The DeathStick; otherwise null.</returns>
    public DeathStick AddDeathStick(Vector2 position, float angle, float length, float rotationAngle, 
                MoveableRotateType rotateType, float speed, PathData pathData = null)
    {
        // Every stick uses the single prefab key Death Stick, regardless of the parameters.
        var deathStickPrefab = GameLogicMgr.Instance.res.GetPrefab("Death Stick");
        if (deathStickPrefab == null)
            return null;

        var go = GameObject.Instantiate(deathStickPrefab) as GameObject;

        var deathStick = go.GetComponent<DeathStick>();

        var boundaryShape = GameController.active.boundaryShape;

        // pathData is null when callers omit it.
        deathStick.Init(GameController.active, boundaryShape, boundaryShape.othersContainer, position, angle, length, rotationAngle, rotateType, speed, pathData);

        if(GameController.active.isDebugMode) 
        {
            deathStick.isDebugMode = true;
        }

        _deathSticks.Add(deathStick);
        
        // The name is based on the count, so the third stick added is DeathStick 3; names may
        // repeat after removals.
        go.name = "DeathStick " + _deathSticks.Count; ;

        GameController.active.obsCtrl.willUpdateObstacleCount = true;

        return deathStick;
    }

    public void RemoveDeathStick(DeathStick deathStick)
    {
        if (deathStick != null && deathStick.gameObject)
        {
            deathStick.Destroy();
        }

        _deathSticks.Remove(deathStick);
        GameController.active.obsCtrl.willUpdateObstacleCount = true;
    }

    /// <summary>
    /// Destroys every tracked stick, then clears the list and sets the obstacle count flag once.
    /// </summary>
    void RemoveAllDeathSticks()
    {
        if (_deathSticks.Count == 0)
            return;

        foreach (var deathStick in _deathSticks)
        {
            deathStick.Destroy();
        }
        _deathSticks.Clear();
        GameController.active.obsCtrl.willUpdateObstacleCount = true;
    }

    /// <summary>
    /// When nothing is hit, the out values are the zero vector and null.
    /// </summary>
    public bool CheckDeathStickCollidesSegment(Vector2 point1, Vector2 point2, out DeathStick deathStick, out Vector3 collidePoint)
    {
        foreach (var dr in _deathSticks)
        {
            if (dr.IsCollideWithSegment(point1, point2, out collidePoint))
            {
                deathStick = dr;
                return true;
            }
        }
        collidePoint = Vector3.zero;
        deathStick = null;
        return false;
    }

    public bool CheckAndHandleDeathStickCollidesSegment(Vector2 point1, Vector2 point2)
    {
        foreach (var dr in _deathSticks)
        {
            Vector3 collidePoint;
            if (dr.IsCollideWithSegment(point1, point2, out collidePoint))
            {
                // Stops at the first stick whose handling returns true; when handling returns false,
                // later sticks are still checked.
                if (HandleDeathStickCollide(dr, point1, point2, collidePoint))
                    return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns true when this stick stops the slice, and false only for a power slash on a stick
    /// that is not burning.
    /// </summary>
    public bool HandleDeathStickCollide(DeathStick deathStick, Vector2 slicePoint1, Vector2 slicePoint2, Vector3 intersection)
    {
        if (deathStick.isBurning)
        {
            float posx = intersection.x;
            float posy = intersection.y;
            // The z coordinate is offset from the stick's local z by its size along z.
            float posz = deathStick.transform.localPosition.z - deathStick.size.z;

            GameHelper.Game.PlayerHadDamage(new Vector3(posx, posy, posz));
            GameController.active.levelStats.CollidedWithObject("DeathStick_FireOn", 1);
            return true;
        }

        if (GameController.active.slashType != SlashType.PowerSlash)
        {
            // The angle is the slice direction from slicePoint1 to the hit in degrees, less 90. A
            // slice going right (atan2 of 0) gives -90.
            GameHelper.Game.SliceCollidedWithIron((Vector2)intersection,
                Mathf.Atan2(intersection.y - slicePoint1.y, intersection.x - slicePoint1.x) * 180 / Mathf.PI - 90f
                );
            GameController.active.levelStats.CollidedWithObject("DeathStick", 1);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only remove item from list not Destroy game object
    /// Use only for sticking obstacle on others obstacle
    /// </summary>
    public void DetachObject(DeathStick deathStick)
    {
        // Removes the stick from the list only; the game object is not destroyed here.
        _deathSticks.Remove(deathStick);
        GameController.active.obsCtrl.willUpdateObstacleCount = true;
    }
    #endregion

}
