/// <summary>
/// The side a plant grows out of, which decides how its quad sways.
/// </summary>
public enum PlantAnimFace
{
    Top,
    Right,
    Left,
}
