/*
 * A serializable 2D point that carries a type tag, an index, a cut flag and a scratch index along
 * with its coordinates. Rotate, the arithmetic operators and zero all build their results through
 * the constructor, so each result keeps the type, index and cut flag of its input. The distance
 * helpers measure against another point or a Unity Vector2.
 */
using System;
using UnityEngine;

namespace miraTo
{
    [Serializable]
    public struct ShapePoint
    {
        public float x;
        public float y;

        public ShapePointType type;
        public int index;
        public bool isCut;
        /// <summary>
        /// The constructor always sets this to 0, so any point from the operators, Rotate or zero
        /// drops its previous value.
        /// </summary>
        public int tmpIndex;

        public static ShapePoint zero
        {
            get { return new ShapePoint(0, 0, ShapePointType.Normal, -1, false); }
        }

        public ShapePoint(float x, float y, ShapePointType type, int index, bool cut = false)
        {
            this.x = x;
            this.y = y;
            this.type = type;
            this.index = index;
            this.isCut = cut;
            this.tmpIndex = 0;
        }

        public static ShapePoint Rotate(ShapePoint p, float angle)
        {
            // Negating the angle and then applying this matrix turns the point counterclockwise by
            // angle degrees about the origin. For example, (1, 0) at 90 gives cos 0 and sin -1, so
            // the result is (0, 1).
            float angleRads = -angle * Mathf.Deg2Rad;
            float cos = Mathf.Cos(angleRads);
            float sin = Mathf.Sin(angleRads);

            return new ShapePoint(p.x * cos + p.y * sin,
                -p.x * sin + p.y * cos, p.type, p.index, p.isCut);

        }

        public static float Distance(ShapePoint point1, ShapePoint point2)
        {
            // The distance is the square root of the squared distance. For example, (0, 0) to (3,
            // 4) gives 25, and the square root of that is 5.
            return Mathf.Sqrt(DistanceSquared(point1, point2));
        }

        public static float DistanceSquared(ShapePoint point1, ShapePoint point2)
        {
            float dx = point2.x - point1.x;
            float dy = point2.y - point1.y;

            return (dx * dx) + (dy * dy);
        }

        public static float DistanceSquared(ShapePoint point1, Vector2 point2)
        {
            float dx = point2.x - point1.x;
            float dy = point2.y - point1.y;

            return (dx * dx) + (dy * dy);
        }

        public override string ToString()
        {
            return "x: " + x + " y: " + y + " - index: " + index + " - cut: " + isCut + " - type: " + type;
        }

        public Vector2 ToVector2()
        {
            return new Vector2(x, y);
        }

        public Vector3 ToVector3(float z)
        {
            return new Vector3(x, y, z);
        }

        #region Operators
        public static ShapePoint operator +(ShapePoint a, Vector2 b)
        {
            return new ShapePoint(a.x + b.x, a.y + b.y, a.type, a.index, a.isCut);
        }

        public static ShapePoint operator /(ShapePoint a, float d)
        {
            return new ShapePoint(a.x / d, a.y / d, a.type, a.index, a.isCut);
        }
        public static ShapePoint operator *(float d, ShapePoint a)
        {
            return new ShapePoint(a.x * d, a.y * d, a.type, a.index, a.isCut);
        }

        public static ShapePoint operator *(ShapePoint a, float d)
        {
            return new ShapePoint(a.x * d, a.y * d, a.type, a.index, a.isCut);
        }

        public static ShapePoint operator -(ShapePoint a, Vector2 b)
        {
            return new ShapePoint(a.x - b.x, a.y - b.y, a.type, a.index, a.isCut);
        }

        /// <summary>
        /// Only the coordinates flip sign, so the type, index and cut flag carry over unchanged.
        /// </summary>
        public static ShapePoint operator -(ShapePoint a)
        {
            return new ShapePoint(-a.x, -a.y, a.type, a.index, a.isCut);
        }
        #endregion
    }
}
