/*
 * A HUD icon that counts up unscaled time toward a duration, fills a progress image as it goes,
 * and plays an optional sound clip alongside. End, interruption and rewind are reported through
 * callbacks passed to Init. Init must run before Start, because Start begins the timer and the
 * sound calls use the AudioSource that Init fetches. Update advances time only while the status is
 * Playing and no tutorial flag is set. When time reaches the duration, the end callback fires and
 * the controller removes the timer; stopping or destroying a running timer fires the interrupted
 * callback instead.
 */
using GameCore;
using GameLogic;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpHudTimer : PowerUpHudIcon
{
	private PowerUpTimerStatus status;
	/// <summary>
	/// Elapsed seconds, counted up from 0 and held within 0 to _duration.
	/// </summary>
	private float _time;
	private float _duration;
	private System.Action<PowerUpHudTimer> onTimerEndMethod;
	private System.Action<PowerUpHudTimer> onTimerInterruptedMethod;
	private System.Action<PowerUpHudTimer> onTimerRewindMethod;
	private bool playQuickAppearAnimation = false;

	private AudioSource audioSource;
	private bool isTutorialEnabled;
	/// <summary>
	/// Set by each StartTimer call; pause, resume and stop touch the AudioSource only when the last
	/// start asked for sound.
	/// </summary>
	private bool soundEnabled = true;

	public Image progress;

	public override Vector3 size
	{
		get{ return new Vector3(1.0f, 1.0f, 1.0f); }
	}

	public float time
	{
		get{ return _time; }
	}

	public float duration
	{
		get{ return _duration; }
	}

	#region Inherited methods

	/// <summary>
	/// Runs the base Init, then stores the duration and callbacks and binds soundFx to this
	/// object's AudioSource, so the object must carry an AudioSource component.
	/// </summary>
	public void Init(	string timerName,
	                 	float timerDuration,
	                 	CAtlasData atlas,
	                 	string sptName,
	                 	AudioClip soundFx,
	                 	PowerUpController powerUpController,
	                 	System.Action<PowerUpHudTimer> timerEndMehtod,
	                 	System.Action<PowerUpHudTimer> timerInterruptedMethod,
	                 	System.Action<PowerUpHudTimer> timerRewindMethod,
	                 	bool quickAppearAnimation)
	{
		Init(timerName, atlas, sptName, powerUpController);
		_duration = timerDuration;
		onTimerEndMethod = timerEndMehtod;
		onTimerInterruptedMethod = timerInterruptedMethod;
		onTimerRewindMethod = timerRewindMethod;
		playQuickAppearAnimation = quickAppearAnimation;
		audioSource = GetComponent<AudioSource>();
		audioSource.clip = soundFx;
	}
	#endregion

	private void Awake()
	{
		
	}

	private void Start()
	{
		StartTimer();
	}

	private void Update()
	{
		if (isTutorialEnabled)
			return;

		if (status == PowerUpTimerStatus.Playing)
		{
			// Unscaled time keeps the timer running even when Time.timeScale is slowed or set to
			// 0.
			_time += Time.unscaledDeltaTime;
			if (_time >= _duration)
			{
				// Clamping before the fill keeps the last frame at exactly full; for example, with
				// duration 5 and time 5.02, time becomes 5 and fillAmount becomes 1.0.
				_time = _duration;
				OnTimerDidFinished();
			}
			progress.fillAmount = _time / _duration;
		}
	}

	#region Timer операции

	/// <summary>
	/// Resets elapsed time to 0 and sets Playing; passing false also stops any clip already
	/// playing.
	/// </summary>
	private void StartTimer(bool withSound = true)
	{
		status = PowerUpTimerStatus.Playing;
		_time = 0.0f;
		soundEnabled = withSound;
		if (withSound)
		{
			PlaySoundFx();
		}
		else
		{
			StopSoundFx();
		}
	}

	/// <summary>
	/// Restarts from zero, silently, with the new length, and sets Playing even if the timer had
	/// finished or been stopped.
	/// </summary>
	public void StartTimerWithNewDuration(float duration)
	{
		_duration = duration;
		StartTimer(false);
	}

	public void PauseTimer()
	{
		status = PowerUpTimerStatus.Paused;
		if (soundEnabled)
		{
			PauseSoundFx();
		}
	}

	/// <summary>
	/// Only a Paused timer resumes; a Stopped or Finished one stays as it is.
	/// </summary>
	public void ResumeTimer()
	{
		if (status == PowerUpTimerStatus.Paused)
		{
			status = PowerUpTimerStatus.Playing;
			if (soundEnabled)
			{
				ResumeSoundFx();
			}
		}
	}

	/// <summary>
	/// Moves elapsed time without changing status, and moves the audio to the same fraction of the
	/// clip; for example, with a 4 s clip, duration 10 and time 5, the audio time becomes 2 s.
	/// </summary>
	public void RewindTimer(float time = 0.0f)
	{
		_time = Mathf.Clamp(time, 0, _duration);
		if (soundEnabled && audioSource.clip != null)
		{
			audioSource.time = audioSource.clip.length * (_time / _duration);
		}
		if (onTimerRewindMethod != null)
		{
			onTimerRewindMethod(this);
		}
	}

	/// <summary>
	/// Acts only on Playing or Paused, so a repeated call, or a call after finishing, raises no
	/// second interrupted callback.
	/// </summary>
	public void StopTimer()
	{
		if (status == PowerUpTimerStatus.Playing || status == PowerUpTimerStatus.Paused)
		{
			status = PowerUpTimerStatus.Stopped;
			if (onTimerInterruptedMethod != null)
			{
				onTimerInterruptedMethod(this);
			}
			if (soundEnabled)
			{
				StopSoundFx();
			}
		}
	}

	private void OnTimerDidFinished()
	{
		// The end callback runs before the controller removes this timer.
		status = PowerUpTimerStatus.Finished;
		if (onTimerEndMethod != null)
		{
			onTimerEndMethod(this);
		}
		OnDisapearAnimDidFinish();
	}

	public void OnDisapearAnimDidFinish()
	{	
		controller.RemoveTimer(this);
	}
	#endregion


	public override void DestroyGameObject()
	{
		// Raises the interrupted callback only for an active timer that neither finished nor was
		// stopped, so StopTimer followed by destruction reports once.
		if (status != PowerUpTimerStatus.Finished && status != PowerUpTimerStatus.Stopped && _isActive && onTimerInterruptedMethod != null)
		{
			onTimerInterruptedMethod(this);
		}
		base.DestroyGameObject();
	}

	public void ChangeIcon(Sprite sprite, bool withAnimation = false)
	{
	}

	#region Sound
	private void PlaySoundFx()
	{
		// Plays only when a clip is set and the global sound setting is on, and always starts from
		// the beginning of the clip.
		if (audioSource.clip != null && GameDataMgr.Instance.isSoundEnabled)
		{
			audioSource.time = 0.0f;
			audioSource.Play();
		}
	}

	private void StopSoundFx()
	{
		if (audioSource.clip != null)
		{
			audioSource.Stop();
		}
	}

	private void ResumeSoundFx()
	{
		if (audioSource.clip != null && GameDataMgr.Instance.isSoundEnabled)
		{
			audioSource.Play();
		}
	}

	private void PauseSoundFx()
	{
		if (audioSource.clip != null)
		{
			audioSource.Pause();
		}
	}
	#endregion

	#region Event handlers
	private void OnTutorialStart(string tutorialName)
	{
	}

	private void OnTutorialComplete(string tutorialName)
	{
		// Clearing the flag lets Update advance the timer again.
		isTutorialEnabled = false;
	}
	#endregion


	#region Activation events
	/// <summary>
	/// Subscribes on enable; both OnDisable and OnDestroy unsubscribe, and removing a handler that
	/// is not subscribed has no effect.
	/// </summary>
	private void OnEnable()
	{
		EventManager.OnTutorialStart += OnTutorialStart;
		EventManager.OnTutorialComplete += OnTutorialComplete;
	}

	private void OnDisable()
	{
		UnregisterEvents();
	}

	private void OnDestroy()
	{
		UnregisterEvents();
	}

	private void UnregisterEvents()
	{
		EventManager.OnTutorialStart -= OnTutorialStart;
		EventManager.OnTutorialComplete -= OnTutorialComplete;
	}
	#endregion

	/// <summary>
	/// Stopped is the first member and so the default; status stays Stopped until Start runs.
	/// </summary>
	private enum PowerUpTimerStatus
	{
		Stopped,
		Playing,
		Paused,
		Finished
	}
}
