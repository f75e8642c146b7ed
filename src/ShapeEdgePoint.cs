/// <summary>
/// Pairs an index with a length for a point on a shape edge.
/// </summary>
internal struct ShapeEdgePoint
{
    public int index;
    public float length;

    public ShapeEdgePoint(int index, float length)
    {
        this.index = index;
        this.length = length;
    }
}
