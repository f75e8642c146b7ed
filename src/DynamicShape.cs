/*
 * Holds a closed polygon outline as ShapePoint values, plus a child Shape object whose mesh
 * MeshCreator builds. A segment is tested against the outline edges, and GetSlices splits the
 * outline into two point arrays at two intersections. CutShape and CutShape2 cut the mesh, and
 * UpdateMaterials keeps the renderer's materials matched to the mesh's material types. Init must
 * run first, since the other methods read the points, mesh components and scratch lists it
 * creates. Indexify stamps array positions that GetSlices uses to map intersection indices back to
 * points.
 */
using UnityEngine;
using System.Collections.Generic;
using i = miraTo.iMath;
using IntersectionPoint = miraTo.IntersectionPoint;
using ShapePoint        = miraTo.ShapePoint;
using ShapePointType    = miraTo.ShapePointType;
using Utils             = miraTo.Utils;

public static class Slice_VectorExtend {
	
	/// <summary>
	/// True only when both components are below 0.001 in magnitude, e.g. (0.0005, -0.0009).
	/// </summary>
	public static bool IsTooSmall(this Vector2 vec) {
		return Mathf.Abs(vec.x) < 0.001f && Mathf.Abs(vec.y) < 0.001f;
	}
}



public class DynamicShape : MonoBehaviour {
	protected GameObject _shape;
	public GameObject shape {
		get {
			return _shape;
		}
	}
	
	protected MeshRenderer _meshRenderer;
	protected MeshCreator _meshCreator;
	protected MeshFilter _meshFilter;
	
	protected Material[] _shapeMaterials;
	protected ShapePoint[] _shapePoints;
	
	protected List<float> tmpDistances;
	protected List<ShapePoint> tmpSlicePoints1;
	protected List<ShapePoint> tmpSlicePoints2;
	
	public ShapePoint[] shapePoints {
		get {
			return _shapePoints;
		}
	}
	
	public Material[] shapeMaterials {
		get {
			return _shapeMaterials;
		}
	}

	public MeshFilter meshFilter {
		get { 
			return _meshFilter; 
		}
	}
	
	public MeshRenderer meshRenderer {
		get {
			return _meshRenderer;
		}
	}

	public MeshCreator meshCreator {
		get {
			return _meshCreator;
		}
	}
	
	
	public DynamicShape Init(ShapePoint[] points, Material[] materials, MeshCreatorSettings meshSettings, MeshCreator mainMeshCreator = null) {
		_shapePoints    = points;
		_shapeMaterials = materials;
		
		_shape = new GameObject("Shape");
		_shape.layer = gameObject.layer;
		_shape.transform.SetParent(transform);
		_shape.transform.localPosition = Vector3.zero;
		
		// An existing MeshCreator is reused and only its settings are replaced.
		if (_meshCreator == null) _meshCreator = _shape.AddComponent<MeshCreator>();
		_meshCreator.settings = meshSettings;
		
		_meshFilter   = _shape.GetComponent<MeshFilter>();
		_meshRenderer = _shape.GetComponent<MeshRenderer>();
		
		CreateShape(points, mainMeshCreator);
		
		// The scratch lists get room for a quarter more points than the outline, e.g. 8 points
		// give capacity 10, since a slice adds cut points.
		int maxSize = (int) (shapePoints.Length * 1.25F);
		tmpSlicePoints1 = new List<ShapePoint>(maxSize);
		tmpSlicePoints2 = new List<ShapePoint>(maxSize);
		tmpDistances    = new List<float>(maxSize);
		
		return this;
	}

	protected virtual void Awake() {

	}

	protected virtual void Start() {

	}

	protected virtual void Update() {

	}
	
	protected void CreateShape(ShapePoint[] points, MeshCreator mainMeshCreator = null) {
		// With a main MeshCreator the mesh is built from it and the points are not read; otherwise
		// the outline is flattened to z = 0.
		if (mainMeshCreator != null) {
			_meshCreator.Create(mainMeshCreator);
		} else {
			int length = points.Length;
			Vector3[] vectors = new Vector3[length];
			for (int i=0; i<length; i++) {
				vectors[i] = new Vector3(points[i].x, points[i].y, 0f);
			}
			
			_meshCreator.Create(vectors);
		}
		
		UpdateMaterials();
	}
	
	protected void CutShape(ShapePoint[] part1, Vector2 p1, Vector2 p2, bool usingFirstShape, bool isCWCut, MeshCreator mainMeshCreator = null) {
		_meshCreator.Cut(p1, p2, usingFirstShape, isCWCut);
		
		UpdateMaterials();
	}

	protected void CutShape2(SliceInfo sliceInfo, Vector2 p1, Vector2 p2, bool usingFirstShape, bool isCWCut, MeshCreator mainMeshCreator = null) {
		_meshCreator.Cut2(sliceInfo, p1, p2, usingFirstShape, isCWCut);
		
		UpdateMaterials();
	}
	
	protected void UpdateMaterials() {
		List<MeshCreator.MCMaterialType> mcMaterialTypes = _meshCreator.materialTypes;
		// Only the number of material types is compared, so the array is rebuilt only when that
		// count differs from the renderer's.
		if (mcMaterialTypes.Count == _meshRenderer.sharedMaterials.Length) return;
		
		Material[] materials = new Material[mcMaterialTypes.Count];
		
		int matIndex = 0;
		// Materials are packed in Bottom, Top, Cut order from _shapeMaterials 0, 1 and 2; types
		// Top and Cut alone give [_shapeMaterials[1], _shapeMaterials[2]].
		if (mcMaterialTypes.Contains(MeshCreator.MCMaterialType.Bottom)) {
			materials[matIndex++] = _shapeMaterials[0];
		}
		if (mcMaterialTypes.Contains(MeshCreator.MCMaterialType.Top)) {
			materials[matIndex++] = _shapeMaterials[1];
		}
		if (mcMaterialTypes.Contains(MeshCreator.MCMaterialType.Cut)) {
			materials[matIndex++] = _shapeMaterials[2];
		}
		
		_meshRenderer.materials = materials;
	}
	
	private ShapePoint[] CreateShapePointsFromDownVertices(Vector3[] downVertices) {
		int shapePointIndex = 0, shapePointsLength = _shapePoints.Length;
		
		ShapePointType shapePointType = ShapePointType.Normal;
		ShapePoint[] newShapePoints = new ShapePoint[downVertices.Length];
		for (int i=0; i<downVertices.Length; i++) {
			Vector3 v = downVertices[i];
			newShapePoints[i] = new ShapePoint(v.x, v.y, shapePointType, i, false);
			
			i++;
			
			ShapePoint shapePoint1 = _shapePoints[shapePointIndex];
			ShapePoint shapePoint2 = _shapePoints[(shapePointIndex + 1) % shapePointsLength];
			v = downVertices[i];
			newShapePoints[i] = new ShapePoint(v.x, v.y, shapePoint1.type, i, shapePoint1.isCut);
			
			shapePointType = shapePoint1.type == ShapePointType.Iron && shapePoint2.type == ShapePointType.Iron 
				? ShapePointType.Iron
					: ShapePointType.Normal;
			
			shapePointIndex++;
		}
		
		return newShapePoints;
	}

	public void GetSegmentIntersectionPoints(Vector2 point1, Vector2 point2, ref List<IntersectionPoint> intersections) {
		Indexify();
		
		int shapePointsLength = _shapePoints.Length;
		
		int index, shapePointIndex = 0;
		
		// Each edge runs from a point to the next one, wrapping from the last point to the first,
		// and is tested with tolerance 0.1.
		for (index = 0; index < shapePointsLength; index++) {
			ShapePoint shapePoint1 = _shapePoints[index];
			ShapePoint shapePoint2 = _shapePoints[(index + 1) % shapePointsLength];
			IntersectionPoint intersectionPoint;
			
			if (i.SegmentsIntersection(point1, point2, shapePoint1, shapePoint2, out intersectionPoint, 0.1F)) {
				float dist = i.DistanceSquared(point1, new Vector2(intersectionPoint.x, intersectionPoint.y));
				// This is an insertion sort by squared distance from point1, with tmpDistances
				// kept parallel to intersections, so the list ends nearest first. The caller's
				// list must start aligned with tmpDistances, e.g. both empty.
				for (shapePointIndex = 0; shapePointIndex < intersections.Count && dist > tmpDistances[shapePointIndex]; shapePointIndex++) {}
				tmpDistances.Insert(shapePointIndex, dist);
				intersections.Insert(shapePointIndex, intersectionPoint);
			}
		}
		
		if (shapePointIndex > 0) {
			tmpDistances.Clear();
		}
	}
	
	/// <summary>
	/// Returns the first hit in outline order, not the nearest; with no hit it returns false and
	/// IntersectionPoint.zero.
	/// </summary>
	public bool GetSegmentIntersectionPoint(Vector2 point1, Vector2 point2, out IntersectionPoint intersection) {
		int shapePointsLength = _shapePoints.Length;
		
		for (int index = 0; index < shapePointsLength; index++) {
			ShapePoint shapePoint1 = _shapePoints[index];
			ShapePoint shapePoint2 = _shapePoints[(index + 1) % shapePointsLength];
			
			if (i.SegmentsIntersection(point1, point2, shapePoint1, shapePoint2, out intersection, 0.1F)) {
				return true;
			}
		}
		
		intersection = IntersectionPoint.zero;
		return false;
	}
	
	public bool GetSlices(IntersectionPoint inP1, IntersectionPoint inP2, out SliceInfo res) {
		res           = new SliceInfo();
		res.isCWCut   = false;
		res.part1     = null;
		res.part2     = null;
		
		// Intersection indices are matched against the tmpIndex values stamped by Indexify. An
		// unmatched index, or two cuts on the same edge, returns false with both parts null.
		inP1.index = GetRealPointIndex(inP1);
		inP2.index = GetRealPointIndex(inP2);
		if (inP1.index == -1 || inP2.index == -1 || inP1.index == inP2.index) {
			return false;
		}
		
		// The intersections are ordered so that p1 lies on the earlier edge; isCWCut records
		// whether they were already given in that order.
		res.isCWCut = inP1.index < inP2.index;
		
		IntersectionPoint p1, p2;
		if (res.isCWCut) {
			p1 = inP1;
			p2 = inP2;
		} else {
			p1 = inP2;
			p2 = inP1;
		}
		
		ShapePoint sp1 = _shapePoints[p1.index];
		ShapePoint sp2 = _shapePoints[p2.index];
		bool sp1isCut  = sp1.isCut;
		bool sp2isCut  = sp2.isCut;
		
		int pointIndex = 0,
		    shapePointsLength = _shapePoints.Length,
		    i;
		
		// part1 walks the outline; after p1's edge start it adds both cut points and jumps to p2's
		// edge start. E.g. points 0 to 5 cut on edges 1 and 4 give 0, 1, P1, P2, 5.
		for (i = 0; i < shapePointsLength; i++) {
			ShapePoint shapePoint = _shapePoints[i];
			
			shapePoint.index = pointIndex++;
			tmpSlicePoints1.Add(shapePoint);
			
			if (p1.index == i) {
				// The point that opens the new cut edge is Normal with isCut true; P2 takes p2's
				// type and the isCut flag of the point that starts its edge.
				tmpSlicePoints1.Add(new ShapePoint(p1.x, p1.y, ShapePointType.Normal, pointIndex++, true));
				tmpSlicePoints1.Add(new ShapePoint(p2.x, p2.y, p2.type, pointIndex++, sp2isCut));
				i = p2.index;
			} 
		}
		
		pointIndex = 0;
		// part2 runs from P1 through the points after p1's edge start up to p2's edge start, then
		// P2; the example above gives P1, 2, 3, 4, P2, and the closing edge from P2 back to P1 is
		// the cut.
		tmpSlicePoints2.Add(new ShapePoint(p1.x, p1.y, p1.type, pointIndex++, sp1isCut));
		for (i = p1.index + 1; i < shapePointsLength; i++) {
			ShapePoint shapePoint = _shapePoints[i];
			shapePoint.index = pointIndex++;
			tmpSlicePoints2.Add(shapePoint);
			
			if (p2.index == i) {
				tmpSlicePoints2.Add(new ShapePoint(p2.x, p2.y, ShapePointType.Normal, pointIndex++, true));
				break;
			}
		}
		
		// Both parts are compacted before being copied out, and the scratch lists are cleared
		// afterwards so the next call starts empty.
		ClearDublicatePoints(tmpSlicePoints1);
		ClearDublicatePoints(tmpSlicePoints2);

		res.part1 = tmpSlicePoints1.ToArray();
		res.part2 = tmpSlicePoints2.ToArray();
		
		tmpSlicePoints1.Clear();
		tmpSlicePoints2.Clear();
		
		return true;
	}
	
	private void ClearDublicatePoints(List<ShapePoint> array) {
		// Lists of three or fewer points are left untouched.
		if (array.Count <= 3) return;
		
		// clear duplicates..
		int aIndex = 0;
		for (int i = 1; i < array.Count; i++) {
			ShapePoint preShapePoint = array[i];
			ShapePoint curShapePoint = array[aIndex];
			
			// Consecutive points with exactly equal coordinates collapse to the first of them, so
			// A, A, B, C becomes A, B, C; only neighbours are compared, never the last point with
			// the first.
			if (curShapePoint.x != preShapePoint.x || curShapePoint.y != preShapePoint.y) {
				if (aIndex != i) array[aIndex + 1] = array[i];
				aIndex++;
			}
		}
		aIndex++;
		
		if (aIndex < array.Count) array.RemoveRange(aIndex, array.Count - aIndex);
	}
	
	public bool PointIsInside(Vector2 point) {
		return i.PointInPolygon(point, _shapePoints);
	}
	
	public bool MeshDoesAllowCut(Vector3 slashPoint1, Vector3 slashPoint2, bool usingFirstShape, SliceInfo res) {
		return _meshCreator.DoesAllowCut(slashPoint1, slashPoint2, usingFirstShape, res);
	}
	
	public Vector3 GetShapeCenter() {
		ShapePoint[] sps = _shapePoints;
		
		Vector2 center = new Vector2(0f, 0f);
		// This is the plain mean of the vertices, not the area centroid; an empty outline gives
		// NaN.
		for (int i = 0; i < sps.Length; i++) {
			center += sps[i].ToVector2();
		}
		center /= sps.Length;

		return new Vector3(center.x, center.y, 0.0F);
	}
	
	public Bounds GetShapeBounds() {
		ShapePoint[] sps = _shapePoints;
		
		// Starts from a 0.1 box at the first point, so at least one point is required.
		Bounds bounds = new Bounds(sps[0].ToVector2(), new Vector3(0.1F, 0.1F, 0.1F));
		for (int i=1; i<sps.Length; i++) {
			bounds.Encapsulate(sps[i].ToVector2());
		}
		
		return bounds;
	}
	
	public void Indexify() {
		int length = _shapePoints.Length;
		for (int i = 0; i < length; i++){
			_shapePoints[i].tmpIndex = i;
		}
	}
	
	private int GetRealPointIndex(IntersectionPoint item) {
		int length = _shapePoints.Length;
		for (int i = 0; i < length; i++){
			if (_shapePoints[i].tmpIndex == item.index) {
				return i;
			}
		}
		return -1;
	}
}
