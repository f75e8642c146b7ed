/*
 * Tests a segment against a 0.2-radius circle at the obstacle's position.
 */
using UnityEngine;
using miraTo;
public class Obstacle_Airplanes : BaseObstacle
{
    #region Public methods
    public bool StandCollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint)
    {
        Vector2 collPoint;
        if (iMath.CircleCollidesSegment(position, 0.2f, point1, point2, out collPoint))
        {
            // The hit point is converted to world space; a miss reports Vector3.zero.
            collidePoint = ConvertLocalPointToWorldPoint(collPoint);
            return true;
        }
        collidePoint = Vector3.zero;
        return false;
    }
    #endregion
}
