// How a MoveableObject turns: not at all, clockwise, counter-clockwise, facing its motion, or along a path.
public enum MoveableRotateType
{
    None,
    CW,
    CCW,
    ByDirection,
    PinponOnPath,
    ReversePinponOnPath
}
