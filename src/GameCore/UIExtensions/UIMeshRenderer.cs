using UnityEngine;
using UnityEngine.UI;

namespace GameCore.UIExtensions
{
    /// <summary>
    /// Shows the mesh of the MeshFilter on the same object inside a UI canvas: its triangles (all
    /// submeshes) and UVs go into the graphic's vertex stream, tinted with the graphic's colour.
    /// </summary>
    [RequireComponent(typeof(MeshFilter))]
    public class UIMeshRenderer : MaskableGraphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
            if (mesh == null)
            {
                return;
            }
            Vector3[] vertices = mesh.vertices;
            Vector2[] uvs = mesh.uv;
            Color32 c = color;
            for (int i = 0; i < vertices.Length; i++)
            {
                vh.AddVert(vertices[i], c, i < uvs.Length ? uvs[i] : Vector2.zero);
            }
            int[] triangles = mesh.triangles;
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                vh.AddTriangle(triangles[i], triangles[i + 1], triangles[i + 2]);
            }
        }
    }
}
