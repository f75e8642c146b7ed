/*
 * Spins two light transforms from random start angles and pulses their scale around each one's
 * initial x scale. It can run in unscaled time, so it keeps going while the time scale is zero.
 */
using Holoville.HOTween;
using UnityEngine;

public class GlowAnimation : MonoBehaviour {
	public Transform light1;
	public Transform light2;

	public float rotationSpeed1 = 30f;
	public float rotationSpeed2 = -30f;

	public float scaleSpeed = 8f;
	public float scaleAmount = 0.075f;

	public bool ignoreTimeScale;

	private float lightScale1;
	private float lightScale2;
	private float animTime;
	
	private void Awake() {
		light1.Rotate(new Vector3(0f, 0f, Random.Range(0f, 360f)));
		light2.Rotate(new Vector3(0f, 0f, Random.Range(0f, 360f)));
		lightScale1 = light1.localScale.x;
		lightScale2 = light2.localScale.x;
	}
	
	private void Update() {
		var deltaTime = ignoreTimeScale?Time.unscaledDeltaTime:Time.deltaTime;
		
		light1.Rotate(0f, 0f, rotationSpeed1*deltaTime);
		light2.Rotate(0f, 0f, rotationSpeed2*deltaTime);
		
		animTime += deltaTime;
		
		var newLightScale = lightScale1+Mathf.Sin(animTime*scaleSpeed)*scaleAmount;
		light1.localScale = new Vector3(newLightScale, newLightScale, 1f);
		
		// The second light's phase is shifted by 90*scaleSpeed radians (720 at the default speed),
		// not by a quarter cycle.
		newLightScale = lightScale2+Mathf.Sin((animTime+90f)*scaleSpeed)*scaleAmount;
		light2.localScale = new Vector3(newLightScale, newLightScale, 1f);
	}
}
