/*
 * Keeps the list of iron edges in the current level: AddIronEdge builds each one from the "Iron
 * Edge" prefab on the active boundary shape, and DetachObject drops it from the list again. Every
 * add or removal raises willUpdateIronEdgeCount, so several changes in one frame lead to a single
 * UpdateIronObjectCount call in LateUpdate. CheckIronEdgesCollide tests a slice segment against
 * the visible edges and turns the first hit into player damage or a blocked slice.
 */
using GameLogic;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// IronEdgeController 管理全部IronEdge对象的行为。
/// </summary>
public class IronEdgeController : IController
{
    private List<IronEdge> _ironEdges = new List<IronEdge>();
    public bool willUpdateIronEdgeCount = false;

    public List<IronEdge> ironEdges { get { return _ironEdges; } }

    public void Reset()
    {
        willUpdateIronEdgeCount = false;
    }

    public void DetachAll()
    {
        for (int i = 0; i < _ironEdges.Count; i++)
        {
            // The post-decrement sets i back to -1 and the loop's i++ returns it to 0, so each
            // pass detaches the item at index 0. The loop ends only once each Detach call has
            // taken its item out of the list, as DetachObject does.
            _ironEdges[i--].Detach();
        }
    }

    public void LateUpdate ()
    {
        if(willUpdateIronEdgeCount)
        {
            // The flag is cleared before the update, so a change raised during the update is
            // handled on the next LateUpdate.
            willUpdateIronEdgeCount = false;
            UpdateIronEdgeCount();
        }
    }

    public IronEdge AddIronEdge(int shapePointIndex)
    {
        GameObject ironObj = GameObject.Instantiate<GameObject>(GameLogicMgr.Instance.res.GetPrefab("Iron Edge"));
        IronEdge ironEdge = ironObj.GetComponent<IronEdge>();
        BoundaryShape shape = GameController.active.boundaryShape;

        ironEdge.Init(GameController.active, shape, shape.ironEdgeContainer, shapePointIndex);

        if(GameController.active.isDebugMode)
        {
            ironEdge.isDebugMode = true;
        }
        _ironEdges.Add(ironEdge);
        // The name uses the count after Add, so the first edge is "Iron Edge 1". After removals a
        // number can repeat.
        ironObj.name = "Iron Edge " + _ironEdges.Count;
        willUpdateIronEdgeCount = true;

        return ironEdge;
    }

    private void RemoveAllIronEdges()
    {
        if(_ironEdges.Count != 0)
        {
            foreach(IronEdge iron in _ironEdges)
            {
                iron.Destroy();
            }
            _ironEdges.Clear();
        }
    }

    public void DetachObject(IronEdge iron)
    {
        _ironEdges.Remove(iron);
        willUpdateIronEdgeCount = true;
    }

    public bool CheckIronEdgesCollide(Vector2 point1, Vector2 point2)
    {
        bool collided = false;

        // Iron Edge
        IronEdge ironEdge;
        miraTo.IntersectionPoint intersection;
        if (CheckIronEdgesCollidesSegment(point1, point2, out ironEdge, out intersection)) 
        {
            if(ironEdge.isBurning)
            {
                // A burning edge hurts the player whatever the slash type. The hit point takes its
                // z from the edge's local z minus its size.z.
                GameHelper.Game.PlayerHadDamage(new Vector3(intersection.x, intersection.y, ironEdge.transform.localPosition.z - ironEdge.size.z));
                GameController.active.levelStats.CollidedWithObject("FireEdge", 1);
                collided = true;
            }
            else if(GameController.active.slashType != SlashType.PowerSlash)
            {
                // A non-burning edge stops every slash except PowerSlash, which passes through and
                // leaves collided false. The angle is the segment's heading from point1 in
                // degrees, minus 90. For example, a slice going straight up (dx 0, dy > 0) gives
                // 90 - 90 = 0.
                GameHelper.Game.SliceCollidedWithIron(intersection.ToVector2(), Mathf.Atan2(intersection.y - point1.y, intersection.x - point1.x) * 180f / Mathf.PI - 90);
                GameController.active.levelStats.CollidedWithObject("IronEdge", 1);
                collided = true;
            }
        }
        return collided;
    }

    private bool CheckIronEdgesCollidesSegment(Vector2 point1, Vector2 point2, out IronEdge ironEdge, out miraTo.IntersectionPoint intersection)
    {
        // The first visible edge hit in list order wins, which is not necessarily the hit nearest
        // point1.
        foreach(IronEdge iron in _ironEdges)
        {
            if (iron.isInvisible)
                continue;
            
            if(iron.shape.GetSegmentIntersectionPoint(point1, point2, out intersection))
            {
                ironEdge = iron;
                return true;
            }
        }
        ironEdge = null;
        intersection = miraTo.IntersectionPoint.zero;
        return false;
    }

    private void UpdateIronEdgeCount()
    {
        GameHelper.Game.UpdateIronObjectCount();
    }
}
