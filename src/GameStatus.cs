/// <summary>
/// Where the level session is: only Playing lets slices and boss skills run.
/// </summary>
public enum GameStatus
{
    Initializing,
    Starting,
    Playing,
    StageFailed,
    LevelFailed,
    LevelCompleted,
}
