/*
 * Wraps the AudioSource on a GameObject to play one clip with optional delay and fade-in, and
 * stops it with optional fade-out. Fades tween the public _audioVolume field, and each tween
 * update copies that field into the source's volume. Nothing plays while GameDataMgr reports sound
 * as disabled. While the component is enabled, stage and level end events stop playback, and game
 * pause and resume events pause and resume both the source and any running fade.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using GameCore;
using GameLogic;
using miraTo;

[RequireComponent(typeof(AudioSource))]
public class GameSoundPlayer : MonoBehaviour
{
	[NonSerialized]
	public float _audioVolume;

    private AudioSource _source;
    private Tweener _tweener;
    private bool isPlaying;

    /// <summary>
    /// Returns the existing component or adds one; RequireComponent makes Unity add an AudioSource
    /// alongside a newly added player.
    /// </summary>
    public static GameSoundPlayer Get(GameObject go)
	{
        GameSoundPlayer player = go.GetComponent<GameSoundPlayer>();
		if (player == null) {
			player = go.AddComponent<GameSoundPlayer>();
		}
		return player;
	}

    void Awake()
    {
        _source = GetComponent<AudioSource>();
    }

    public void Play(AudioClip audio, float volume = 1, float fadeIn = 0, float delay = 0, bool loop = false)
    {
		// With sound disabled the call does nothing, and isPlaying keeps its previous value.
		if (CSingleton<GameDataMgr>.Instance.isSoundEnabled) {
	        _source.clip = audio;
	        _source.loop = loop;
	        
	        // The source starts playing at once at volume 0. With fadeIn 0.5 and delay 1, it is
	        // silent for 1 s and then rises to the target volume over 0.5 s.
	        if (fadeIn > 0 || delay > 0) {
	            KillTween();
	            _source.volume = _audioVolume = 0;
	            _tweener = HOTween.To(this, fadeIn, new TweenParms()
	                                  .IntId(Config.tweenIdGame)
	                                  .Delay(delay)
	                                  .Prop("_audioVolume", volume)
	                                  .OnUpdate(OnAudioUpdate)
	                                  .OnComplete(OnAudioDidFinish));
	        }
	        else {
	            // Kills any running fade so a fade-out still in progress cannot pull the new clip
	            // down to zero.
	            KillTween();
	            _source.volume = _audioVolume = volume;
	        }
	        _source.Play();
	        isPlaying = true;
		}
    }
	
	// 突然
    public void PlayOneShot(AudioClip audio)
    {
		if (CSingleton<GameDataMgr>.Instance.isSoundEnabled) {
        	// One-shots do not set isPlaying, so Stop does nothing when the only sounds are
        	// one-shots.
        	_source.PlayOneShot(audio);
		}
    }
	
	// 停止声音
    public void Stop(float fadeOut = 0, float delay = 0)
    {
        if (isPlaying) {
	        // A fade-out leaves the source running; OnAudioDidFinish stops it once the volume has
	        // reached zero.
	        if (fadeOut > 0 || delay > 0) {
		        _tweener = HOTween.To(this, fadeOut, new TweenParms()
		                              .IntId(Config.tweenIdGame)
		                              .Delay(delay)
		                              .Prop("_audioVolume", 0f)
		                              .OnUpdate(OnAudioUpdate)
		                              .OnComplete(OnAudioDidFinish));
	        }
	        else {
	            KillTween();
	            _source.Stop();
	            isPlaying = false;
	        }
        }
    }
	
	// 暂停声音
	public void Pause()
	{
		// The fade is paused together with the source, so the volume does not keep changing during
		// a pause.
		if (_tweener != null) {
			_tweener.Pause();
		}
		_source.Pause();
	}
	
	// 继续声音
	public void Resume()
	{
		if (_tweener != null) {
			_tweener.Play();
		}
		_source.UnPause();
	}

	void OnAudioUpdate ()
	{
		_source.volume = _audioVolume;
	}
	
	void OnAudioDidFinish ()
	{
		// Only a fade that ended at zero stops the source, so a completed fade-in leaves the clip
		// playing.
		if (_audioVolume == 0) {
			_source.Stop();
			isPlaying = false;
		}
		_tweener = null;
	}

	void KillTween ()
	{
        if (_tweener != null) {
            HOTween.Kill(_tweener);
            _tweener = null;
        }
	}
	
	/// <summary>
	/// Stage and level end events all stop the sound immediately, with no fade.
	/// </summary>
	void OnStageFailed ()
	{
		Stop();
	}
	
	void OnStageCompleted ()
	{
		Stop();
	}

    void OnLevelCompleted()
    {
        Stop();
    }

    void OnGamePause()
    {
        Pause();
    }

    void OnGameResume()
    {
        Resume();
    }

    /// <summary>
    /// Handlers are attached on enable and removed on disable or destroy; removing a handler that
    /// is not attached does nothing.
    /// </summary>
    void OnEnable()
    {
        EventManager.OnStageFailed += OnStageFailed;
        EventManager.OnStageCompleted += OnStageCompleted;
        EventManager.OnLevelCompleted += OnLevelCompleted;
        EventManager.OnGamePause += OnGamePause;
        EventManager.OnGameResume += OnGameResume;
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
        // Kills the fade on destroy so the tween does not keep calling OnAudioUpdate on a
        // destroyed source.
        KillTween();
    }

    void UnregisterEvents()
    {
        EventManager.OnStageFailed -= OnStageFailed;
        EventManager.OnStageCompleted -= OnStageCompleted;
        EventManager.OnLevelCompleted -= OnLevelCompleted;
        EventManager.OnGamePause -= OnGamePause;
        EventManager.OnGameResume -= OnGameResume;
    }
}
