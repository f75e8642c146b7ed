/*
 * Extends SoundManager with clips for slicing, wrong and missed slashes, iron collisions and a
 * stage-clear swoosh, plus one looping hum for electric pods. Several pods can be active at once,
 * so a retain count decides when the shared looping source starts and stops. Pause and resume
 * events pause and restart that loop, and the game events are attached through the overridden
 * RegisterEvents.
 */
using GameCore;

public class GameSoundManager : SoundManager
{
	private UnityEngine.AudioSource podElectricitySource;
	int podElectricityRetainCount;
	float lastIronCollideTime;
	
	[UnityEngine.Header("Slash")]
	public UnityEngine.AudioClip[] slashSounds;
	public UnityEngine.AudioClip slashWrong;
	public UnityEngine.AudioClip slashMiss;
	public UnityEngine.AudioClip ironCollide;
	
	[UnityEngine.Header("Others")]
	public UnityEngine.AudioClip podElectricity;
	public UnityEngine.AudioClip stageClearSwoosh;
	
	bool isGamePaused;
	
	public void PlaySlashSound(int soundIndex)
	{
		// An index outside the array, including any index when the array is empty, is silently
		// ignored.
		if (soundIndex < 0 || soundIndex >= slashSounds.Length) {
			return;
		}
		Play(slashSounds[soundIndex], 1f);
	}
	
	public void PlaySlashWrong()
	{
		Play(slashWrong, 1f);
	}
	
	public void PlaySlashMiss()
	{
		Play(slashMiss, 1f);
	}
	
	public void PlayIronCollide()
	{
		float time = UnityEngine.Time.time;
		// Throttles collisions to one per 0.1 s: hits at 1.00, 1.05 and 1.12 play at 1.00 and 1.12
		// only.
		if (time - lastIronCollideTime > 0.1f) {
			lastIronCollideTime = time;
			Play(ironCollide, 1f);
		}
	}
	
	public void EnablePodElectricitySound()
	{
		// Builds the looping source once. The start and stop calls below only adjust the count
		// until this has run.
		if (podElectricitySource == null) {
			podElectricitySource = gameObject.AddComponent<UnityEngine.AudioSource>();
			// Shares the base source's mixer group, so the hum follows the same mixer routing as
			// other effects.
			podElectricitySource.outputAudioMixerGroup = source.outputAudioMixerGroup;
			podElectricitySource.loop = true;
			podElectricitySource.volume = 0.3f;
			podElectricitySource.clip = podElectricity;
			podElectricitySource.playOnAwake = false;
		}
	}
	
	public void OnPodElectricityStart()
	{
		// Playback begins only on the first retain. The count still rises while sound is off or
		// the game is paused, so a later resume or level start can play the loop.
		if (isEnabled && podElectricitySource && podElectricityRetainCount == 0 && !isGamePaused) {
			podElectricitySource.Play();
		}
		podElectricityRetainCount++;
	}
	
	public void OnPodElectricityStop()
	{
		// Each stop must pair with an earlier start; the loop stops only when the last retaining
		// pod releases it.
		podElectricityRetainCount--;
		if (isEnabled && podElectricitySource && podElectricityRetainCount == 0) {
			podElectricitySource.Stop();
		}
	}
	
	public void PlayStageClearSwoosh()
	{
		Play(stageClearSwoosh, 0.35f);
	}

    // 游戏暂停
    void OnGamePause ()
	{
		// Pausing does not check isEnabled, so an active loop is paused even when sound is off.
		if (podElectricitySource && podElectricityRetainCount > 0) {
			podElectricitySource.Pause();
		}
		isGamePaused = true;
	}

    // 游戏恢复
    void OnGameResume ()
	{
		if (isEnabled && podElectricitySource && podElectricityRetainCount > 0) {
			podElectricitySource.Play();
		}
		isGamePaused = false;
	}

    // 游戏开始
    void OnLevelStart ()
	{
		// Level start behaves like resume, restarting the hum for any pods still retained.
		if (isEnabled && podElectricitySource && podElectricityRetainCount > 0) {
			podElectricitySource.Play();
		}
		isGamePaused = false;
	}

    protected override void RegisterEvents ()
	{
		// Base registration runs first, and the subclass adds its own handlers after it.
		base.RegisterEvents();
		EventManager.OnGamePause += OnGamePause;
		EventManager.OnGameResume += OnGameResume;
		EventManager.OnLevelStart += OnLevelStart;
	}
	
	protected override void UnregisterEvents ()
	{
		base.UnregisterEvents();
		EventManager.OnGamePause -= OnGamePause;
		EventManager.OnGameResume -= OnGameResume;
		EventManager.OnLevelStart -= OnLevelStart;
	}
}
