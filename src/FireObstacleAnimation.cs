/*
 * Emits flame particles at random points inside an obstacle's outline. Init must run first: it
 * triangulates the shape, moves the vertices into the obstacle's local frame plus an offset, and
 * sets the emission rate from its area. Play starts emitting at that rate and Stop tweens the rate
 * to zero. Dissipate also pushes live particles sideways each frame until that tween completes.
 */
using Holoville.HOTween;
using miraTo;
using UnityEngine;
using UnityEngine.Serialization;

public class FireObstacleAnimation : MonoBehaviour {
	private ParticleSystem ps;
	private Tweener tween;
	private bool isPlaying;
	private ObstacleShape shape;
	private Transform shapeTransform;
	private Color32 flameColor = new Color32(255, 255, 255, 255);
	private int[] shapeTriangles;
	private Vector3[] shapeVertices;
	[System.NonSerialized]
	public float maxEmitCount;
	private float oMaxEmitCount;
	private float emitCount;
	private bool isDissipating;
	private Direction dragonBreathDirection;
	
	private void Awake() {
		ps = GetComponent<ParticleSystem>();
	}
	
	public void Init(ObstacleShape obstacleShape, Vector3 offset) {
		shape = obstacleShape;
		shapeTransform = shape.transform;
		// The rate is 1350 particles per second per unit of area: an area of 0.5 gives 675.
		var area = shape.currentArea*6f;
		oMaxEmitCount = 225f*area;
		iMath.Triangulate(obstacleShape.shapePoints, out shapeVertices, out shapeTriangles);
		var zPos = shapeTransform.position.z;
		for (var i = 0; i < shapeVertices.Length; i++) {
			var shapeVertex = shapeVertices[i];
			shapeVertex -= shapeTransform.localPosition;
			shapeVertex = Quaternion.Euler(-shapeTransform.localRotation.eulerAngles)*shapeVertex;
			shapeVertex.x += offset.x;
			shapeVertex.y += offset.y;
			shapeVertex.z = zPos+offset.z;
			shapeVertices[i] = shapeVertex;
		}
	}
	
	public void Play() {
		if (isPlaying) {
			return;
		}
		// Kills a running stop tween so it cannot keep lowering the rate after a restart.
		KillTweens();
		isDissipating = false;
		isPlaying = true;
		emitCount = 0f;
		maxEmitCount = oMaxEmitCount;
	}
	
	public void Stop(float duration = 2f) {
		if (!isPlaying) {
			return;
		}
		isPlaying = false;
		// HOTween animates the field by its name, so it must keep the name maxEmitCount.
		tween = HOTween.To(this, duration, new TweenParms().Prop("maxEmitCount", 0f).OnComplete(OnStopComplete));
	}
	
	private void OnStopComplete() {
		tween = null;
		isDissipating = false;
	}
	
	private void Update() {
		if(isDissipating){
			var particles = new ParticleSystem.Particle[ps.particleCount];
			int aliveCount = ps.GetParticles(particles);
			// Wind speeds up each live particle by 7.5 units/s² along the direction taken from the
			// transform's z rotation, with the sign set by the wind direction.
			var amount = ((dragonBreathDirection==Direction.CLOCKWISE) ? 7.5f : -7.5f) * Time.deltaTime;
			var stranformEular = transform.rotation.eulerAngles;
			var dragonBreathAngle = (360f-stranformEular.z)*Mathf.Deg2Rad;
			var deltaVelX = amount * Mathf.Cos(dragonBreathAngle);
			var deltaVelY = amount * Mathf.Sin(dragonBreathAngle);
			for(int i=0; i<aliveCount; ++i){
				var vel = particles[i].velocity;
				vel.x += deltaVelX;
				vel.y += deltaVelY;
				particles[i].velocity = vel;
			}
			ps.SetParticles(particles, aliveCount);
		}
		if (maxEmitCount > 0) {
			var deltaTime = Time.deltaTime;
			// Fractions carry over between frames: 675 per second over 0.016 s gives 10.8, so 10
			// are emitted and 0.8 is kept.
			emitCount += maxEmitCount * deltaTime;
			if (emitCount > 0) {
				var count = (int) emitCount;
				emitCount -= count;
				EmitFire(count);
			}
		}
	}
	
	private void EmitFire(int count) {
		for (var i = 0; i < count; i++) {
			var param = new ParticleSystem.EmitParams();
			param.startColor = flameColor;
			param.startLifetime = 0.45f;
			param.position = iMath.GetRandomPointInPolygon(shapeTriangles, shapeVertices);
			param.rotation = Random.Range(0f, 360f);
			param.startSize = Random.Range(0.3f, 0.5f);
			ps.Emit(param, 1);
		}
	}
	
	private void KillTweens() {
		if (tween != null) {
			HOTween.Kill(tween);
			tween = null;
		}
	}
	
	public void Dissipate(Direction windDirection) {
		isDissipating = true;
		dragonBreathDirection = windDirection;
		Stop();
	}
	
	private void OnDestroy() {
		KillTweens();
	}
}
