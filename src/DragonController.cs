/*
 * Spawns dragons from one prefab, tracks them in a list and checks slice segments against them.
 * Any hit damages the player and is counted in the level stats. RemoveDragon destroys the object
 * and removes it from the list, while DetachObject only removes it from the list. Adding or
 * removing a dragon here does not set the obstacle controller's count flag.
 */
using System.Collections.Generic;
using UnityEngine;
using miraTo;
using GameLogic;
using GameCore;

public class DragonController : IController
{
    private List<Dragon> _dragons = new List<Dragon>();
    public List<Dragon> dragons { get { return _dragons; } }

    #region
    public void Reset()
    {
    }

    public void DetachAll()
    {
        // The index stays at 0 because of i--, so the loop ends only when Detach shrinks the list.
        for (int i = 0; i < _dragons.Count; i++)
        {
            var obstacle = _dragons[i];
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
    /// Spawns a new Dragon and returns, if the prafab could not be found or loaded, then return null
    /// </summary>
    /// <returns>The Dragon; otherwise null.</returns>
    public Dragon AddDragon(Vector2 position, float angle, MoveableRotateType rotateType, float rotateSpeed, float moveSpeed, PathData pathData = null)
    {
        var dragonPrefab = GameLogicMgr.Instance.res.GetPrefab("Dragon");
        if (dragonPrefab == null)
            return null;

        var go = GameObject.Instantiate(dragonPrefab) as GameObject;

        var dragon = go.GetComponent<Dragon>();

        var boundaryShape = GameController.active.boundaryShape;
    
        // In this Init the pathData argument comes before the rotation and speed values.
        dragon.Init(GameController.active, boundaryShape, boundaryShape.othersContainer, position, angle, pathData, 
                rotateType,
                rotateSpeed,
                moveSpeed);
    
        if(GameController.active.isDebugMode) 
        {
            dragon.isDebugMode = true;
        }
    
        _dragons.Add(dragon);
        
        // The name uses the count after adding, so the first dragon is Dragon 1.
        go.name = "Dragon " + _dragons.Count; ;

        return dragon;
    }

    public void RemoveDragon(Dragon dragon)
    {
        // Objects that are null or already destroyed are skipped, but the list entry is still
        // removed.
        if (dragon != null && dragon.gameObject)
        {
            dragon.Destroy();    
        }
    
        _dragons.Remove(dragon);
    }

    /// <summary>
    /// Only remove item from list not Destroy game object
    /// Use only for sticking obstacle on others obstacle
    /// </summary>
    public void DetachObject(Dragon dragon)
    {
        _dragons.Remove(dragon);
    }

    void RemoveAllDragons()
    {
        if (_dragons.Count == 0)
            return;

        foreach (var dragon in _dragons)
        {
            dragon.Destroy();
        }
        _dragons.Clear();
    }

    /// <summary>
    /// There is no power-slash exception: the first dragon hit in list order always damages the
    /// player and returns true.
    /// </summary>
    public bool CheckDragonCollidesSegment(Vector2 point1, Vector2 point2)
    {
        foreach (var electricPod in _dragons)
        {
            Vector3 collidePoint;
            if (electricPod.IsCollideWithSegment(point1, point2, out collidePoint))
            {
                PlayerCollidedWithDragon(collidePoint);
                return true;
            }
        }
        return false;
    }
    #endregion

    private void PlayerCollidedWithDragon(Vector3 collidePosition)
    {
        // Damage is applied at the collision point returned by the dragon, including its z.
        GameHelper.Game.PlayerHadDamage(collidePosition);
        GameController.active.levelStats.CollidedWithObject("Dragon", 1);
    }
}
