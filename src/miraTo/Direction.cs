namespace miraTo
{
    // Path direction (Forward, Reverse), screen sides and turning senses.
    public enum Direction
    {
        Forward,
        Reverse,
        Top,
        Bottom,
        Left,
        Right,
        CLOCKWISE,
        COUNTERCLOCKWISE
    }
}
