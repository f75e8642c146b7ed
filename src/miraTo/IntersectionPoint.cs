/*
 * Value type for a crossing found by iMath.SegmentsIntersection: x and y hold the crossing, while
 * ox, oy, type and index copy the first vertex of the crossed edge, with its tmpIndex going into
 * index. Comparisons and distances here use x and y only.
 */
using UnityEngine;

namespace miraTo
{
    public struct IntersectionPoint
    {
        public float x;

        public float y;

        public float ox;

        public float oy;

        public ShapePointType type;

        public int index;

        public static IntersectionPoint zero
        {
            get
            {
                // Index -1 marks a point with no source vertex; SegmentsIntersection leaves its
                // out value as this on every false return.
                return new IntersectionPoint(0, 0, 0, 0, ShapePointType.Normal, -1);
            }
        }

        public IntersectionPoint(float x, float y, float ox, float oy, ShapePointType type, int index)
        {
            this.x = x;
            this.y = y;
            this.ox = ox;
            this.oy = oy;
            this.type = type;
            this.index = index;
        }

        /// <summary>
        /// Exact float equality on x and y, ignoring ox, oy, type and index.
        /// </summary>
        public static bool EqualToPoint(IntersectionPoint point1, IntersectionPoint point2)
        {
            return point1.x == point2.x && point1.y == point2.y;
        }

        public static float Distance(IntersectionPoint point1, IntersectionPoint point2)
        {
            return Mathf.Sqrt(DistanceSquared(point1, point2));
        }

        public static float DistanceSquared(IntersectionPoint point1, IntersectionPoint point2)
        {
            float dx = point2.x - point1.x;
            float dy = point2.y - point1.y;
            return dx * dx + dy * dy;
        }

        public override string ToString()
        {
            return string.Concat("x: ", x, " y: ", y, " - ox: ", ox, " oy: ", oy, " - index: ", index, " - type: ", type);
        }

        public Vector2 ToVector2()
        {
            return new Vector2(x, y);
        }
    }
}
