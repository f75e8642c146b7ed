using System.Collections.Generic;
using UnityEngine;

namespace MCShape
{
    // List and mesh helpers of MeshCreator. Index ranges are circular and inclusive at both ends;
    // a range with a -1 end is empty.
    public static class MCHelper
    {
        public static Vector3[] ConvertToVectorArray(List<MCVertex> vertices)
        {
            Vector3[] result = new Vector3[vertices.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = vertices[i].pos;
            }
            return result;
        }

        // b follows a: its triangle indices are moved past a's vertices. Null triangle lists count
        // as empty, and stay null when both are null.
        public static Meshling AppendMeshling(Meshling a, Meshling b)
        {
            int offset = a.vertices.Length;
            Vector3[] vertices = new Vector3[offset + b.vertices.Length];
            a.vertices.CopyTo(vertices, 0);
            b.vertices.CopyTo(vertices, offset);

            Vector3[] normals = new Vector3[vertices.Length];
            a.normals.CopyTo(normals, 0);
            b.normals.CopyTo(normals, offset);

            return new Meshling(vertices, AppendIndices(a.triangles, b.triangles, offset), normals,
                AppendIndices(a.subMeshTriangles, b.subMeshTriangles, offset));
        }

        static int[] AppendIndices(int[] a, int[] b, int offset)
        {
            if (a == null && b == null)
            {
                return null;
            }
            int aLength = a == null ? 0 : a.Length;
            int bLength = b == null ? 0 : b.Length;
            int[] result = new int[aLength + bLength];
            if (a != null)
            {
                a.CopyTo(result, 0);
            }
            for (int i = 0; i < bLength; i++)
            {
                result[aLength + i] = b[i] + offset;
            }
            return result;
        }

        // Two triangles (0,1,2) and (0,2,3) over the four corners. The normals point against the
        // winding, like the caps' normals before BuildFacesOverVertices flips them all.
        public static void MakeQuad(out int[] indices, out Vector3[] normals, Vector3[] verts)
        {
            indices = new int[] { 0, 1, 2, 0, 2, 3 };
            Vector3 normal = -Vector3.Cross(verts[2] - verts[0], verts[3] - verts[1]).normalized;
            normals = new Vector3[] { normal, normal, normal, normal };
        }

        public static void Indexify(List<MCVertex> vertices)
        {
            for (int i = 0; i < vertices.Count; i++)
            {
                vertices[i].index = i;
            }
        }

        // Example: with start 5 and end 1 in a ring of 7, indices 5, 6, 0 and 1 are inside.
        public static bool CircularContainedInRange(int idx, int start, int end)
        {
            if (start < 0 || end < 0)
            {
                return false;
            }
            if (start <= end)
            {
                return idx >= start && idx <= end;
            }
            return idx >= start || idx <= end;
        }

        public static int CircularIndexMove(List<MCEdge> list, int start, int offset)
        {
            return (start + offset) % list.Count;
        }

        public static List<MCVertex> CircularCopyRange(List<MCVertex> list, int start, int end)
        {
            List<MCVertex> result = new List<MCVertex>();
            if (start < 0 || end < 0)
            {
                return result;
            }
            for (int i = start; ; i = (i + 1) % list.Count)
            {
                result.Add(list[i]);
                if (i == end)
                {
                    break;
                }
            }
            return result;
        }

        // Removes start..end and puts a then b in their place, so the ring runs
        // ..., list[start - 1], a, b, list[end + 1], ...
        public static void CircularRemoveRangeAndAdd(List<MCVertex> list, int start, int end, MCVertex a, MCVertex b)
        {
            if (start < 0 || end < 0)
            {
                return;
            }
            if (start <= end)
            {
                list.RemoveRange(start, end - start + 1);
                list.Insert(start, b);
                list.Insert(start, a);
            }
            else
            {
                list.RemoveRange(start, list.Count - start);
                list.RemoveRange(0, end + 1);
                list.Add(a);
                list.Add(b);
            }
        }

        public static miraTo.ShapePoint[] ShapePointsFromMCVertexList(List<MCVertex> vertices)
        {
            miraTo.ShapePoint[] points = new miraTo.ShapePoint[vertices.Count];
            for (int i = 0; i < points.Length; i++)
            {
                Vector3 pos = vertices[i].pos;
                points[i] = new miraTo.ShapePoint(pos.x, pos.y, miraTo.ShapePointType.Normal, i);
                points[i].tmpIndex = i;
            }
            return points;
        }
    }
}
