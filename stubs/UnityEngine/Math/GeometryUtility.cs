// Stand-in for UnityEngine.GeometryUtility (Unity engine): frustum planes and box tests, real math.
namespace UnityEngine
{
    // Partial: the Camera overload of CalculateFrustumPlanes lives with the camera.
    public static partial class GeometryUtility
    {
        // Planes face inwards, in Unity's order: left, right, bottom, top, near, far.
        public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
        {
            Matrix4x4 m = worldToProjectionMatrix;
            Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
            return new[]
            {
                ToPlane(r3 + r0), ToPlane(r3 - r0),
                ToPlane(r3 + r1), ToPlane(r3 - r1),
                ToPlane(r3 + r2), ToPlane(r3 - r2),
            };
        }

        private static Plane ToPlane(Vector4 v)
        {
            Vector3 n = new Vector3(v.x, v.y, v.z);
            float len = n.magnitude;
            return new Plane(n, v.w / len);
        }

        // False when the box lies wholly behind any plane.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane p in planes)
            {
                Vector3 n = p.normal;
                float reach = e.x * System.Math.Abs(n.x) + e.y * System.Math.Abs(n.y) + e.z * System.Math.Abs(n.z);
                if (Vector3.Dot(n, c) + p.distance + reach < 0f) return false;
            }
            return true;
        }
    }
}
