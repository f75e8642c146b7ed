/*
 * Sets the _Color of its renderer's material: SetColor replaces the whole colour, and SetGlow maps
 * a 0–1 ratio linearly onto alpha between minGlow and maxGlow while keeping the current RGB.
 */
using UnityEngine;

public class GlowPlane : MonoBehaviour {
	public float maxGlow = 1f;
	public float minGlow;
	public Color glowColor = Color.white;

	private static readonly string HintColorProName = "_Color";
	private Material mat;
	private Color color;

	private void Awake() {
		// Reading .material gives this renderer its own material instance.
		mat = GetComponent<Renderer>().material;
		color = glowColor;
		mat.SetColor(HintColorProName, glowColor);
	}

	public void SetColor(Color c){
		color = c;
		mat.SetColor(HintColorProName, color);
	}

	public void SetAlpha(float alpha){
		color.a = alpha;
		mat.SetColor(HintColorProName, color);
	}

	public void SetGlow(float ratio){
		// With minGlow 0.2 and maxGlow 1, a ratio of 0.5 gives alpha 0.6.
		SetAlpha(minGlow+(maxGlow-minGlow)*ratio);
	}
	
	// Gizmos
	private void OnDrawGizmos(){
		var c = glowColor;
		c.a = maxGlow*0.1f;
		Gizmos.color = c;
		Gizmos.matrix = transform.localToWorldMatrix;
		Vector3 center = Vector3.zero;
		// Zero height makes a flat one-unit square in the local XZ plane.
		Vector3 size = Vector3.Scale(Vector3.one, new Vector3(1f, 0f, 1f));
		Gizmos.DrawCube(center, size);
		Gizmos.matrix = Matrix4x4.identity;
	}
	
	private void OnDrawGizmosSelected(){
		var c = glowColor;
		c.a = maxGlow*0.25f;
		Gizmos.color = c;
		Gizmos.matrix = transform.localToWorldMatrix;
		Vector3 center = Vector3.zero;
		Vector3 size = Vector3.Scale(Vector3.one, new Vector3(1f, 0f, 1f));
		Gizmos.DrawCube(center, size);
		Gizmos.matrix = Matrix4x4.identity;
	}
}
