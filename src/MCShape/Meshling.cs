using UnityEngine;

namespace MCShape
{
    // A piece of mesh data: vertices with their normals, the ordinary triangles and the triangles
    // of the cut submesh. Either triangle list may be null.
    public class Meshling
    {
        public Vector3[] vertices;
        public int[] triangles;
        public Vector3[] normals;
        public int[] subMeshTriangles;

        public Meshling(Vector3[] vertices, int[] triangles, Vector3[] normals, int[] subMeshTriangles = null)
        {
            this.vertices = vertices;
            this.triangles = triangles;
            this.normals = normals;
            this.subMeshTriangles = subMeshTriangles;
        }
    }
}
