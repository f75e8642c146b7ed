namespace miraTo
{
    // The kind of an outline vertex: an edge between two Iron vertices cannot be cut.
    public enum ShapePointType
    {
        Normal,
        Iron
    }
}
