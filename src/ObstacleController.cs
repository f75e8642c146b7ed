/*
 * Keeps the obstacles of the current level, built from "obs_" prefabs chosen by obstacle type and
 * placed on the active boundary shape. SetObstacles replaces the whole set from level data, while
 * AddObstacle, RemoveObstacle and DetachObject change single entries. Each change raises
 * willUpdateObstacleCount, which LateUpdate turns into one UpdateIronObjectCount call per frame.
 * CheckObstaclesCollidesSegment finds the first blade-blocking obstacle a segment crosses.
 */
using System.Collections.Generic;
using UnityEngine;
using miraTo;
using GameLogic;

/// <summary>
/// ObstacleController 管理全部Obstacle对象的行为。
/// </summary>
public class ObstacleController : IController
{
	private List<Obstacle_Normal> _obstacles = new List<Obstacle_Normal>();
	public bool willUpdateObstacleCount = false;

	public List<Obstacle_Normal> obstacles { get { return _obstacles; } }

	/// <summary>
	/// This holds the type of the most recently added obstacle and is the value handed to Init.
	/// </summary>
	private ObstacleShape.enType type;

	public void Reset()
	{
		willUpdateObstacleCount = false;
	}

	public void DetachAll()
	{
		for (int i = 0; i < _obstacles.Count; i++)
		{
			_obstacles[i--].Detach();
		}
	}

	public void LateUpdate ()
	{
		if(willUpdateObstacleCount)
		{
			willUpdateObstacleCount = false;
			UpdateObstacleCount();
		}
	}

	private void UpdateObstacleCount()
	{
		// Obstacles report through the same UpdateIronObjectCount call as iron edges.
		GameHelper.Game.UpdateIronObjectCount();
	}
		
	public void SetObstacles(List<CObs_Normal> data)
	{
		// A null list leaves the current obstacles untouched. A non-null list, even an empty one,
		// first removes every existing obstacle.
		if(data != null)
		{
			if(_obstacles.Count > 0)
			{
				RemoveAllObstacles();
			}

			foreach(CObs_Normal obsData in data)
			{
				AddObstacle(obsData);
			}
		}
	}

	public Obstacle_Normal AddObstacle(CObs_Normal data)
	{
		return AddObstacle(data.bornPosition, data.bornAngle, data.GetMoveAngle(), data.rotateType, data.rotateSpeed, data.moveSpeed, data.pathData, data.unbinded, data.type, null);
	}
		
	public Obstacle_Normal AddObstacle(Vector2 bornPosition, float bornAngle, float moveAngle, MoveableRotateType rotateType, float rotateSpeed, float moveSpeed, PathData pathData, bool unbinded, ObstacleShape.enType type, Vector3[] shapePoints)
    {
		this.type = type;
        GameObject obstacleObj = null; 


		obstacleObj = GameLogicMgr.Instance.res.GetPrefab("obs_" + type);

		// When no prefab exists for the type, nothing is added and null is returned, so
		// SetObstacles simply skips that entry.
		if (obstacleObj == null)
			return null;

        GameObject resultObj = GameObject.Instantiate<GameObject>(obstacleObj);
        Obstacle_Normal obstacle = resultObj.GetComponent<Obstacle_Normal>();

        BoundaryShape shape = GameController.active.boundaryShape;
        // The unbinded argument is passed through to the obstacle.
        obstacle.Init(GameController.active, shape, shape.obstacleContainer, bornPosition, bornAngle, moveAngle, rotateType, rotateSpeed, moveSpeed, pathData, unbinded, shapePoints, this.type);
        _obstacles.Add(obstacle);

        resultObj.name = "Obstacle " + _obstacles.Count;
        willUpdateObstacleCount = true;

        return obstacle;
    }
		
	public void RemoveObstacle(Obstacle_Normal obstacle)
	{
		// Destroy runs only on an obstacle whose game object is still alive. List removal and the
		// count flag happen in every case.
		if(obstacle != null && obstacle.gameObject)
		{
			obstacle.Destroy();
		}

		_obstacles.Remove(obstacle);
		willUpdateObstacleCount = true;
	}

	private void RemoveAllObstacles()
	{
		if(_obstacles.Count != 0)
		{
			foreach(Obstacle_Normal obs in _obstacles)
			{
				obs.Destroy();
			}
			_obstacles.Clear();
		}
	}

	public bool CheckObstaclesCollidesSegment(Vector2 point1, Vector2 point2, out Obstacle_Normal obstacle, out IntersectionPoint intersection, bool onlyUnbinded = false)
	{
		foreach(Obstacle_Normal obs in _obstacles)
		{
			// With onlyUnbinded set, bound obstacles are skipped. Obstacles without
			// obstacleForBlade are never tested.
			if(onlyUnbinded && !obs.unbinded)
				continue;
			if (obs.obstacleForBlade) {
				if(obs.GetSegmentIntersectionPoint(point1, point2, out intersection))
				{
					obstacle = obs;
					return true;
				}
				
			}
		}
		obstacle = null;
		intersection = IntersectionPoint.zero;
		return false;
	}

	public void DetachObject(Obstacle_Normal obstacle)
	{
		_obstacles.Remove(obstacle);
		willUpdateObstacleCount = true;
	}
}
