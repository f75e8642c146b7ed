using UnityEngine;

/// <summary>
/// A flat circle sector in the xy plane, from startAngle to endAngle in degrees (counter-clockwise
/// from +x). The mesh is rebuilt whenever an angle changes.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class BuildCircleMesh : MonoBehaviour
{
	public float startAngle = 0f;
	public float endAngle = 360f;
	[SerializeField] float radius = 1f;
	[SerializeField] int segments = 64;

	float builtStart = float.NaN;
	float builtEnd = float.NaN;

	void Update()
	{
		if (startAngle == builtStart && endAngle == builtEnd) return;
		builtStart = startAngle;
		builtEnd = endAngle;

		// One centre vertex and a fan of rim vertices; an empty or reversed range gives no triangles.
		float sweep = Mathf.Max(0f, endAngle - startAngle);
		int steps = Mathf.Max(1, Mathf.CeilToInt(segments * sweep / 360f));
		Vector3[] vertices = new Vector3[steps + 2];
		Vector2[] uvs = new Vector2[steps + 2];
		uvs[0] = new Vector2(0.5f, 0.5f);
		for (int i = 0; i <= steps; i++)
		{
			float a = (startAngle + sweep * i / steps) * Mathf.Deg2Rad;
			vertices[i + 1] = new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f) * radius;
			uvs[i + 1] = new Vector2(0.5f + Mathf.Cos(a) * 0.5f, 0.5f + Mathf.Sin(a) * 0.5f);
		}
		int[] triangles = new int[sweep > 0f ? steps * 3 : 0];
		for (int i = 0; i * 3 < triangles.Length; i++)
		{
			// Clockwise as seen from -z, so the sector faces a camera looking along +z.
			triangles[i * 3] = 0;
			triangles[i * 3 + 1] = i + 2;
			triangles[i * 3 + 2] = i + 1;
		}

		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
	}
}
