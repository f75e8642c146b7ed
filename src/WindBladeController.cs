/*
 * Keeps the wind blades of the level, each built from the "Wind Blade" prefab and placed in the
 * boundary shape's othersContainer. Unlike the other controllers it keeps no count flag, so Reset
 * and LateUpdate do nothing. Two separate checks test a slice segment: one against each blade's
 * round pod, treated like iron that blocks the slice, and one against the spinning blades, which
 * hurt the player.
 */
using GameLogic;
using miraTo;
using System.Collections.Generic;
using UnityEngine;

public class WindBladeController : IController
{
    private List<WindBlade> _windBlades = new List<WindBlade>();

    public List<WindBlade> windBlades { get { return _windBlades; } }

    public void Reset()
    {
    }

    public void DetachAll()
    {
        for (int i = 0; i < _windBlades.Count; i++)
        {
            // The post-decrement keeps i at 0, so each pass detaches the first blade. The loop
            // ends only once Detach has taken that blade out of the list, as DetachObject does.
            _windBlades[i--].Detach();
        }
    }

    public void LateUpdate()
    {

    }

    public WindBlade AddWindBlade(Vector2 position, float size, float angle, int bladeCount, MoveableRotateType rotateType, float rotateSpeed, float moveSpeed, PathData pathData = null)
    {


        GameObject bladeObj = GameLogicMgr.Instance.res.GetPrefab("Wind Blade");
        if (bladeObj == null)
            return null;

        GameObject resultObj = GameObject.Instantiate<GameObject>(bladeObj);
        WindBlade windBlade = resultObj.GetComponent<WindBlade>();

        BoundaryShape shape = GameController.active.boundaryShape;
        windBlade.Init(GameController.active, shape, shape.othersContainer, position, size, angle, bladeCount, rotateType, rotateSpeed, moveSpeed, pathData);

        if (GameController.active.isDebugMode)
        {
            windBlade.isDebugMode = true;
        }
        _windBlades.Add(windBlade);
        // The number comes from the list count after Add, so it can repeat after removals.
        resultObj.name = "WindBlade " + _windBlades.Count;

        return windBlade;
    }

    public void RemoveWindBlade(WindBlade windBlade)
    {
        // A blade whose game object is already gone is only taken out of the list, not destroyed
        // again.
        if (windBlade != null && windBlade.gameObject)
        {
            windBlade.Destroy();
        }
        _windBlades.Remove(windBlade);
    }

    private void RemoveAllWindBlades()
    {
        if (_windBlades.Count != 0)
        {
            foreach (WindBlade blade in _windBlades)
            {
                blade.Destroy();
            }
            _windBlades.Clear();
        }
    }

    public bool CheckWindBladePodCollidesSegment(Vector2 point1, Vector2 point2)
    {
        foreach (WindBlade blade in _windBlades)
        {
            Vector2 collidePoint;
            // Each pod is a circle of radius WindBlade.podRadius around the blade's position. A
            // hit reports a blocked slice with the same angle formula as iron edges: heading in
            // degrees minus 90, so a rightward slice gives 0 - 90 = -90.
            if (iMath.CircleCollidesSegment(blade.position, WindBlade.podRadius, point1, point2, out collidePoint))
            {
                GameHelper.Game.SliceCollidedWithIron(collidePoint, Mathf.Atan2(collidePoint.y - point1.y, collidePoint.x - point1.x) * 180f / Mathf.PI - 90);
                GameController.active.levelStats.CollidedWithObject("WindBlade_Pod", 1);
                return true;
            }
        }
        return false;
    }

    public bool CheckWindBladeCollidesSegment(Vector2 point1, Vector2 point2)
    {
        foreach (WindBlade blade in _windBlades)
        {
            Vector3 collidePoint;
            // The first blade hit in list order damages the player at the collision point and is
            // counted as a "WindBlade" collision.
            if (blade.IsBladeCollideWithSegment(point1, point2, out collidePoint))
            {
                PlayerCollidedWithWindBlade(collidePoint);
                return true;
            }
        }
        return false;
    }

    private void PlayerCollidedWithWindBlade(Vector3 collidePosition)
    {
        GameHelper.Game.PlayerHadDamage(collidePosition);
        GameController.active.levelStats.CollidedWithObject("WindBlade", 1);
    }
    public void DetachObject(WindBlade windBlade)
    {
        _windBlades.Remove(windBlade);
    }
}
