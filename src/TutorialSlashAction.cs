/*
 * Holds one guided slash step: a hand animation shows the cut between two points, and the step
 * completes when any shape is sliced. IsCorrectSlice lets the manager accept only slices whose
 * ends fall near the two points, in either order.
 */
using UnityEngine;
using Holoville.HOTween;

public class TutorialSlashAction : TutorialAction
{
    private Vector2 _point1;
    private Vector2 _point2;
    private float _tolerance;
    private TutorialHand handle;

    public Vector2 point1
    {
        get
        {
            return _point1;
        }
    }

    public Vector2 point2
    {
        get
        {
            return _point2;
        }
    }

    public float tolerance
    {
        get
        {
            return _tolerance;
        }
    }

    public TutorialSlashAction(Vector2 point1, Vector2 point2, float tolerance, string name = null, string assetName = null)
        : base()
    {
        _point1 = point1;
        _point2 = point2;
        _tolerance = tolerance;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // The hand is built on first entry and destroyed in OnExit, so every entry after an exit
        // creates a fresh one.
        if (handle == null)
        {
            GameObject actionObj = TutorialData.CreateAsset("assets/bundle/prefabs/toturial/Tutorial_Hand_Big.prefab");
            handle = new TutorialHand(actionObj);
        }

        handle.StartSlashAnimation(_point1, point2);
        // Unsubscribed in OnExit. Completion does not check the slice's endpoints itself;
        // IsCorrectSlice covers that.
        EventManager.OnShapeSliced += OnShapeSliced;
    }

    public override void OnExit()
    {
        base.OnExit();

        EventManager.OnShapeSliced -= OnShapeSliced;
        if(handle != null)
        {
            handle.Destroy();
            handle = null;
        }
    }

    private void OnShapeSliced(float slicePercent)
    {
        isCompleted = true;
    }

    public override bool IsCorrectSlice(miraTo.IntersectionPoint slicePoint1, miraTo.IntersectionPoint slicePoint2)
    {
        Vector2 correctPoint1 = point1;
        Vector2 correctPoint2 = point2;
        float tol = tolerance;

        // Either endpoint order is accepted. Example: target (-1.5,-3) to (1.5,-2.25) with
        // tolerance 1. A slice from (1.2,-2.5) to (-1,-3.4) fails the first pairing but matches
        // the swapped one (offsets 0.3, 0.25, 0.5 and 0.4).
        return (IsTwoPointNearest(slicePoint1, correctPoint1, tol) && IsTwoPointNearest(slicePoint2, correctPoint2, tol) ||
                 IsTwoPointNearest(slicePoint1, correctPoint2, tol) && IsTwoPointNearest(slicePoint2, correctPoint1, tol));
    }

    private bool IsTwoPointNearest(miraTo.IntersectionPoint point1, Vector2 point2, float tolerance)
    {
        // Per-axis box test with inclusive bounds, so a point near a corner of the box may lie up
        // to tolerance times √2 away.
        return Mathf.Abs(point1.x - point2.x) <= tolerance && Mathf.Abs(point1.y - point2.y) <= tolerance;
    }
}
