/*
 * A polygon obstacle with two outlines: oShapePoints in local, unrotated coordinates and
 * _shapePoints placed by position and angle. Each Slice takes the two intersections nearest the
 * slash start, keeps one part, rebuilds the local outline and area, and spawns an object for the
 * other part. The first Slice cuts the mesh through MeshCreator and builds a RemovedObstacle. The
 * second splits the mesh into ShatterTool hulls and needs InitShatterToolkit to have run.
 */
using UnityEngine;
using System.Collections.Generic;
using miraTo;
using ShatterToolkit;

public class ObstacleShape : DynamicShape {
	public enum enType {
        [Header("订书钉1")]
		Staple_1,
        [Header("圆钉")]
		Pushpin,
		[Header("飞机")]
		Airplanes
	}
	
	private ShapePoint[] oShapePoints;
	
	private Vector3 _position;
	public Vector3 position {
		get {
			return _position;
		}
	}
	
	private float _angle;
	private float _orginalArea, _currentArea;
	public float orginalArea {
		get {
			return _orginalArea;
		}
	}
	
	public float currentArea {
		get {
			return _currentArea;
		}
	}
	
	/// <summary>
	/// The fraction of area left; 3 out of 4 gives 0.75.
	/// </summary>
	public float areaPercentage {
		get {
			return _currentArea / _orginalArea;
		}
	}
	
	protected ShatterTool _shatter;
	public ShatterTool shatter {
		get {
			return _shatter;
		}
	}
	
	[Header("Materials")]
	public Material backMaterial;
	public Material frontMaterial;
	public Material insideMaterial;
	
	MeshCreatorSettings meshSettings = new MeshCreatorSettings(0F, 1F);
	
	public ObstacleShape Init(Vector3[] points, Vector2 position, float angle) {
		int length   = points.Length;
		var shapePoints = new ShapePoint[length];
		for (var i=0; i<length; i++) {
			shapePoints[i] = new ShapePoint(points[i].x, points[i].y, ShapePointType.Normal, i, false);
		}
		
		// Ordering back, front, inside puts them at indices 0, 1 and 2, which UpdateMaterials uses
		// for Bottom, Top and Cut.
		Material[] materials = new Material[3] { 
			backMaterial, frontMaterial, insideMaterial
		};
		
		base.Init(shapePoints, materials, meshSettings);

		// The local outline is copied before the points are moved into place, and both areas are
		// then measured on the placed outline.
		oShapePoints = (ShapePoint[]) _shapePoints.Clone();
		UpdateShapePointsByPositionAndAngle(position, angle);

		_orginalArea = _currentArea = iMath.ShapeArea(_shapePoints);

		return this;
	}
	
	public void InitShatterToolkit() {
		if (_shatter != null) return;
		
		_shatter = _shape.AddComponent<ShatterTool>();
		_shatter.FillCut                          = true;
		_shatter.SendPreSplitMessage              = true;
		_shatter.SendPostSplitMessage             = true;
		_shape.AddComponent<TargetUvMapper>();
		_shape.AddComponent<ShatterToolkit.Helpers.HierarchyHandler>();
	}
	
	public void UpdateShapePointsByPositionAndAngle(Vector3 position, float angle) {
		// Position and angle start at zero, so a zero placement skips the loop and leaves the
		// points equal to the local ones, which gives the same result. Only x and y of the
		// position are compared.
		if (_position.x == position.x && _position.y == position.y && _angle == angle) return;
		
		this._position = position;
		this._angle    = angle;
		
		for (int i = 0; i < oShapePoints.Length; i++) {
			// Each local point is rotated about the local origin, then shifted by the position.
			var a = ShapePoint.Rotate(oShapePoints[i], angle) + (Vector2) position;
			_shapePoints[i] = a;
		}
	}
	
	private List<IntersectionPoint> tmpIntersections = new List<IntersectionPoint>(3);
	public bool Slice(Vector2 point1, Vector2 point2, ShapePoint[] shapePoints, bool isRemovedShapePoints, out RemovedObstacle removedObstacle) {
		GetSegmentIntersectionPoints(point1, point2, ref tmpIntersections);
		if (tmpIntersections.Count > 1) {
			IntersectionPoint p1 = tmpIntersections[0], 
				p2 = tmpIntersections[1];
			
			SliceInfo result;
			GetSlices(p1, p2, out result);
			if (result.part1 != null) {
				// Without a reference outline part1 is kept. Otherwise the part whose vertex mean
				// lies inside shapePoints is kept, or the one outside it when isRemovedShapePoints
				// is true.
				bool isPart1 = shapePoints == null || 
					(isRemovedShapePoints ? 
					  !iMath.PointInPolygon(iMath.GetShapeCenter(result.part1), shapePoints) : 
					   iMath.PointInPolygon(iMath.GetShapeCenter(result.part1), shapePoints));
				
				ShapePoint[] part2;
				if (isPart1) {
					_shapePoints = result.part1;
					part2        = result.part2;
				} else {
					_shapePoints = result.part2;
					part2        = result.part1;
				}
				
				_currentArea = iMath.ShapeArea(_shapePoints);
				
				Vector2 apgPosition = (Vector2) _position;
				
				int shapePointsLength = _shapePoints.Length;

				// erase angle
				if (shapePointsLength != oShapePoints.Length) {
					oShapePoints = new ShapePoint[shapePointsLength];
				}
				for (int i = 0; i < shapePointsLength; i++) {
					oShapePoints[i] = ShapePoint.Rotate(_shapePoints[i] - apgPosition, -_angle);
				}
				
				// The removed part is moved into local coordinates in place, since the array is
				// GetSlices' own copy.
				for (int i = 0; i < part2.Length; i++) {
					part2[i]   = ShapePoint.Rotate(part2[i] - apgPosition, -_angle);
				}

				// The slash endpoints, not the intersection points, are converted into local space
				// for the mesh cut.
				Vector2 intersection1 = iMath.RotateVector(point1 - apgPosition, -_angle);
				Vector2 intersection2 = iMath.RotateVector(point2 - apgPosition, -_angle);

				CutShape(oShapePoints, intersection1, intersection2, isPart1, result.isCWCut);
				
				GameObject removedPiece = new GameObject("_Removed_Piece");
				removedPiece.layer      = gameObject.layer;
				removedObstacle         = removedPiece.AddComponent<RemovedObstacle>();
				// The removed piece shares this obstacle's materials, settings, layer and
				// MeshCreator, and copies its world position and rotation.
				removedObstacle.Create(part2, _shapeMaterials, meshSettings, gameObject.layer, _meshCreator);
				
				Transform removedShapeTransform = removedPiece.transform;
				removedShapeTransform.position  = transform.position;
				removedShapeTransform.rotation  = transform.rotation;
				
				// tmpIntersections is emptied on every return, so the next call's insertion sort
				// starts from an empty list.
				tmpIntersections.Clear();
				return true;
			}
		}
		
		removedObstacle = null;
		tmpIntersections.Clear();
		return false;
	}

	public bool Slice(Vector2 point1, Vector2 point2, Plane[] slicePlanes, ShapePoint[] removedShapePoints, out GameObject removedShape) {
		GetSegmentIntersectionPoints(point1, point2, ref tmpIntersections);
		if (tmpIntersections.Count > 1) {
			IList<IHull> hulls;
			_shatter.Split(slicePlanes, out hulls);
			if (hulls.Count > 1) {
				IntersectionPoint p1 = tmpIntersections[0], 
								   p2 = tmpIntersections[1];
				SliceInfo result;
				GetSlices(p1, p2, out result);
				
				// The side whose vertex mean lies outside the removed outline is kept.
				bool isPart1 = !iMath.PointInPolygon(iMath.GetShapeCenter(result.part1), removedShapePoints);
				_shapePoints = isPart1 ? result.part1 : result.part2;
				
				int shapePointsLength = _shapePoints.Length;
				
				oShapePoints = new ShapePoint[shapePointsLength];
				for (int i = 0; i < shapePointsLength; i++) {
					oShapePoints[i] = ShapePoint.Rotate(_shapePoints[i] - (Vector2)_position, -_angle);
				}
				
				_currentArea     = iMath.ShapeArea(_shapePoints);
				
				IHull hull1      = hulls[0];
				IHull hull2      = hulls[1];
				Mesh  mainMesh   = hull1.GetMesh();
				Mesh  removeMesh;
				
				// When isPart1 matches p1's edge coming first, or neither holds, the hulls are
				// swapped; the kept mesh then comes from hulls[1] and the removed mesh from
				// hulls[0].
				if (isPart1 && p1.index < p2.index || 
					!isPart1 && p1.index > p2.index) {
					
					Utils.Swap(ref hull1, ref hull2);
					
					removeMesh  = mainMesh;
					mainMesh    = hull1.GetMesh();
				} else {
					removeMesh  = hull2.GetMesh();
				}
				
				_meshFilter.sharedMesh = mainMesh;
				// The kept hull is handed to the ShatterTool so its hull matches the displayed
				// mesh.
				shatter.SetNewHull(hull1);

				removedShape         = new GameObject("Obstacle_Removed");
				removedShape.layer   = gameObject.layer;
				Transform removedShapeTransform           = removedShape.transform;
				removedShapeTransform.position            = transform.position;
				removedShapeTransform.localScale          = transform.localScale;
				removedShapeTransform.localRotation       = transform.localRotation;
				MeshFilter removedShapeMeshFilter         = removedShape.AddComponent<MeshFilter>();
				removedShapeMeshFilter.sharedMesh         = removeMesh;
				MeshRenderer removedShapeMeshRenderer         = removedShape.AddComponent<MeshRenderer>();
				removedShapeMeshRenderer.sharedMaterials      = _shapeMaterials;

				tmpIntersections.Clear();
				return true;
			}
		}
		removedShape = null;
		tmpIntersections.Clear();
		return false;
	}
}
