/// <summary>
/// A booster the player spends from the items (or gets free from a bonus); parsed by name in Booster.GetType.
/// </summary>
public enum BoosterType
{
    None,
    Shield,
    ExtraSlash,
    ExtraBamboo,
    Bomb,
    Thunderbolt,
    PowerSlash,
    DragonBreath,
    Buddha,
    ExtraSword,
}
