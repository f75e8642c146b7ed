namespace GameCore
{
    /// <summary>
    /// What the game tells the framework at start-up: its paths, build mode, platform and set-up steps.
    /// </summary>
    public interface IGameOptions
    {
        string GetReadonlyPath();
        string GetWritablePath();
        bool IsDebugMode();
        bool IsEditorMode();
        string GetPlatform();
        void OnAssetbundleSetup();
        void OnGameSetup();
    }
}
