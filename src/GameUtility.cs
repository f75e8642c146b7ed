using GameCore;

/// <summary>
/// Holds the game options given at start-up and the values read from them.
/// </summary>
public static class GameUtility
{
    public static IGameOptions options { get; private set; }
    public static string ReadonlyPath { get; private set; }
    public static string WritablePath { get; private set; }
    public static string Platform { get; private set; }
    public static bool isDebugMode { get; private set; }

    public static void Init(IGameOptions gameOptions)
    {
        options = gameOptions;
        ReadonlyPath = gameOptions.GetReadonlyPath();
        WritablePath = gameOptions.GetWritablePath();
        Platform = gameOptions.GetPlatform();
        isDebugMode = gameOptions.IsDebugMode();
        gameOptions.OnGameSetup();
        gameOptions.OnAssetbundleSetup();
    }
}
