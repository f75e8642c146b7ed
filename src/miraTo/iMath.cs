/*
 * Static 2D geometry and path helpers with no stored state beyond a constant. The polygon routines
 * treat ShapePoint or Vector2 arrays as closed loops, pairing each vertex with the next and the
 * last with the first. The path and length routines treat their arrays as open polylines.
 * Circle-versus-polygon tests use NearestPoint, which projects onto the infinite line, and then
 * Between3f on both axes to keep the projection within the edge's box. The collision methods with
 * ref distance and vector arguments let a caller carry the closest hit so far across several
 * calls, with a zero vector meaning nothing has been recorded yet.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace miraTo
{
    // iMath class
    // Extra helper class containing mathematic extensions
    public static class iMath
    {
        /// <summary>
        /// A full turn in radians, used by Angle2D to wrap angle differences.
        /// </summary>
        public const float PI_X2 = Mathf.PI * 2;

        //Check if point is in poly, return true for is in, false for is not in
        public static bool PointInPolygon(Vector2 p, ShapePoint[] polyPoints)
        {
            // Even-odd ray cast toward +x: j trails i, so each pass tests the edge from vertex j
            // to vertex i, starting with the closing edge from the last vertex to the first.
            int j = polyPoints.Length - 1;
            bool inside = false;
            for (int i = 0; i < polyPoints.Length; i++)
            {
                // The half-open y test (<= at one end, < at the other) counts a ray through a
                // vertex once and guarantees the two y values differ, so the division is never by
                // zero; the x test asks whether the edge crosses the ray right of p. Example: unit
                // square with p (0.5,0.5): only the two vertical edges pass the y test, and only
                // the one at x=1 lies to the right, so inside ends true.
                if (((polyPoints[i].y <= p.y && p.y < polyPoints[j].y) || (polyPoints[j].y <= p.y && p.y < polyPoints[i].y)) && (p.x < (polyPoints[j].x - polyPoints[i].x) * (p.y - polyPoints[i].y) / (polyPoints[j].y - polyPoints[i].y) + polyPoints[i].x))
                {

                    inside = !inside;
                }
                j = i;
            }

            return inside;
        }
        //Get the shape center, points param is all the point the shape have, return the center  
        public static Vector2 GetShapeCenter(ShapePoint[] points)
        {
            Vector2 center = Vector2.zero;
            // A null array yields Vector2.zero. The result is the plain average of the vertices,
            // not the area centroid, so several vertices close together pull it toward them.
            if (points != null)
            {
                for (int i = 0; i < points.Length; i++)
                {
                    var p = points[i];
                    center.x += p.x;
                    center.y += p.y;
                }
                center.x /= points.Length;
                center.y /= points.Length;
            }
            return center;
        }

        //Returns a angle from 2 other angles -180 --> 180
        public static float Angle2D(float x1, float y1, float x2, float y2)
        {
            // Each atan2 gives a polar angle in (-pi, pi], so the raw difference lies within
            // (-2pi, 2pi) and one pass of either loop brings it into [-pi, pi].
            float theta1 = Mathf.Atan2(y1, x1);
            float theta2 = Mathf.Atan2(y2, x2);
            float dtheta = theta2 - theta1;

            // Example: vectors at 170 and -170 degrees give a raw -340, and adding 360 yields +20,
            // the short way round.
            while (dtheta > Mathf.PI)
                dtheta -= PI_X2;
            while (dtheta < -Mathf.PI)
                dtheta += PI_X2;

            return (dtheta * Mathf.Rad2Deg);
        }
        // Returns angle of two lines
        public static float AngleBetweenTwoLines(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            // v1 and v2 are the rays from the vertex point2; acos gives their unsigned angle in
            // 0..180 degrees.
            Vector3 v1 = point1 - point2;
            Vector3 v2 = point3 - point2;
            float angle = Mathf.Acos(Vector3.Dot(v1, v2) / (v1.magnitude * v2.magnitude)) * Mathf.Rad2Deg;
            // The cross product's z tells which way v2 turns from v1, and a non-positive turn maps
            // the angle into 180..360. Example: point1 (1,0,0), point2 at the origin and point3
            // (0,1,0) give 90, and swapping point1 and point3 gives 270. Collinear rays have a z
            // of 0 and also take this branch.
            if (Vector3.Cross(v1, v2).z <= 0)
                angle = 360 - angle;
            return angle;
        }

        //Update the target shape points by its position and its rotation
        public static void UpdateShapePointsByPositionAngle(ref ShapePoint[] points, ref ShapePoint[] refPoints, Vector3 position, float angle)
        {
            // The loop runs over refPoints, so points must be at least as long. Each result is
            // refPoints[i] passed through ShapePoint.Rotate with angle and then offset by
            // position.
            for (int i = 0; i < refPoints.Length; i++)
            {
                points[i] = ShapePoint.Rotate(refPoints[i], angle) + position;
            }
        }

        //Check if 2 segments intersects
        public static bool SegmentsIntersection(
           Vector2 point1,
           Vector2 point2,
           ShapePoint shapePoint1,
           ShapePoint shapePoint2,
           out IntersectionPoint intersection,
           float minDistance = 0.1f
        )
        {
            // The out value starts as IntersectionPoint.zero and stays that way on every false
            // return.
            intersection = IntersectionPoint.zero;

            // The edge ends are copied into vectors because the steps below translate and rotate
            // them in place, while shapePoint1 and shapePoint2 keep their original coordinates for
            // the output fields.
            Vector3 shapePoint3 = new Vector2(shapePoint1.x, shapePoint1.y);
            Vector3 shapePoint4 = new Vector2(shapePoint2.x, shapePoint2.y);

            float length,
             dx,
             cos,
             sin,
             d;

            // A zero-length segment on either side has no direction to rotate onto, so it is
            // rejected.
            if ((point2.x == point1.x && point2.y == point1.y) ||
                (shapePoint4.x == shapePoint3.x && shapePoint4.y == shapePoint3.y))
            {
                return false;
            }

            // Segments that share an exact endpoint are reported as not intersecting, so touching
            // at a vertex never counts as a crossing.
            if ((point1.x == shapePoint3.x && point1.y == shapePoint3.y) ||
                    (point1.x == shapePoint4.x && point1.y == shapePoint4.y) ||
                    (point2.x == shapePoint3.x && point2.y == shapePoint3.y) ||
                    (point2.x == shapePoint4.x && point2.y == shapePoint4.y))
            {

                return false;
            }

            // Translate so point1 is the origin, then rotate every point by the direction of
            // point1 to point2 so that segment lies on the positive x axis from 0 to length.
            point2.x -= point1.x;
            point2.y -= point1.y;
            shapePoint3.x -= point1.x;
            shapePoint3.y -= point1.y;
            shapePoint4.x -= point1.x;
            shapePoint4.y -= point1.y;


            length = Mathf.Sqrt(point2.x * point2.x + point2.y * point2.y);

            cos = point2.x / length;
            sin = point2.y / length;
            // Rotation by minus the segment angle: the new x is the dot product with (cos, sin). d
            // holds it because computing y still needs the old x.
            d = shapePoint3.x * cos + shapePoint3.y * sin;
            shapePoint3.y = shapePoint3.y * cos - shapePoint3.x * sin;
            shapePoint3.x = d;
            d = shapePoint4.x * cos + shapePoint4.y * sin;
            shapePoint4.y = shapePoint4.y * cos - shapePoint4.x * sin;
            shapePoint4.x = d;

            // After rotation, the edge crosses the x axis only if its ends lie on opposite sides.
            // A y of exactly 0 counts as the non-negative side.
            if ((shapePoint3.y < 0.0f && shapePoint4.y < 0.0f) ||
                   (shapePoint3.y >= 0.0f && shapePoint4.y >= 0.0f))
            {

                return false;
            }

            // This is the x where the rotated edge meets y = 0, found by linear interpolation
            // between its ends. Example: point1 (0,0), point2 (4,0) and the edge (2,-1) to (2,1)
            // give length 4, cos 1, sin 0 and dx 2, so the crossing is (2,0).
            dx = shapePoint4.x + (shapePoint3.x - shapePoint4.x) * shapePoint4.y / (shapePoint4.y - shapePoint3.y);

            // The crossing must fall within the first segment's span of 0..length; the sign test
            // above already confined it to the edge.
            if (dx < 0.0f || dx > length)
            {

                return false;
            }

            // Rotate dx back onto the original direction and add point1 to return to world
            // coordinates. ox, oy, index and type all come from the edge's start point,
            // shapePoint1.
            intersection.x = point1.x + dx * cos;
            intersection.y = point1.y + dx * sin;
            intersection.ox = shapePoint1.x;
            intersection.oy = shapePoint1.y;
            intersection.index = shapePoint1.tmpIndex;
            intersection.type = shapePoint1.type;

            // Unless shapePoint1 is flagged isCut, a crossing nearer than minDistance to either
            // end of the edge is moved to exactly minDistance from that end along the edge. Both
            // branches test shapePoint1.isCut, and the start is checked first, so it wins when
            // both ends are near. Example: edge (0,0) to (1,0), a crossing at (0.05,0) and the
            // default 0.1 move the crossing to (0.1,0).
            var minDistanceSquared = minDistance * minDistance;
            if (!shapePoint1.isCut && DistanceSquared(intersection, shapePoint1) < minDistanceSquared)
            {
                var v = Vector2.MoveTowards(shapePoint1.ToVector2(), shapePoint2.ToVector2(), minDistance);
                intersection.x = v.x;
                intersection.y = v.y;
            }
            else if (!shapePoint1.isCut && DistanceSquared(intersection, shapePoint2) < minDistanceSquared)
            {
                var v = Vector2.MoveTowards(shapePoint2.ToVector2(), shapePoint1.ToVector2(), minDistance);
                intersection.x = v.x;
                intersection.y = v.y;
            }
            return true;
        }

        //Check if 2 segments intersects
        public static bool SegmentsIntersection(Vector2 point1, Vector2 point2, Vector2 point3, Vector2 point4, out Vector2 intersectionPoint)
        {
            // Same translate-and-rotate test as the ShapePoint overload, applied to point1-point2
            // against point3-point4, with no snapping and only the crossing point returned. Shared
            // endpoints and zero-length segments give false with Vector2.zero.
            float length,
                dx,
                cos,
                sin,
                d;
            intersectionPoint = Vector2.zero;
            if ((point2.x == point1.x && point2.y == point1.y) ||
                (point4.x == point3.x && point4.y == point3.y))
            {
                return false;
            }

            if ((point1.x == point3.x && point1.y == point3.y) ||
                    (point1.x == point4.x && point1.y == point4.y) ||
                    (point2.x == point3.x && point2.y == point3.y) ||
                    (point2.x == point4.x && point2.y == point4.y))
            {

                return false;
            }

            point2.x -= point1.x;
            point2.y -= point1.y;
            point3.x -= point1.x;
            point3.y -= point1.y;
            point4.x -= point1.x;
            point4.y -= point1.y;


            length = Mathf.Sqrt(point2.x * point2.x + point2.y * point2.y);

            cos = point2.x / length;
            sin = point2.y / length;
            d = point3.x * cos + point3.y * sin;
            point3.y = point3.y * cos - point3.x * sin;
            point3.x = d;
            d = point4.x * cos + point4.y * sin;
            point4.y = point4.y * cos - point4.x * sin;
            point4.x = d;

            if ((point3.y < 0.0f && point4.y < 0.0f) ||
                   (point3.y >= 0.0f && point4.y >= 0.0f))
            {

                return false;
            }

            // Example: point1 (0,0), point2 (0,2), point3 (-1,1) and point4 (1,1): after rotating
            // by 90 degrees, point3 is (1,1) and point4 is (1,-1), which gives dx 1 and the
            // crossing (0,1).
            dx = point4.x + (point3.x - point4.x) * point4.y / (point4.y - point3.y);

            if (dx < 0.0f || dx > length)
            {

                return false;
            }

            intersectionPoint.x = point1.x + dx * cos;
            intersectionPoint.y = point1.y + dx * sin;

            return true;
        }

        //Compute the squared distance from IntersectionPoint and ShapePoint, utils for massive calcul
        public static float DistanceSquared(IntersectionPoint point1, ShapePoint point2)
        {
            // Only x and y of each argument are used; the snapping step in SegmentsIntersection
            // relies on this overload.
            float dx = point2.x - point1.x;
            float dy = point2.y - point1.y;
            return dx * dx + dy * dy;
        }
        //Get the area of a shape
        public static float ShapeArea(ShapePoint[] points)
        {
            // Shoelace formula over the closed loop. The sign of the sum depends on winding, and
            // Abs gives the same area for either order. Example: the square
            // (0,0),(1,0),(1,1),(0,1) sums 0+1+1+0 = 2, giving area 1. An empty array gives 0.
            int count = points.Length;
            float area = 0.0f;
            for (int p = 0; p < count; p++)
            {
                var pval = points[p];
                var qval = points[(p + 1) % count];
                area += pval.x * qval.y - qval.x * pval.y;
            }
            return Mathf.Abs(area) * 0.5f;
        }
        //Get the area of a shape
        public static float ShapeArea(List<MCShape.MCVertex> points)
        {
            // Same shoelace sum as the array overload, reading each MCVertex's pos.
            int count = points.Count;
            float area = 0.0f;
            for (int p = 0; p < count; p++)
            {
                var pval = points[p];
                var qval = points[(p + 1) % count];
                area += pval.pos.x * qval.pos.y - qval.pos.x * pval.pos.y;
            }
            return Mathf.Abs(area) * 0.5f;
        }

        //Get the rectangle containing all the others points of the target,points param
        public static Rect GetBound(ShapePoint[] points)
        {
            // An empty array returns a zero-size rect at the origin. Otherwise the rect spans the
            // minimum to the maximum x and y, with the bounds seeded from the first point.
            Rect bound = new Rect(0, 0, 0, 0);
            if (points.Length > 0)
            {
                ShapePoint shapePoint = points[0];
                float minX = shapePoint.x;
                float maxX = shapePoint.x;
                float minY = shapePoint.y;
                float maxY = shapePoint.y;

                for (int i = 1; i < points.Length; i++)
                {
                    shapePoint = points[i];
                    minX = Mathf.Min(minX, shapePoint.x);
                    maxX = Mathf.Max(maxX, shapePoint.x);
                    minY = Mathf.Min(minY, shapePoint.y);
                    maxY = Mathf.Max(maxY, shapePoint.y);
                }
                bound.x = minX;
                bound.y = minY;
                bound.width = maxX - minX;
                bound.height = maxY - minY;
            }

            return bound;
        }

        //Check if circle collides segment
        public static bool CircleCollidesSegment(Vector2 circlePoint, float circleRadius, Vector2 segmentPoint1, Vector2 segmentPoint2)
        {
            // NearestPoint projects onto the infinite line. The Between3f checks on both axes
            // accept only projections inside the segment's box, which for a point on the line
            // means inside the segment.
            Vector2 nearestPoint = NearestPoint(segmentPoint1, segmentPoint2, circlePoint);
            float circleRaidusSquared = circleRadius * circleRadius;

            if (Between3f(nearestPoint.x, segmentPoint1.x, segmentPoint2.x) &&
                Between3f(nearestPoint.y, segmentPoint1.y, segmentPoint2.y))
            {

                if (DistanceSquared(nearestPoint, circlePoint) <= circleRaidusSquared)
                {
                    return true;
                }
            }
            // When the projection misses the segment or lies too far away, the circle may still
            // reach an end point, so both ends are tested. All comparisons include the radius
            // itself.
            if (DistanceSquared(circlePoint, segmentPoint1) <= circleRaidusSquared ||
                    DistanceSquared(circlePoint, segmentPoint2) <= circleRaidusSquared)
            {
                return true;
            }
            return false;
        }

        //Check if circle collides segment with return nearest point intersection
        public static bool CircleCollidesSegment(Vector2 circlePoint, float circleRadius, Vector2 segmentPoint1, Vector2 segmentPoint2, out Vector2 intersection)
        {
            // On a false return, intersection still holds the line projection, not a zero vector.
            intersection = NearestPoint(segmentPoint1, segmentPoint2, circlePoint);
            float circleRaidusSquared = circleRadius * circleRadius;

            if (Between3f(intersection.x, segmentPoint1.x, segmentPoint2.x) &&
                Between3f(intersection.y, segmentPoint1.y, segmentPoint2.y))
            {

                if (DistanceSquared(intersection, circlePoint) <= circleRaidusSquared)
                {
                    return true;
                }
            }
            // End points are tried in order, so segmentPoint1 is reported when the circle covers
            // both ends.
            if (DistanceSquared(circlePoint, segmentPoint1) <= circleRaidusSquared)
            {
                intersection = segmentPoint1;
                return true;
            }
            else if (DistanceSquared(circlePoint, segmentPoint2) <= circleRaidusSquared)
            {
                intersection = segmentPoint2;
                return true;
            }
            return false;
        }
        //Check if circle collides shape points
        public static bool CircleCollidesSegments(ShapePoint[] points, Vector2 circlePoint, float circleRadius)
        {
            // Returns at the first edge, in array order, that the circle touches, including the
            // closing edge from the last point back to the first.
            int count = points.Length;
            for (int i = 0; i < count; i++)
            {
                var p = points[i];
                var q = points[(i + 1) % count];

                Vector2 nearestPoint = NearestPoint(p, q, circlePoint);
                float circleRaidusSquared = circleRadius * circleRadius;

                if (Between3f(nearestPoint.x, p.x, q.x) &&
                    Between3f(nearestPoint.y, p.y, q.y))
                {

                    if (DistanceSquared(nearestPoint, circlePoint) <= circleRaidusSquared)
                    {
                        return true;
                    }
                }
                if (ShapePoint.DistanceSquared(p, circlePoint) <= circleRaidusSquared ||
                        ShapePoint.DistanceSquared(q, circlePoint) <= circleRaidusSquared)
                {
                    return true;
                }
            }
            return false;
        }
        //Check if circle intersects shape points, out real intersection shape points retSqrDist and velocity
        public static bool CircleSegmentIntersectionVector(ShapePoint[] points, bool concav, Vector2 center, float radius, ref float retSqrDist, ref Vector2 intersectionVector)
        {
            // retSqrDist and intersectionVector are both read and written. A hit replaces them
            // only if it is closer than retSqrDist or if intersectionVector is still zero, so
            // callers can seed them and pass them through several shapes to keep the nearest hit.
            // hit reports only whether this call replaced them, and the strict less-than tests
            // mean mere touching is not a hit.
            float circleRadiusSquared = radius * radius,
                sqrDist;
            int length = points.Length;
            bool hit = false;

            for (int i = 0; i < length; i++)
            {
                var p = points[i];
                var q = points[(i + 1) % length];

                // If the projection lies within the edge's box, this is an edge contact. Otherwise
                // only the start vertex p is tested, because q is tested as p on the next pass.
                Vector2 nearestPoint = NearestPoint(p, q, center);

                if (Between3f(nearestPoint.x, p.x, q.x) &&
                    Between3f(nearestPoint.y, p.y, q.y))
                {

                    sqrDist = DistanceSquared(center, nearestPoint);
                    if (sqrDist < circleRadiusSquared)
                    {
                        if (sqrDist < retSqrDist || (intersectionVector.x == 0 && intersectionVector.y == 0))
                        {
                            // (dY, -dX) / dist is the unit normal on the right of the edge
                            // direction p to q, flipped to the left when concav. The vector runs
                            // from the contact point to the point radius away from the center
                            // along that normal. Example: edge (0,0) to (2,0), center (1,0.5) and
                            // radius 1 give nearest (1,0), normal (0,-1) and vector (0,-0.5).
                            float dX = (q.x - p.x);
                            float dY = (q.y - p.y);
                            if (concav)
                            {
                                dX = -dX;
                                dY = -dY;
                            }
                            retSqrDist = sqrDist;
                            float dist = ShapePoint.Distance(p, q);
                            intersectionVector.x = center.x + radius * dY / dist - nearestPoint.x;
                            intersectionVector.y = center.y - radius * dX / dist - nearestPoint.y;
                            hit = true;
                        }
                    }
                }
                else
                {
                    //in case of corner collision
                    float d = ShapePoint.DistanceSquared(p, center);
                    if (d < circleRadiusSquared)
                    {
                        if (d < retSqrDist || (intersectionVector.x == 0 && intersectionVector.y == 0))
                        {
                            // For a vertex contact, the direction runs from the center toward the
                            // vertex, so the vector goes from the vertex to the circle's edge
                            // beyond it. Example: vertex (0,0.6), center at the origin and radius
                            // 1 give d 0.36, dist 0.6 and vector (0,0.4).
                            float dX = (p.x - center.x);
                            float dY = (p.y - center.y);
                            retSqrDist = d;
                            float dist = Mathf.Sqrt(retSqrDist);
                            intersectionVector.x = center.x + radius * dX / dist - p.x;
                            intersectionVector.y = center.y + radius * dY / dist - p.y;
                            hit = true;
                        }
                    }
                }
            }
            return hit;
        }

        //Check if circle intersects segment, out real intersection point in retSqrDist and the velocity
        public static bool CircleSegmentIntersectionVector2(Vector2[] points, bool concav, Vector2 center, float radius, ref float retSqrDist, ref Vector2 intersectionVector)
        {
            // Vector2 form of CircleSegmentIntersectionVector, with the same closed-loop walk,
            // seeding rules and normal choice.
            float circleRadiusSquared = radius * radius,
                sqrDist;
            int length = points.Length;
            bool hit = false;

            for (int i = 0; i < length; i++)
            {
                var p = points[i];
                var q = points[(i + 1) % length];

                Vector2 nearestPoint = NearestPoint(p, q, center);

                if (Between3f(nearestPoint.x, p.x, q.x) &&
                    Between3f(nearestPoint.y, p.y, q.y))
                {

                    sqrDist = DistanceSquared(center, nearestPoint);
                    if (sqrDist < circleRadiusSquared)
                    {
                        if (sqrDist < retSqrDist || (intersectionVector.x == 0 && intersectionVector.y == 0))
                        {
                            float dX = (q.x - p.x);
                            float dY = (q.y - p.y);
                            if (concav)
                            {
                                dX = -dX;
                                dY = -dY;
                            }
                            retSqrDist = sqrDist;
                            float dist = (p - q).magnitude;
                            intersectionVector.x = center.x + radius * dY / dist - nearestPoint.x;
                            intersectionVector.y = center.y - radius * dX / dist - nearestPoint.y;
                            hit = true;
                        }
                    }
                }
                else
                {
                    //in case of corner collision
                    float d = (p - center).sqrMagnitude;
                    if (d < circleRadiusSquared)
                    {
                        if (d < retSqrDist || (intersectionVector.x == 0 && intersectionVector.y == 0))
                        {
                            float dX = (p.x - center.x);
                            float dY = (p.y - center.y);
                            retSqrDist = d;
                            float dist = Mathf.Sqrt(retSqrDist);
                            intersectionVector.x = center.x + radius * dX / dist - p.x;
                            intersectionVector.y = center.y + radius * dY / dist - p.y;
                            hit = true;
                        }
                    }
                }
            }
            return hit;
        }

        //Check if circle collides with another 
        public static bool CircleCollidesCircle(Vector2 staticPoint, float staticRadius, Vector2 center, float radius, Vector3 velocity, ref float distanceSqr, ref Vector2 intersectionVector)
        {

            // radiusSqr holds the plain sum of the two radii and is squared in the test, so the
            // circles overlap when the center distance is below staticRadius + radius.
            float d = DistanceSquared(staticPoint, center);
            float radiusSqr = staticRadius + radius;
            if (d < radiusSqr * radiusSqr)
            {
                // dir points from the moving center toward the static center. newPoint is the
                // static circle's surface point facing the moving circle, and d becomes the
                // squared distance from that point to center.
                Vector2 dir = (staticPoint - center).normalized;
                Vector2 newPoint = staticPoint - dir * staticRadius;

                d = DistanceSquared(newPoint, center);
                // The method returns true only when it records a result, so an overlap that does
                // not beat distanceSqr, with a non-zero intersectionVector, returns false.
                if (d < distanceSqr || (intersectionVector.x == 0 && intersectionVector.y == 0))
                {

                    distanceSqr = d;
                    Vector3 dirMoveCircle = center - newPoint;
                    // A negative dot means center lies outside the static circle, beyond newPoint,
                    // so the length is radius minus the gap. Otherwise center is past the surface
                    // and the length is radius plus that depth. Example: static (0,0) radius 1 and
                    // moving (1.5,0) radius 1 give dir (-1,0), newPoint (1,0), gap 0.5 and result
                    // (-0.5,0).
                    float dot = Vector3.Dot(dir, dirMoveCircle);
                    if (dot < 0)
                    {
                        intersectionVector = dir * (radius - Mathf.Sqrt(d));
                    }
                    else
                    {
                        intersectionVector = dir * (radius + Mathf.Sqrt(d));
                    }
                    return true;
                }
            }
            return false;
        }

        //Check if segment collides shape points
        public static bool SegmentCollidesSegments(ShapePoint[] points, Vector2 point1, Vector2 point2, out Vector2 intersectionPoint)
        {
            // Edges are tried in array order, closing edge last, and the first crossing found is
            // returned rather than the nearest. As in SegmentsIntersection, shared endpoints and
            // zero-length edges never count.
            int count = points.Length;
            for (int i = 0; i < count; i++)
            {
                var p = points[i];
                var q = points[(i + 1) % count];
                if (SegmentsIntersection(p.ToVector2(), q.ToVector2(), point1, point2, out intersectionPoint))
                {
                    return true;
                }
            }
            intersectionPoint = Vector2.zero;
            return false;
        }

        //Return perpendicular vector by vector param
        public static Vector2 GetVectorPerpendicular(Vector2 vector)
        {
            // Rotates 90 degrees counterclockwise, so (1,0) becomes (0,1).
            return new Vector2(-vector.y, vector.x);
        }

        //Reflect one vector from another
        public static Vector2 ReflectVector(Vector2 main, Vector2 other)
        {
            // point is the projection of main onto the line through the origin along other, and
            // main is mirrored across that line as 2*point - main. Example: main (1,1) and other
            // (1,0) give point (1,0) and result (1,-1).
            Vector2 point = NearestPoint(Vector2.zero, other, main);
            return new Vector2(2 * point.x - main.x, 2 * point.y - main.y);
        }

        //Rotate vector from angle
        public static Vector3 RotateVector(this Vector3 vector, float angle)
        {
            // The angle is in degrees. Negating it before this matrix makes the whole a
            // counterclockwise rotation by angle, so (1,0,z) at 90 becomes (0,1,z), with z kept.
            float angleWorld = -angle * Mathf.Deg2Rad;
            float cosAngle = Mathf.Cos(angleWorld);
            float sinAngle = Mathf.Sin(angleWorld);
            float x = vector.x * cosAngle + vector.y * sinAngle;
            float y = -vector.x * sinAngle + vector.y * cosAngle;
            return new Vector3(x, y, vector.z);
        }
        //Rotate vector2 from angle
        public static Vector2 RotateVector(Vector2 vector, float angle)
        {
            // Same counterclockwise rotation in degrees as the Vector3 extension.
            angle = -angle * Mathf.Deg2Rad;
            float cosAngle = Mathf.Cos(angle),
                sinAngle = Mathf.Sin(angle);
            return new Vector2(vector.x * cosAngle + vector.y * sinAngle, -vector.x * sinAngle + vector.y * cosAngle);
        }

        public static float DistanceSquared(Vector2 p1, Vector2 p2)
        {
            var distance = p2 - p1;
            return distance.x * distance.x + distance.y * distance.y;
        }

        //Get nearest point for 2 points
        public static Vector2 NearestPoint(ShapePoint point1, ShapePoint point2, Vector2 otherPoint)
        {
            // Returns the foot of the perpendicular from otherPoint onto the infinite line through
            // the two points, not clamped to the segment; callers check the range with Between3f.
            float dX = point2.x - point1.x;
            float dY = point2.y - point1.y;

            //special cases p.x. = q.x. Vector is vertical
            if (Mathf.Abs(dX) < 0.00001f)
            {
                // A dX below 0.00001 would make the slope m unusable, so the foot takes its x from
                // the line and its y from otherPoint.
                return new Vector2(point1.x, otherPoint.y);
            }

            //special cases p.y. = q.y. Vector is horizontal
            if (Mathf.Abs(dY) < 0.00001f)
            {
                return new Vector2(otherPoint.x, point1.y);
            }

            //normal case.
            float m = dY / dX;

            // Intersection of the line y = m*x + (point1.y - m*point1.x) with its perpendicular y
            // = -x/m + otherPoint.y + otherPoint.x/m through otherPoint; solving for x divides by
            // (m + 1/m). Example: the line (0,0)-(1,1) with otherPoint (2,0) gives m 1 and the
            // foot (1,1).
            float nX = (-point1.y + m * point1.x + otherPoint.y + otherPoint.x / m) / (m + 1f / m);
            float nY = m * nX + point1.y - m * point1.x;

            return new Vector2(nX, nY);
        }

        //Get nearest point for 2 points vector
        public static Vector2 NearestPoint(Vector2 point1, Vector2 point2, Vector2 otherPoint)
        {
            // Vector2 copy of the ShapePoint overload, with the same 0.00001 thresholds and the
            // same unclamped result.
            float dX = point2.x - point1.x;
            float dY = point2.y - point1.y;

            //special cases p.x. = q.x. Vector is vertical
            if (Mathf.Abs(dX) < 0.00001f)
            {
                return new Vector2(point1.x, otherPoint.y);
            }

            //special cases p.y. = q.y. Vector is horizontal
            if (Mathf.Abs(dY) < 0.00001f)
            {
                return new Vector2(otherPoint.x, point1.y);
            }

            //normal case.
            float m = dY / dX;

            float nX = (-point1.y + m * point1.x + otherPoint.y + otherPoint.x / m) / (m + 1f / m);
            float nY = m * nX + point1.y - m * point1.x;

            return new Vector2(nX, nY);
        }

        //Clamp a point in a segment
        public static Vector2 ClosestPointToPointOnLine(Vector2 toPoint, Vector2 linePoint1, Vector2 linePoint2)
        {
            // u is the projection parameter along linePoint1 to linePoint2, 0 at the first point
            // and 1 at the second, clamped so the result stays on the segment. Example: line
            // (0,0)-(4,0) and toPoint (5,3) give u = 20/16 = 1.25, clamped to 1, so the result is
            // (4,0).
            float u = (
                            ((toPoint.x - linePoint1.x) * (linePoint2.x - linePoint1.x)) +
                            ((toPoint.y - linePoint1.y) * (linePoint2.y - linePoint1.y))
                        ) /
                        (
                            ((linePoint2.x - linePoint1.x) * (linePoint2.x - linePoint1.x)) +
                            ((linePoint2.y - linePoint1.y) * (linePoint2.y - linePoint1.y))
                        );

            if (u < 0f)
                u = 0f;
            else if (u > 1f)
                u = 1f;

            return new Vector2(linePoint1.x + u * (linePoint2.x - linePoint1.x), linePoint1.y + u * (linePoint2.y - linePoint1.y));
        }

        //Check if f is between f1 and f2
        public static bool Between3f(float f, float f1, float f2)
        {
            // Inclusive at both ends and independent of the order of f1 and f2.
            return ((f1 <= f && f <= f2) || (f2 <= f && f <= f1));
        }

        //Returns the sign of a float
        public static float SignOf(float x)
        {
            // Zero gives 0, and so does NaN, since both comparisons are false for it.
            if (x > 0)
                return 1;
            if (x < 0)
                return -1;
            return 0;
        }

        //Get next power of 2
        public static int NextPOT(int x)
        {
            // Decrementing first keeps an exact power of two unchanged. The shifts copy the top
            // set bit into every lower bit, and adding 1 carries to the next power. Example: 5
            // becomes 4, then 7, then 8, while 8 becomes 7 and then 8 again. Input 0 returns 0,
            // and inputs above 2^30 wrap to int.MinValue.
            x--;
            x |= (x >> 1);
            x |= (x >> 2);
            x |= (x >> 4);
            x |= (x >> 8);
            x |= (x >> 16);
            return (x + 1);
        }

        //Get the position by the spline
        public static float SplinePercentWithConstantSpeed(Vector3[] path, float percent, float deltaLength, int numberOfSegments, out float outDeltaLength)
        {
            // When deltaLength is 0, or the path end is reached before deltaLength is covered, the
            // input percent comes back with outDeltaLength 0.
            outDeltaLength = 0;
            if (deltaLength == 0)
                return percent;

            int newSmoothAmount = 0;
            // Steps in increments of 1/numberOfSegments from percent, sampling iTween.PointOnPath
            // and summing chord lengths until the sum reaches the size of deltaLength. The first
            // sample to reach it is returned, so the distance can overshoot, and outDeltaLength
            // gives the actual sum with deltaLength's sign.
            float percentIncrement = 1f / numberOfSegments;
            float length = 0;

            float currentPercent = percent;
            Vector3 startPoint = iTween.PointOnPath(path, currentPercent);
            if (deltaLength > 0)
            {
                // Enough forward steps to reach 1, with later samples clamped to 1. Example: 10
                // segments from 0.35 give 10 - 3 = 7 steps, reaching 0.95 and then 1.
                newSmoothAmount = numberOfSegments - (int)(numberOfSegments * percent);
                for (int i = 0; i < newSmoothAmount; i++)
                {
                    currentPercent += percentIncrement;
                    if (currentPercent > 1)
                        currentPercent = 1;
                    Vector3 newpoint = iTween.PointOnPath(path, currentPercent);
                    length += Vector3.Distance(startPoint, newpoint);
                    if (length >= deltaLength)
                    {
                        outDeltaLength = length;
                        return currentPercent;
                    }
                    startPoint = newpoint;
                }
            }
            else
            {
                // Backward step count, where the +1 covers the part below the last whole step.
                // Example: 10 segments from 0.35 give 3 + 1 = 4 steps, at 0.25, 0.15, 0.05 and
                // then 0 after clamping.
                newSmoothAmount = (int)(numberOfSegments * percent) + 1;
                for (int i = 0; i < newSmoothAmount; i++)
                {
                    currentPercent -= percentIncrement;
                    if (currentPercent < 0)
                        currentPercent = 0;
                    Vector3 newpoint = iTween.PointOnPath(path, currentPercent);
                    length += Vector3.Distance(startPoint, newpoint);
                    if (length >= -deltaLength)
                    {
                        outDeltaLength = -length;
                        return currentPercent;
                    }
                    startPoint = newpoint;
                }
            }
            return percent;
        }

        //Get the path percent with spline
        public static float SplinePercentWithConstantSpeed(float[] lenghts, float percent, float deltaLength, out float outDeltaLength)
        {
            outDeltaLength = 0;
            if (deltaLength == 0)
                return percent;

            // Each entry in lenghts is the length of one slice of 1/count in percent. Each step
            // adds a whole slice length and moves percent by one slice, so the result keeps the
            // input's offset from slice boundaries.
            int count = lenghts.Length;
            // The forward walk starts at the slice containing percent. Example: four slices of
            // length 2, percent 0.3 and deltaLength 5 give index 1 and sums of 2, 4 and 6 at 0.55,
            // 0.8 and then 1.05 clamped to 1, which is returned with outDeltaLength 6. A percent
            // of 1 gives index count, and the loop does not run.
            int index = (int)(count * percent);
            float lenght = 0;
            float addLenght;
            float currentPercent = percent;
            float percentIncrement = 1f / count;
            if (deltaLength > 0)
            {
                for (int i = index; i < count; i++)
                {
                    currentPercent += percentIncrement;
                    if (currentPercent > 1)
                        currentPercent = 1;
                    addLenght = lenghts[i];
                    lenght += addLenght;
                    if (lenght >= deltaLength)
                    {
                        outDeltaLength = lenght;
                        return currentPercent;
                    }
                }
            }
            else
            {
                // The backward walk starts at the slice ending at or after percent, so the example
                // above gives ceil(1.2)-1 = 1, while percent 0 gives -1 and the loop does not run.
                index = Mathf.CeilToInt(count * percent) - 1;
                for (int i = index; i >= 0; i--)
                {
                    currentPercent -= percentIncrement;
                    if (currentPercent < 0)
                        currentPercent = 0;
                    addLenght = lenghts[i];
                    lenght += addLenght;
                    if (lenght >= -deltaLength)
                    {
                        outDeltaLength = -lenght;
                        return currentPercent;
                    }
                }
            }
            return percent;
        }

        //Get point on path
        public static Vector3 PointOnLine(Vector3[] path, float totalLength, float percent)
        {
            // Walks the open polyline, summing segment lengths until they reach
            // totalLength*percent, then interpolates inside that segment, with percentS as the
            // fraction of the way in. Example: path (0,0,0),(2,0,0),(4,0,0), total 4 and percent
            // 0.75 give target 3, reached in the second segment with percentS 0.5, which returns
            // (3,0,0). If the target is never reached, the result is Vector3.zero.
            Vector3 position = Vector3.zero;

            Vector3 point = path[0];
            float length = 0;
            float sumLength = 0;
            float targetLength = totalLength * percent;
            for (int i = 1; i < path.Length; i++)
            {
                Vector3 newPoint = path[i];
                length = Vector3.Distance(point, newPoint);
                sumLength += length;
                if (sumLength >= targetLength)
                {
                    float percentS = (length - (sumLength - targetLength)) / length;
                    position.x = point.x + ((newPoint.x - point.x) * percentS);
                    position.y = point.y + ((newPoint.y - point.y) * percentS);
                    position.z = point.z + ((newPoint.z - point.z) * percentS);
                    break;
                }
                point = newPoint;
            }
            return position;
        }

        //Get point on path with lenghts
        public static Vector3 PointOnLine(Vector3[] path, float[] lenghts, float totalLength, float percent)
        {
            // Same walk using precomputed lengths. lenghts[i] is used as the length from path[i]
            // to path[i+1], so path needs at least one more entry than lenghts. If the target is
            // never reached, the result is Vector3.zero.
            Vector3 position = Vector3.zero;
            float length = 0;
            float sumLength = 0;
            float targetLength = totalLength * percent;
            for (int i = 0; i < lenghts.Length; i++)
            {
                length = lenghts[i];
                sumLength += length;
                if (sumLength >= targetLength)
                {
                    float percentS = (length - (sumLength - targetLength)) / length;
                    var p1 = path[i];
                    var p2 = path[i + 1];
                    position.x = p1.x + ((p2.x - p1.x) * percentS);
                    position.y = p1.y + ((p2.y - p1.y) * percentS);
                    position.z = p1.z + ((p2.z - p1.z) * percentS);
                    break;
                }
            }
            return position;
        }

        //Get length of path
        public static float LineLength(Vector2[] points)
        {
            // Open polyline, with no segment from the last point back to the first; fewer than two
            // points give 0.
            if (points.Length < 2)
                return 0;
            float l = 0;
            for (int i = 1; i < points.Length; i++)
            {
                l += Vector2.Distance(points[i - 1], points[i]);
            }
            return l;
        }

        public static float LineLength(Vector3[] points)
        {
            if (points.Length < 2)
                return 0;
            float l = 0;
            for (int i = 1; i < points.Length; i++)
            {
                l += Vector3.Distance(points[i - 1], points[i]);
            }
            return l;
        }

        //Create a slicing plane from 2 points and a empty distance (add some points calcul)
        public static Plane MakeSlicePlane(Vector2 point1, Vector2 point2, float distance)
        {
            // p and q sit at depth distance, and r sits above their midpoint at 1.5 times that
            // depth. The plane therefore contains the line through point1 and point2 and the z
            // direction, provided distance is nonzero and the points differ. Example: distance 2
            // puts p and q at z 2 and r at z 3.
            var p = new Vector3(point1.x, point1.y, distance);
            var q = new Vector3(point2.x, point2.y, distance);

            var r = (p + q) / 2f;
            r.z = (p.z + q.z) * 0.75f;
            return new Plane(p, r, q);
        }

        //Target random point in triangle
        public static Vector3 GetRandomPointInPolygon(int[] triangles, Vector3[] vertices)
        {
            //pick random triangle
            var index = UnityEngine.Random.Range(0, triangles.Length / 3);
            // With integers, Random.Range excludes its upper bound, so index covers each of the
            // triangles.Length / 3 triangles, each equally likely whatever its area.
            var v0 = triangles[index * 3];
            var v1 = triangles[index * 3 + 1];
            var v2 = triangles[index * 3 + 2];

            var p0 = vertices[v0];
            var p1 = vertices[v1];
            var p2 = vertices[v2];

            //compute random barycentric coordinates, normalize
            var a = UnityEngine.Random.Range(0f, 1f);
            var b = UnityEngine.Random.Range(0f, 1f);
            var c = UnityEngine.Random.Range(0f, 1f);

            // Dividing by the sum makes the three weights add to 1, so the blended point lies
            // within the chosen triangle.
            var total = a + b + c;

            a /= total;
            b /= total;
            c /= total;

            return new Vector3(
                p0.x * a + p1.x * b + p2.x * c,
                p0.y * a + p1.y * b + p2.y * c,
                p0.z * a + p1.z * b + p2.z * c
            );
        }

        //Triangulate a shape points list
        public static void Triangulate(ShapePoint[] shapePoints, out Vector3[] vertices, out int[] triangles, float z = 0f)
        {
            // vertices keeps the shape points in order at depth z, so the returned triangle
            // indices refer directly to shapePoints. segments lists the closed outline as index
            // pairs, which for three points are 0,1 1,2 2,0.
            int countPoints = shapePoints.Length;
            var pointList = new List<Vector3>(countPoints);
            for (int i = 0; i < countPoints; i++)
            {
                pointList.Add(new Vector3(shapePoints[i].x, shapePoints[i].y, z));
            }
            List<int> segments = new List<int>(countPoints);
            for (int i = 0; i < countPoints; i++)
            {
                segments.Add(i);
                if (i + 1 == countPoints)
                    segments.Add(0);
                else
                    segments.Add(i + 1);
            }
            // The triangulator gets the outline and the normal (0,0,-1); only the triangles output
            // of Fill is kept, and its edge outputs are discarded.
            var triangulator = new ShatterToolkit.Triangulator(pointList, segments, new Vector3(0, 0, -1));
            triangulator.Fill(out int[] edges, out triangles, out int[] triangleEdges);
            vertices = pointList.ToArray();
        }

        //Check if a point is in a triangle
        public static bool IsPointInsideTriangle(ref Vector3 point, ref Vector3 triangle0, ref Vector3 triangle1, ref Vector3 triangle2)
        {
            // The normal comes from the triangle's own winding, which is the orientation the
            // five-argument overload needs.
            Vector3 triangleNormal = Vector3.Cross(triangle1 - triangle0, triangle2 - triangle0);
            return IsPointInsideTriangle(ref point, ref triangle0, ref triangle1, ref triangle2, ref triangleNormal);
        }

        //Is a point in a triangle
        public static bool IsPointInsideTriangle(ref Vector3 point, ref Vector3 triangle0, ref Vector3 triangle1, ref Vector3 triangle2, ref Vector3 triangleNormal)
        {
            // If the triangle has bad normals, return false
            if (Vector3.Cross(triangle1 - triangle0, triangle2 - triangle0) == Vector3.zero)
                return false;
            // Each cross product of two vertex offsets from point points the same way as the
            // normal when point is on the inner side of that edge, so a negative dot on any edge
            // means outside. Dots of exactly 0 pass, so points on an edge count as inside, and
            // triangleNormal must match the triangle's winding or every interior point fails.
            var relativePoint0 = triangle0 - point;
            var relativePoint1 = triangle1 - point;
            var relativePoint2 = triangle2 - point;

            if (Vector3.Dot(Vector3.Cross(relativePoint0, relativePoint1), triangleNormal) < 0f ||
               Vector3.Dot(Vector3.Cross(relativePoint1, relativePoint2), triangleNormal) < 0f ||
               Vector3.Dot(Vector3.Cross(relativePoint2, relativePoint0), triangleNormal) < 0f)
                return false;
            return true;
        }

        //Rotate point by angle
        public static Vector2 RotatePoint(Vector2 p, float angle)
        {
            // Same degree-based counterclockwise rotation as the Vector2 RotateVector.
            angle = -angle * Mathf.Deg2Rad;
            float cosAngle = Mathf.Cos(angle),
                sinAngle = Mathf.Sin(angle);
            return new Vector2(p.x * cosAngle + p.y * sinAngle, -p.x * sinAngle + p.y * cosAngle);
        }
    }
}
