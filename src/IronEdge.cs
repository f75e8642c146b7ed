/*
 * An obstacle that caches the squared length of its shape's edges on each size update. When
 * isDebugMode is set, it draws its closed outline in red each frame.
 */
using System;
using UnityEngine;
using GameLogic;
using miraTo;

public class IronEdge : BaseObstacle{
	private float _lengthSqr;
	public float lengthSqr {
		get {
			return _lengthSqr;
		}
	}

	private const float defaultWidth = 0.12f;
	
	[NonSerialized]
	public bool isDebugMode;

	public void Init(GameController controller, BoundaryShape boundaryShape, Transform parent, int pointIndex) {
	}
	
	protected override void Update(){
		base.Update();
		
		if(isDebugMode){
			int nextI = 0;
			var points = _shape.shapePoints;
			var count = points.Length;
			for(int i=0; i<count; i++){
				nextI = (i+1)%count;
				Debug.DrawLine(
					new Vector3(points[i].x, points[i].y, transform.position.z),
					new Vector3(points[nextI].x, points[nextI].y, transform.position.z),
					Color.red);
			}
		}
	}

	public override void UpdateSizes() {
		base.UpdateSizes();
		
		if(_shape != null){
			var points = _shape.shapePoints;
			if(points.Length>3){
				// With four or more points it averages the squared lengths of edges 0–1 and 2–3;
				// with fewer it uses edge 0–1 alone.
				_lengthSqr = (ShapePoint.DistanceSquared(points[0], points[1])+ShapePoint.DistanceSquared(points[2], points[3]))*0.5f;
			}else{
				_lengthSqr = ShapePoint.DistanceSquared(points[0], points[1]);
			}
		}
	}
	
	public override void Detach() {
		// Shadow casting is switched on before the base Detach runs.
		_shape.meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
		base.Detach();
	}
}
