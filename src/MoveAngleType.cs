// How CShapeObject.GetMoveAngle picks a start direction: any angle, moveAngle +- rangleAngle, or moveAngle itself.
public enum MoveAngleType
{
    Random,
    Range,
    Fixed
}
