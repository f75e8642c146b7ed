/// <summary>
/// The framework's audio service; the game plays its sounds through SoundManager and MusicManager.
/// </summary>
public class AudioMgr : GameCore.CSingleton<AudioMgr>
{
}
