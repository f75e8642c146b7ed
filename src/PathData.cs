using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 移动所需的数据列表类型
/// </summary>
[Serializable]
public class PathData
{
	/// <summary>
	/// 路径点是否曲线
	/// </summary>
	public bool spline = true;
	/// <summary>
	/// 路径是否反向
	/// </summary>
	public bool reverseDir = false;
	/// <summary>
	/// 路径是否闭环
	/// </summary>
	public bool closed = false;
	/// <summary>
	/// 名字
	/// </summary>
	public string name;
	/// <summary>
	/// 初始插入点
	/// </summary>
	public float positionOnPath = 0f;
	/// <summary>
	/// 路点数据
	/// </summary>
	[Header("移动路径点")]
	public List<Vector3> points = new List<Vector3>();

	public void Clear()
	{
		// Empties the same list instance, so any holder of a reference to it sees it empty too.
		points.Clear();
		positionOnPath = 0;
		spline = true;
		reverseDir = false;
		closed = false;
	}

	public PathData Clone()
	{
		PathData data = new PathData
		{
			positionOnPath = positionOnPath,
			spline = spline,
			reverseDir = reverseDir,
			closed = closed,
			points = new List<Vector3>(points.Count)
		};
		// Vector3 is a struct, so the copied list shares no state with this one.
		for (int i = 0; i < points.Count; i++)
		{
			data.points.Add(points[i]);
		}
		return data;
	}
}
