/// <summary>
/// Tags under which loaded assets are kept, so a whole group can be let go at once.
/// </summary>
public static class AbTag
{
    public const string Global = "Global";
    public const string Debug = "Debug";
    public const string Map = "Map";
    public const string Game = "Game";
}
