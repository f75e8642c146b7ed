namespace MCShape
{
    // The two outlines of the board mesh: the back one at z = 0 and the inset front one at z = -height.
    public enum ShapeLayer
    {
        backLayer,
        frontLayer
    }
}
