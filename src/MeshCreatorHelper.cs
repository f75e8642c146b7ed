/*
 * Cuts a closed polygon of ShapePoint vertices along a line segment into two point lists. Slice
 * removes repeated neighbouring points and finds where the segment crosses the outline. It keeps
 * two of those crossings, and GetSlices splits the outline at them, using AreAddedEdgesTangled to
 * test whether the new cut edges cross other edges. Slice then picks which piece comes first from
 * the cut direction and the caller's side flags. All helpers share static scratch lists, so calls
 * must not overlap or nest; Slice clears those lists on entry and in its finally block.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using miraTo;

public class MeshCreatorHelper 
{
	/// <summary>
	/// Scratch buffers reused by every call: GetSlices fills the two slice lists, and
	/// GetSegmentIntersectionPoints fills the intersection and distance lists.
	/// </summary>
	static List<ShapePoint> tmpSlicePoints1 = new List<ShapePoint>(100);
	static List<ShapePoint> tmpSlicePoints2 = new List<ShapePoint>(100);
	static List<float> tmpDistances = new List<float>(100);
	static List<IntersectionPoint> tmpIntersections = new List<IntersectionPoint>(5);
	static List<IntersectionPoint> tmpDistOrderedIntersections = new List<IntersectionPoint>(5);

	/// <summary>
	/// success is true only when both pieces were built, the first piece is untangled and the
	/// second has more than two points; mainShapeTangled is set only when the first piece's cut
	/// edges cross other edges.
	/// </summary>
	public struct SliceResult
	{
		public bool success;
		public bool mainShapeTangled;
		public SliceResult(bool _success, bool _mainShapeTangled)
		{
			success = _success;
			mainShapeTangled = _mainShapeTangled;
		}
	}

	/// <summary>
	/// success is false only when a crossing could not be matched to a vertex.
	/// </summary>
	struct GetSlicesResult
	{
		public bool success;
		public bool isSlice1Tangled;
		public bool isSlice2Tangled;
	}

	static bool IsMidOfIntersectionPointsContained(IntersectionPoint p1, IntersectionPoint p2, ShapePoint[] points)
	{
		return iMath.PointInPolygon(new Vector2((p1.x + p2.x) * 0.5f, (p1.y + p2.y) * 0.5f), points);
	}
	/// <summary>
	/// True when any consecutive pair of crossings, in list order, has its midpoint inside the
	/// polygon; fewer than two crossings gives false.
	/// </summary>
	static bool IsThereValidIntersectionsForCut(List<IntersectionPoint> iPoints, ShapePoint[] shapePoints)
	{
		if (iPoints.Count < 2)
			return false;

		for (int i = 0; i < iPoints.Count - 1; i++)
		{
			if (IsMidOfIntersectionPointsContained(iPoints[i], iPoints[i+1], shapePoints))
				return true;
		}
		return false;
	}

	static void CleanUpAfterSlice()
	{
		tmpIntersections.Clear();
		tmpDistOrderedIntersections.Clear();
	}

	/// <summary>
	/// The incoming array is copied before deduplication, so the caller's array is not reindexed.
	/// Every out value is set on each return: on failure the parts are null and the intersections
	/// IntersectionPoint.zero, except for the short-second-piece failure, which keeps what was
	/// already chosen.
	/// </summary>
	public static SliceResult Slice(
		Vector3 p1,
		Vector3 p2,
		bool usingFirstShape,
		bool firstShapeIsToTheRightOfCut,
		ShapePoint[] shapePoints,
		out ShapePoint[] part1,
		out ShapePoint[] part2,
		out IntersectionPoint intersection1,
		out IntersectionPoint intersection2,
		MCShape.ShapeLayer shapeLayer,
		MeshCreator mc,
		float extraInset)
	{
		try
		{
			tmpSlicePoints1.Clear();
			tmpSlicePoints2.Clear();
			tmpDistances.Clear();
			tmpIntersections.Clear();
			tmpDistOrderedIntersections.Clear();

			List<ShapePoint> shapePointsList = new List<ShapePoint>(shapePoints);
			ClearDublicatePoints(ref shapePointsList);
			shapePoints = shapePointsList.ToArray();

			// GetSlices expects each point's index to equal its array position and logs an error
			// otherwise.
			int i = 0;
			for (int e = shapePoints.Length; i < e; i++)
				shapePoints[i].index = i;

			var _p1 = new Vector2(p1.x, p1.y);
			var _p2 = new Vector2(p2.x, p2.y);
			// The crossing search uses the possibly extended segment, but the nearest-crossing
			// choice below measures from these unextended endpoints.
			var startingP1 = _p1;
			var startingP2 = _p2;
			
			if (extraInset > 0)
			{
				MeshCreator.AddLengthToLineSegment(ref _p1, ref _p2, extraInset);
			}


			GetSegmentIntersectionPoints(_p1, _p2, shapePoints, tmpIntersections, tmpDistOrderedIntersections, shapeLayer);

			// With more than two crossings, keep only the one nearest startingP1 and the one
			// nearest startingP2, in outline edge order. Example: crossings A, B, C in edge order,
			// with C nearest startingP1 and A nearest startingP2, give index1 = 2 and index2 = 0,
			// so the list becomes A, C. The farest variables hold the positions of these nearest
			// crossings.
			if (tmpIntersections.Count > 2)
			{
				var start = tmpIntersections[0];
				var end = tmpIntersections[1];

				float startDist = -1;
				float endDist = -1;
				int farestIntersectionIndex1 = -1;
				int farestIntersectionIndex2 = -1;
				for (int k = 0; k < tmpIntersections.Count; k++)
				{
					var intersection = tmpIntersections[k];

					float sSqrDist = (startingP1 - new Vector2(intersection.x, intersection.y)).sqrMagnitude;
					float eSqrDist = (startingP2 - new Vector2(intersection.x, intersection.y)).sqrMagnitude;

					if (startDist < 0 || sSqrDist < startDist)
					{
						startDist = sSqrDist;
						start = intersection;
						farestIntersectionIndex1 = k;
					}
					if (endDist < 0 || eSqrDist < endDist)
					{
						endDist = eSqrDist;
						end = intersection;
						farestIntersectionIndex2 = k;
					}
				}
				tmpIntersections.Clear();
				if (farestIntersectionIndex1 < farestIntersectionIndex2)
				{
					tmpIntersections.Add(start);
					tmpIntersections.Add(end);
				}
				else
				{
					tmpIntersections.Add(end);
					tmpIntersections.Add(start);
				}
			}

			// Zero or one crossing cannot cut the shape and falls through to the failure branch.
			if (tmpIntersections.Count > 1)
			{
				var _intersection1 = tmpIntersections[0];
				var _intersection2 = tmpIntersections[1];
				_intersection1.index = GetRealPointIndex(_intersection1, shapePoints);
				_intersection2.index = GetRealPointIndex(_intersection2, shapePoints);

				ShapePoint[] slice1 = null;
				ShapePoint[] slice2 = null;
				bool sliceFacingRight;
				var slicesResult = GetSlices(_intersection1, _intersection2, shapePoints, out slice1, out slice2, out sliceFacingRight);

				if(!slicesResult.success)
				{
					CleanUpAfterSlice();

					part1 = null;
					part2 = null;
					intersection1 = IntersectionPoint.zero;
					intersection2 = IntersectionPoint.zero;
					return new SliceResult(false, false);
				}

				int index1 = -1;
				int index2 = -1;
				// Locate each chosen crossing in the nearest-first list by exact coordinates.
				for (int k = 0; k < tmpDistOrderedIntersections.Count; k++)
				{
					if (_intersection1.x == tmpDistOrderedIntersections[k].x && _intersection1.y == tmpDistOrderedIntersections[k].y)
					{
						index1 = k;
					}
					if (_intersection2.x == tmpDistOrderedIntersections[k].x && _intersection2.y == tmpDistOrderedIntersections[k].y)
					{
						index2 = k;
					}
				}

				// if second item comes first on the ordered intersections list, we need to change facing to the right
				// in other words it's clock wise slicing
				if (index2 <= index1)
					sliceFacingRight = !sliceFacingRight;

				// _intersection.index is the index of the first point of the line segment that's first detected for the intersection point (if there is double or more)
				if (firstShapeIsToTheRightOfCut == sliceFacingRight ? usingFirstShape : !usingFirstShape)
				{
					// The condition parses as (firstShapeIsToTheRightOfCut == sliceFacingRight) ?
					// usingFirstShape : !usingFirstShape. Because GetSlices reports true on
					// success, sliceFacingRight is true here exactly when _intersection1 lies
					// nearer the cut start than _intersection2.
					part1 = slice1;
					part2 = slice2;
					
					// Only the piece returned as part1 is checked for tangling.
					if (slicesResult.isSlice1Tangled)
					{
						CleanUpAfterSlice();
						
						part1 = null;
						part2 = null;
						intersection1 = IntersectionPoint.zero;
						intersection2 = IntersectionPoint.zero;
						return new SliceResult(false, true);
					}
					// Here intersection1 gets the crossing with the lower vertex index; the other
					// branch gives it the higher one.
					if (_intersection1.index < _intersection2.index)
					{
						intersection1 = _intersection1;
						intersection2 = _intersection2;
					}
					else
					{
						intersection1 = _intersection2;
						intersection2 = _intersection1;
					}
				}
				else
				{	
					part1 = slice2;
					part2 = slice1;

					if (slicesResult.isSlice2Tangled)
					{
						CleanUpAfterSlice();
						
						part1 = null;
						part2 = null;
						intersection1 = IntersectionPoint.zero;
						intersection2 = IntersectionPoint.zero;
						return new SliceResult(false, true);
					}
					if (_intersection1.index < _intersection2.index)
					{
						intersection1 = _intersection2;
						intersection2 = _intersection1;
					}
					else
					{
						intersection1 = _intersection1;
						intersection2 = _intersection2;
					}
				}

				// A second piece of two points or fewer encloses no area.
				if(part2 == null || part2.Length <= 2)
				{
					return new SliceResult(false, false);
				}

				return new SliceResult(true, false);
			}
			else
			{
				part1 = null;
				part2 = null;
				intersection1 = IntersectionPoint.zero;
				intersection2 = IntersectionPoint.zero;
				return new SliceResult(false, false);
			}
		}
		finally
		{
			// Runs on every exit, so the shared intersection lists never carry over to the next
			// call.
			CleanUpAfterSlice();
		}
	}	
	/// <summary>
	/// Collects each crossing of p1-p2 with every outline edge, including the closing edge from the
	/// last point to the first. A crossing with exactly the same coordinates as an earlier one is
	/// kept once. intersections keeps edge order, and distanceOrderedIntersections stays sorted by
	/// squared distance from p1.
	/// </summary>
	static void GetSegmentIntersectionPoints(Vector2 p1, Vector2 p2, ShapePoint[] shapePoints, List<IntersectionPoint> intersections, List<IntersectionPoint> distanceOrderedIntersections, MCShape.ShapeLayer shapeLayer)
	{
		intersections.Clear();

		// When Slice passes tmpIntersections as intersections, this clears the same list again.
		tmpIntersections.Clear();
		distanceOrderedIntersections.Clear();
		float distance = 0;
		int index = 0;
		for (int i = 0, j = shapePoints.Length; i < j; i++)
		{
			Debug.DrawRay(p1, p2, Color.red);

			var _p1 = shapePoints[i];
			var _p2 = shapePoints[(i + 1) % j];

			IntersectionPoint intersection;
			if (iMath.SegmentsIntersection(p1, p2, _p1, _p2, out intersection))
			{
				bool contains = false;
				foreach (var item in intersections)
				{
					if (item.x == intersection.x && item.y == intersection.y)
					{
						contains = true;
						break;
					}
				}
				if (!contains)
				{
					distance = iMath.DistanceSquared(p1, new Vector2(intersection.x, intersection.y));

					// sort according to distance
					for (index = 0; index < tmpDistances.Count; index++)
					{
						if (distance <= tmpDistances[index])
							break;
					}

					// Both lists get the same insertion index, so they stay parallel. Example:
					// distances 1 and 4 plus a new 3 give index 1 and the order 1, 3, 4. A tie is
					// inserted before the equal entry.
					tmpDistances.Insert(index, distance);

					distanceOrderedIntersections.Insert(index, intersection);
                    
					intersections.Add(intersection);
				}
			}
		}

		tmpDistances.Clear();
	}

	/// <summary>
	/// Tests the edge into index1, the edge from index1 to index2 and the edge out of index2
	/// against every outline edge except each one's own and its neighbours. A missing or
	/// out-of-range index counts as tangled. The indices are put in ascending order unless index2
	/// is 0, which lets the middle edge be the closing edge.
	/// </summary>
	static bool AreAddedEdgesTangled(List<ShapePoint> shapePoints, int index1, int index2)
	{
		if (index1 == index2)
			Debug.LogError("AreAddedEdgesTangled - index1 == index2 == " + index1);

		if (index1 == -1 || index2 == -1 || index1 >= shapePoints.Count || index2 >= shapePoints.Count)
		{
			return true;
		}
		if (index1 > index2 && index2 != 0)
		{
			Utils.Swap(ref index1, ref index2);
		}

		// Wraparound: when index1 is 0, its previous point is the last one; when index2 is last,
		// its next point is 0.
		int prevIndex1 = index1 != 0 ? index1 - 1 : shapePoints.Count - 1;
		int nextIndex2 = index2 != shapePoints.Count - 1 ? index2 + 1 : 0;

		int pointCount = shapePoints.Count;
		Vector2 prevIndex1Point = shapePoints[prevIndex1].ToVector2();
		Vector2 index1Point = shapePoints[index1].ToVector2();
		Vector2 index2Point = shapePoints[index2].ToVector2();
		Vector2 nextIndex2Point = shapePoints[nextIndex2].ToVector2();

		bool tangled = false;
		for (int i = 0; i < pointCount; i++)
		{
			ShapePoint p1 = shapePoints[i];
			ShapePoint p2 = shapePoints[(i + 1) % pointCount];
			IntersectionPoint intersection;
			if (ShouldCheckWhetherEdgeTangled(pointCount, prevIndex1, i) && iMath.SegmentsIntersection(prevIndex1Point, index1Point, p1, p2, out intersection))
			{
				tangled = true;
				break;
			}
			if (ShouldCheckWhetherEdgeTangled(pointCount, index1, i) && iMath.SegmentsIntersection(index1Point, index2Point, p1, p2, out intersection))
			{
				tangled = true;
				break;
			}
			if (ShouldCheckWhetherEdgeTangled(pointCount, index2, i) && iMath.SegmentsIntersection(index2Point, nextIndex2Point, p1, p2, out intersection))
			{
				Debug.Log(index2Point.ToString() + ", " + nextIndex2Point.ToString() + " == " + p1.ToString() + ", " + p2.ToString());
				tangled = true;
				break;
			}
		}
		return tangled;
	}

	/// <summary>
	/// Skips the edge itself and the edges just before and after it, with wraparound, because they
	/// share an endpoint with it. Example: with length 5, edge 0 skips i = 0, 4 and 1.
	/// </summary>
	static bool ShouldCheckWhetherEdgeTangled(int length, int edgeToCheckStartIndex, int i)
	{
		if (edgeToCheckStartIndex == i) return false;

		if (edgeToCheckStartIndex == 0)
		{
			if (i == length - 1) return false;
		}
		else if (i == edgeToCheckStartIndex - 1) return false;

		if (edgeToCheckStartIndex == length - 1)
		{
			if (i == 0) return false;
		}
		else if (edgeToCheckStartIndex + 1 == i) return false;

		return true;
	}

	/// <summary>
	/// Splits the outline at two crossings whose index is the vertex found by GetRealPointIndex.
	/// With vertices v0..v5, P1 on edge 1 and P2 on edge 4, slice1 is v0, v1, P1, P2, v5 and slice2
	/// is P1, v2, v3, v4, P2. firstShapeIsToTheRightOfCut is false on failure and true on success.
	/// </summary>
	static GetSlicesResult GetSlices(IntersectionPoint point1, IntersectionPoint point2, ShapePoint[] shapePoints, out ShapePoint[] slices1, out ShapePoint[] slices2, out bool firstShapeIsToTheRightOfCut)
	{
		slices1 = slices2 = null;

		var result = new GetSlicesResult();

		point1.index = GetRealPointIndex(point1, shapePoints);
		point2.index = GetRealPointIndex(point2, shapePoints);

		firstShapeIsToTheRightOfCut = false;
		if (point1.index == -1 || point2.index == -1)
		{
			result.success = false;
			return result;
		}

		firstShapeIsToTheRightOfCut = true;
		int length = shapePoints.Length;

		IntersectionPoint firstPoint = point1;
		IntersectionPoint lastPoint = point2;

		if (point1.index >= point2.index)
		{
			firstPoint = point2;
			lastPoint = point1;
		}

		int newPointsListIndex = 0;
		var firstPoint1 = new ShapePoint() { x = -1, y = -1 };
		var lastPoint1 = new ShapePoint() { x = -1, y = -1 };
		firstPoint1.index = -1;
		lastPoint1.index = -1;

		ShapePoint addedPoint;
		for (int i = 0; i < length; i++)
		{
			addedPoint = shapePoints[i];
			if (addedPoint.index != i)
				Debug.LogError(addedPoint.index + ", " + i);
			addedPoint.index = newPointsListIndex++;
			tmpSlicePoints1.Add(addedPoint);

			if (firstPoint.index == i)
			{
				firstPoint1 = new ShapePoint(firstPoint.x, firstPoint.y, ShapePointType.Normal, newPointsListIndex++);
				lastPoint1 = new ShapePoint(lastPoint.x, lastPoint.y, lastPoint.type, newPointsListIndex++);

				tmpSlicePoints1.Add(firstPoint1);
				tmpSlicePoints1.Add(lastPoint1);

				// Skip the vertices between the crossings; the loop increment resumes at
				// lastPoint.index + 1.
				i = lastPoint.index;
			}
		}

		int oldCount = tmpSlicePoints1.Count;
		ClearDublicatePoints(ref tmpSlicePoints1);

		// Deduplication shifts positions, so the inserted points are found again by coordinates to
		// get their new index.
		if (tmpSlicePoints1.Count != oldCount)
		{
			oldCount = tmpSlicePoints1.Count;
			for (int k = 0; k < oldCount; k++)
			{
				var p = tmpSlicePoints1[k];
				if (firstPoint1.x == p.x && firstPoint1.y == p.y)
				{
					firstPoint1 = p;
				}
				if (lastPoint1.x == p.x && lastPoint1.y == p.y)
				{
					lastPoint1 = p;
				}
			}
		}

		result.isSlice1Tangled = AreAddedEdgesTangled(tmpSlicePoints1, firstPoint1.index, lastPoint1.index);

		newPointsListIndex = 0;
		addedPoint = new ShapePoint(firstPoint.x, firstPoint.y, firstPoint.type, newPointsListIndex++);
		tmpSlicePoints2.Add(addedPoint);
		firstPoint1 = addedPoint;

		for (int i = firstPoint.index + 1; i < length; i++)
		{
			addedPoint = shapePoints[i];
			addedPoint.index = newPointsListIndex++;
			tmpSlicePoints2.Add(addedPoint);

			if (lastPoint.index == i)
			{
				addedPoint = new ShapePoint(lastPoint.x, lastPoint.y, ShapePointType.Normal, newPointsListIndex++);
				lastPoint1 = addedPoint;
				tmpSlicePoints2.Add(addedPoint);
				break;
			}
		}

		oldCount = tmpSlicePoints2.Count;
		ClearDublicatePoints(ref tmpSlicePoints2);

		if (tmpSlicePoints2.Count != oldCount)
		{
			oldCount = tmpSlicePoints2.Count;
			for (int k = 0; k < oldCount; k++)
			{
				var p = tmpSlicePoints2[k];
				if (firstPoint1.x == p.x && firstPoint1.y == p.y)
				{
					firstPoint1 = p;
				}
				if (lastPoint1.x == p.x && lastPoint1.y == p.y)
				{
					lastPoint1 = p;
				}
			}
		}

		// Passing last then first leaves index2 at 0, so no swap happens and the closing edge is
		// tested as the cut.
		result.isSlice2Tangled = AreAddedEdgesTangled(tmpSlicePoints2, lastPoint1.index, firstPoint1.index);

		ClearDublicatePoints(ref tmpSlicePoints1);
		ClearDublicatePoints(ref tmpSlicePoints2);
		slices1 = tmpSlicePoints1.ToArray();
		slices2 = tmpSlicePoints2.ToArray();
		tmpSlicePoints1.Clear();
		tmpSlicePoints2.Clear();

		result.success = true;

		return result;
	}

	/// <summary>
	/// Removes runs of neighbouring points with equal coordinates in place, keeping the first point
	/// of each run and setting each moved point's index to its new position. Example: A, A, B, B, C
	/// becomes A, B, C, with B at 1 and C at 2. The last and first points are not compared with
	/// each other.
	/// </summary>
	static void ClearDublicatePoints(ref List<ShapePoint> array)
	{
		if (array.Count > 1)
		{

			int index = 0;
			for (int i = 1; i < array.Count; i++)
			{
				var p1 = array[i];

				var p2 = array[index];

				if (p2.x == p1.x && p2.y == p1.y)
					continue;
				else
				{
					if (index != i)
					{
						p1.index = index + 1;
						array[index + 1] = p1;
					}
					index++;
					continue;
				}

			}
			index++;
			if (index < array.Count)
				array.RemoveRange(index, array.Count - index);
		}
	}
	/// <summary>
	/// Returns the first shape point equal to either the ox/oy pair or the x/y pair of the
	/// crossing, or -1 when none matches; GetSlices fails the cut on -1.
	/// </summary>
	static int GetRealPointIndex(IntersectionPoint intersectionPoint, ShapePoint[] shapePoints)
	{
		for (int i = 0; i < shapePoints.Length; i++)
		{
			var shapePoint = shapePoints[i];

			if (shapePoint.x == intersectionPoint.ox && shapePoint.y == intersectionPoint.oy
				|| shapePoint.x == intersectionPoint.x && shapePoint.y == intersectionPoint.y)
				return i;
		}
		
		return -1;
	}
}
