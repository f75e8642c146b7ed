/// <summary>
/// The kind of blade: a power slash also cuts through obstacles that do not burn.
/// </summary>
public enum SlashType
{
    Normal,
    PowerSlash,
}
