/// <summary>
/// Brings removed pieces back into a boundary shape one at a time and reports each piece's size as
/// a share of the original area. The constructor stores the shape's original area and turns on its
/// history, which must happen before slicing for there to be anything to restore. The query methods
/// only ask the shape, while RewindTimeForOnePiece compares the area before and after one restore.
/// </summary>
public class BossTimeCoreAction
{
    public static readonly float minSlicePercent = 0.002f;

    private GameController gameController;
    private BoundaryShape boundaryShape;

    private float originalShapeArea;

    private bool _isDisposed = false;

    //-----------------------------------------------------

    public BossTimeCoreAction(GameController aGameController, BoundaryShape aBoundaryShape)
    {
        gameController = aGameController;
        boundaryShape = aBoundaryShape;
    
        // Stored once, so every piece is measured against the same base rather than the current
        // area, which changes as pieces are restored.
        originalShapeArea = boundaryShape.originalArea;
        boundaryShape.EnableHistory();
    }

    ~BossTimeCoreAction()
    {
        Dispose();
    }

    //-----------------------------------------------------

    public void Dispose()
    {
        if (!_isDisposed)
        {
            _isDisposed = true;
        }
    }

    //-----------------------------------------------------

    public bool CanRewindTime()
    {
        return boundaryShape.IsReadyForGetBackPiece();
    }

    public bool RewindTimeForOnePiece(out float piecePercentage)
    {
        // Read before the restore because the piece size is the growth in current area.
        var prevArea = boundaryShape.currentArea;
        var result = boundaryShape.GetBackRemovedPiece();

        if (result)
        {
            // Example: current area grows from 60 to 65, the modifier is 1 and the original area
            // is 100, so piecePercentage = 5 * 1 / 100 = 0.05.
            piecePercentage = (boundaryShape.currentArea - prevArea) * gameController.slicePercentageModifier / originalShapeArea;
            return result;
        }

        piecePercentage = 0f;
        return result;
    }

    public bool AllPiecesAreItsPlace()
    {
        return boundaryShape.IsHistoryEmpty();
    }

    //-----------------------------------------------------

    public void Reset()
    {

    }
}
