/*
 * Emits a single burst of grey smoke at random points inside an obstacle's outline, drifting
 * toward negative z.
 */
using UnityEngine;

public class ObstacleSmoke : MonoBehaviour {
	private ParticleSystem ps;

	private void Awake() {
		ps = GetComponent<ParticleSystem>();
	}

	public void Play(ObstacleShape obstacleShape) {
		Vector3[] vertices;
		int[] triangles;
		miraTo.iMath.Triangulate(obstacleShape.shapePoints, out vertices, out triangles);

		// Uses at least 50 particles, otherwise 200 per unit of area: an area of 0.1 gives 50 and
		// an area of 1 gives 200.
		var lastParticleCount = Mathf.Max(50, (int)(obstacleShape.currentArea*200f));
		
		for (var i = 0; i < lastParticleCount; i++) {
			var colorRand = Random.Range(0f, 1f);
			var param = new ParticleSystem.EmitParams();
			param.position = miraTo.iMath.GetRandomPointInPolygon(triangles, vertices);
			param.velocity = new Vector3(
				Random.Range(0.5f, 0.75f)*(Random.Range(0, 2)==0? 2f : -1f), 
				Random.Range(0.5f, 0.75f)*(Random.Range(0, 2)==0? 1f : -1f), 
				-2f);
			param.startSize = Random.Range(0.15f, 0.3f);
			param.startLifetime = Random.Range(0.75f, 1.5f);
			// One random value sets all three channels, so each puff is a grey from black to 120.
			param.startColor = new Color32((byte)(120f*colorRand), (byte)(120f*colorRand), (byte)(120f*colorRand), 255);
			param.rotation = Random.Range(0f, 360f);
			ps.Emit(param, 1);
		}
	}
}
