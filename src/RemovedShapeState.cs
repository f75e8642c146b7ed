/*
 * Snapshot of a cut: the shape's points, the two cut points and flags for which side remains. The
 * constructor clones the point array so later changes to the caller's array leave it unchanged,
 * and a null array stays null.
 */
using UnityEngine;
using miraTo;

public struct RemovedShapeState
{
    public ShapePoint[] shapePoints;
    public Vector2 slashPoint1, slashPoint2;
    public bool firstShapeRemaining;
    public bool firstShapeIsToTheRightOfCut;

    public RemovedShapeState(ShapePoint[] shapePoints, Vector2 slashPoint1, Vector2 slashPoint2, bool firstShapeRemaining, bool firstShapeIsToTheRightOfCut)
    {
        this.shapePoints = shapePoints == null ? null : (ShapePoint[])shapePoints.Clone();
        this.slashPoint1 = slashPoint1;
        this.slashPoint2 = slashPoint2;
        this.firstShapeRemaining = firstShapeRemaining;
        this.firstShapeIsToTheRightOfCut = firstShapeIsToTheRightOfCut;
    }
}
