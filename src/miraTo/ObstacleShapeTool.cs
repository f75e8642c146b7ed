/*
 * Builds the mesh and collision outline of a chamfered slab: a four-corner top face with slanted
 * ends, walls dropped by height, a ring inset by radiusWidth and lowered by radiusHeight, and a
 * closing bottom face. Only the top corners become Iron shape points. pivot places the origin as a
 * fraction of length, width and total height.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace miraTo{
	internal static class ObstacleShapeTool{
		public static void Make(float length, float width, float height, float radiusWidth, float radiusHeight, 
		                        float leftAngle, float rightAngle, Vector3 pivot,
		                        out Mesh mesh, out ShapePoint[] shapePoints){

			MeshBuilder mb = new MeshBuilder();
			// Negative angles wrap into the 0–180 range: -60 becomes 120.
			if(leftAngle<0f)
				leftAngle = 180f+leftAngle;
			if(rightAngle<0f)
				rightAngle = 180f+rightAngle;
			var angleL = leftAngle*Mathf.Deg2Rad;
			var angleR = rightAngle*Mathf.Deg2Rad;

			Vector3 p0 = new Vector3(-length*pivot.x, width*pivot.y, (height+radiusHeight)*pivot.z);
			Vector3 p1 = p0;
			Vector3 p2 = new Vector3(p0.x+length, p0.y, p0.z);
			// Each end slants by width/tan(angle): 90 keeps it square, while 45 shifts the lower
			// corner by one width.
			Vector3 p3 = new Vector3(p0.x+length-1f/Mathf.Tan(angleR)*width, p0.y-width, p0.z);
			Vector3 p4 = new Vector3(p0.x-1f/Mathf.Tan(angleL)*width, p0.y-width, p0.z);
			
			Vector3 p0Bottom = new Vector3(p0.x, p0.y, p0.z-height);
			Vector3 p1Bottom = new Vector3(p2.x, p2.y, p2.z-height);
			Vector3 p2Bottom = new Vector3(p3.x, p3.y, p3.z-height);
			Vector3 p3Bottom = new Vector3(p4.x, p4.y, p4.z-height);
			Vector3 p4Bottom = new Vector3(p4.x, p4.y, p4.z-height);
			
			// Half of each corner's angle moves the inset ring inward along the corner bisector;
			// for a 90° corner both offsets equal radiusWidth.
			var cAngleL = (180f-leftAngle)*0.5f*Mathf.Deg2Rad;
			var cAngleR = angleR*0.5f;
			var cAngleR2 = (180f-rightAngle)*0.5f*Mathf.Deg2Rad;
			var cAngleL2 = angleL*0.5f;
			
			Vector3 c0 = new Vector3(p0Bottom.x+1f/Mathf.Tan(cAngleL)*radiusWidth, p0Bottom.y-radiusWidth, p0Bottom.z-radiusHeight);
			Vector3 c1 = new Vector3(p1Bottom.x-1f/Mathf.Tan(cAngleR)*radiusWidth, p1Bottom.y-radiusWidth, p1Bottom.z-radiusHeight);
			Vector3 c2 = new Vector3(p2Bottom.x-1f/Mathf.Tan(cAngleR2)*radiusWidth, p2Bottom.y+radiusWidth, p2Bottom.z-radiusHeight);
			Vector3 c3 = new Vector3(p3Bottom.x+1f/Mathf.Tan(cAngleL2)*radiusWidth, p3Bottom.y+radiusWidth, p3Bottom.z-radiusHeight);
			
			// Builds the top face first, then a wall and a chamfer strip for each side, then the
			// bottom face.
			MeshTools.BuildQuad(mb, p4, p3, p2, p1);
			MeshTools.BuildQuad(mb, p1, p2, p1Bottom, p0Bottom);
			MeshTools.BuildQuad(mb, p0Bottom, p1Bottom, c1, c0);
			MeshTools.BuildQuad(mb, p2, p3, p2Bottom, p1Bottom);
			MeshTools.BuildQuad(mb, p1Bottom, p2Bottom, c2, c1);
			MeshTools.BuildQuad(mb, p3, p4, p3Bottom, p2Bottom);
			MeshTools.BuildQuad(mb, p2Bottom, p3Bottom, c3, c2);
			MeshTools.BuildQuad(mb, p4, p1, p0Bottom, p3Bottom);
			MeshTools.BuildQuad(mb, p3Bottom, p0Bottom, c0, c3);
			MeshTools.BuildQuad(mb, c0, c1, c2, c3);
			
			shapePoints = new ShapePoint[]{
				new ShapePoint(p1.x, p1.y, ShapePointType.Iron, 0),
				new ShapePoint(p2.x, p2.y, ShapePointType.Iron, 1),
				new ShapePoint(p3.x, p3.y, ShapePointType.Iron, 2),
				new ShapePoint(p4.x, p4.y, ShapePointType.Iron, 3),
			};
			mesh = mb.CreateMesh();
		}
	}
}
