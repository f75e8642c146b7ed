/*
 * Appends quads to a MeshBuilder as two triangles each. Both overloads add four vertices, then
 * refer to them by their place in the vertex list. The UV overload also adds a UV for each corner,
 * in the same order.
 */
using UnityEngine;

namespace miraTo
{
    // Appends quads to a MeshBuilder: corners p0..p3 in order, as triangles (p0,p1,p2) and (p0,p2,p3).
    public static class MeshTools
    {
        public static void BuildQuad(MeshBuilder mb, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            // b is the vertex count before the four corners are added, so p0..p3 get indices
            // b..b+3. For example, with 6 vertices already present, the triangles are (6,7,8) and
            // (6,8,9).
            int b = mb.Vertices.Count;
            mb.Vertices.Add(p0);
            mb.Vertices.Add(p1);
            mb.Vertices.Add(p2);
            mb.Vertices.Add(p3);
            mb.AddTriangle(b, b + 1, b + 2);
            mb.AddTriangle(b, b + 2, b + 3);
        }

        public static void BuildQuad(MeshBuilder mb, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Vector2 uv0, Vector2 uv1, Vector2 uv2, Vector2 uv3)
        {
            BuildQuad(mb, p0, p1, p2, p3);
            // UV i lines up with vertex b+i only if the UV list had exactly as many entries as the
            // vertex list before this call.
            mb.UVs.Add(uv0);
            mb.UVs.Add(uv1);
            mb.UVs.Add(uv2);
            mb.UVs.Add(uv3);
        }
    }
}
