/*
 * Manages electric pods. SetElectricPod rebuilds them from level data, spawning each entry from
 * one prefab and, when the entry's connection id is above zero, giving it an on/off electricity
 * schedule. Slice segments get two separate tests: one against the pods' electricity, which
 * damages the player, and one against the pod bodies, which blocks the slice like iron. Unbinded
 * pods never block a slice with their bodies, and the electricity test can be limited to them.
 */
using System.Collections.Generic;
using UnityEngine;
using miraTo;
using GameLogic;
using GameCore;

public class ElectricPodController : IController
{
    private List<ElectricPod> _electricPods = new List<ElectricPod>();
    public List<ElectricPod> electricPods { get { return _electricPods; } }

    #region
    public void Reset()
    {
    }

    public void DetachAll()
    {
        // Reads index 0 again after each Detach, so the loop ends only when Detach removes the pod
        // from this list.
        for (int i = 0; i < _electricPods.Count; i++)
        {
            var obstacle = _electricPods[i];
            obstacle.Detach();
            i--;
        }
    }

    public void LateUpdate()
    {
    }
    #endregion

    #region ElectricPod

    public void SetElectricPod(List<CElectricPods> data)
    {
        // Null data keeps the existing pods; an empty list removes them all.
        if (data == null)
            return;
        if (electricPods.Count > 0)
        {
            RemoveAllElectricPods();
        }

        foreach (var d in data)
        {
            AddElectricPod(d); 
        }
    }

    /// <summary>
    /// Spawns a new ElectricPod and returns, if the prafab could not be found or loaded, then return null
    /// </summary>
    /// <returns>The ElectricPod; otherwise null.</returns>
    public ElectricPod AddElectricPod(CElectricPods data)
    {
        var electricPod = AddElectricPod(data.bornPosition, data.bornAngle, data.GetMoveAngle(), data.rotateType, 
            data.rotateSpeed, data.moveSpeed, data.pathData, data.unbinded, data.podID);
        // A connectId of 0 or less leaves the pod without electricity. Only in the other case are
        // the start delay, on and off durations, loop flag and loop delay used.
        if (electricPod != null && data.connectId > 0)
        {
            electricPod.SetElectiricity(data.connectId, data.delayStar, data.onDuration, data.offDuration, data.isLoop, data.delayLoop);    
        }
        return electricPod;
    }

    /// <summary>
    /// Spawns a new ElectricPod and returns, if the prafab could not be found or loaded, then return null
    /// </summary>
    /// <returns>The ElectricPod; otherwise null.</returns>
    public ElectricPod AddElectricPod(Vector2 bornPosition, float bornAngle, float moveAngle, 
        MoveableRotateType rotateType, float rotateSpeed, float moveSpeed, PathData pathData, bool unbinded, int id)
    {
        var electricPodPrefab = GameLogicMgr.Instance.res.GetPrefab("ElectricPod");
        if (electricPodPrefab == null)
            return null;

        var go = GameObject.Instantiate(electricPodPrefab) as GameObject;

        var electricPod = go.GetComponent<ElectricPod>();

        var boundaryShape = GameController.active.boundaryShape;

        // unbinded and id are passed to Init unchanged; the pod's unbinded field later drives both
        // collision tests.
        electricPod.Init(GameController.active, boundaryShape, boundaryShape.othersContainer, bornPosition,
                bornAngle, moveAngle,
                rotateType,
                rotateSpeed,
                moveSpeed, 
                pathData,
                unbinded, id);

        electricPods.Add(electricPod);

        // The name uses the count after adding, e.g. Pod 1 for the first pod.
        go.name = "Pod " + _electricPods.Count; ;

        return electricPod;
    }

    public void RemoveElectricPod(ElectricPod pod)
    {
        // Skips destroying when the pod or its object is already gone, but still removes the list
        // entry.
        if (pod != null && pod.gameObject)
        {
            pod.Destroy();    
        }
    
        _electricPods.Remove(pod);
    }

    /// <summary>
    /// Only remove item from list not Destroy game object
    /// Use only for sticking obstacle on others obstacle
    /// </summary>
    public void DetachObject(ElectricPod pod)
    {
        _electricPods.Remove(pod);
    }

    void RemoveAllElectricPods()
    {
        if (_electricPods.Count == 0)
            return;

        foreach (var pod in _electricPods)
        {
            pod.Destroy();
        }
        _electricPods.Clear();
    }

    /// <summary>
    /// With onlyUnbinded false every pod is tested; with true only unbinded pods are tested. The
    /// first hit damages the player and stops the search.
    /// </summary>
    public bool CheckElectricityCollidesSegment(Vector2 point1, Vector2 point2, bool onlyUnbinded = false)
    {
        foreach (var pod in _electricPods)
        {
            if (!onlyUnbinded || pod.unbinded)
            {
                Vector3 collidePoint;
                if (pod.IsElectricityCollideWithSegment(point1, point2, out collidePoint))
                {
                    PlayerCollidedWithElectricity(collidePoint);
                    return true;
                }
            }
        }
        return false;
    }
    
    public bool CheckElectricPodCollidesSegment(Vector2 point1, Vector2 point2)
    {
        foreach (var electricPod in electricPods)
        {
            Vector2 intersectionPoint;
            // The body test is a circle of the shared ElectricPod.radius around each bound pod's
            // position; unbinded pods are skipped.
            if (!electricPod.unbinded && iMath.CircleCollidesSegment(electricPod.position, ElectricPod.radius, point1, point2, out intersectionPoint))
            {
                // The angle is the slice direction from point1 to the hit in degrees, minus 90.
                GameHelper.Game.SliceCollidedWithIron(intersectionPoint, 
                Mathf.Atan2(intersectionPoint.y - point1.y, intersectionPoint.x - point1.x) * 180 / Mathf.PI - 90f);
                GameController.active.levelStats.CollidedWithObject("ElectricPod", 1);
                return true;
            }
        }
        return false;
    }
    #endregion

    private void PlayerCollidedWithElectricity(Vector3 collidePosition)
    {
        // Counted under Electricity, separately from hits on pod bodies.
        GameHelper.Game.PlayerHadDamage(collidePosition);
        GameController.active.levelStats.CollidedWithObject("Electricity", 1);
    }
}
