/*
 * Counts consecutive slices into a combo chain driven by EventManager events. Each slice that
 * passes the size and power-up checks extends the chain and raises the best combo for the session,
 * the level stats and the saved level record. The on-screen counter is shown from the second slice
 * on, and each counted slice restarts a countdown. When the countdown in Update runs out or the
 * player collides, the chain breaks and the counter hides. InitGame sets the thresholds and Init
 * supplies the objects that slice handling uses, so both must run before slices arrive.
 */
using DG.Tweening;
using GameCore;
using miraTo;
using UnityEngine;
using UnityEngine.UI;

public class Combo : CMonoSingleton<Combo>
{
	private float hudPowerComboShakeAmout = 0.01f;

	private PowerUpController powerUpCtrl;
	private SoundManager soundManager;
	private LevelStats levelStats;

	private bool isComboEnabled;
	/// <summary>
	/// The current chain length; maxSliceCountInChain is the longest chain since the last Clear.
	/// </summary>
	private int _sliceCountInChain;
	private int maxSliceCountInChain;
	private int sliceCountForLabel;

	private bool inComboChain;
	private bool _isPowerComboMode;
	private bool isVisible;

	private Vector3 defaultCountPos;
	private Vector3 defaultFirePos;

	private float sliceTimer;
	private float hudPowerComboShakeTime;

	//Constants
	
	private float minSlicePercent;
	private float timeOutInSeconds;
	private float powerComboTimeOutInSeconds;
	private float powerComboMinSlashCount;

	//-----------------------------------------------------

	// Sounds
	
	[Header("Sounds")]
	public AudioClip soundComboFire;
	
	// Game Controls

	public GameObject combo;

	public Text txtCombo;
	
	public bool isPowerComboMode
	{
		get { return _isPowerComboMode; }
	}
	
	public int sliceCountInChain
	{
		get { return _sliceCountInChain; }
	}

	public int MaxCombo
	{
		get { return maxSliceCountInChain; }
	}

	//-----------------------------------------------------

	private void OnEnable()
	{
		EventManager.OnShapeSliced += OnShapeSliced;
		EventManager.OnPlayerCollided += BreakComboChain;
		EventManager.OnGameReset += SoftReset;
		EventManager.OnStageStart += OnStageStart;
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
		EventManager.OnShapeSliced -= OnShapeSliced;
		EventManager.OnPlayerCollided -= BreakComboChain;
		EventManager.OnGameReset -= SoftReset;
		EventManager.OnStageStart -= OnStageStart;
	}

	//-----------------------------------------------------
	
	private DG.Tweening.Tweener comboTweener;

	//-----------------------------------------------------
	
	public void InitGame()
	{
		minSlicePercent = 0.0001f;
		timeOutInSeconds = 2f;
		powerComboTimeOutInSeconds = 2f;
		powerComboMinSlashCount = int.MaxValue;

		isComboEnabled = true;
		// Set to true first so that the following Hide really deactivates the counter, because
		// Hide leaves the object alone while isVisible is false.
		isVisible = true;

		Hide();
	}

	public void Init(PowerUpController aPowerUpController, SoundManager aSoundManager, LevelStats aLevelStats)
	{
		powerUpCtrl = aPowerUpController;
		soundManager = aSoundManager;
		levelStats = aLevelStats;
	}

	//-----------------------------------------------------

	private void Update()
	{
		// The countdown runs only during a chain, and each counted slice refills it, so 2 s
		// without a qualifying slice breaks the chain.
		if (inComboChain)
		{
			float dt = Time.deltaTime;

			sliceTimer -= dt;
			if (sliceTimer <= 0f)
			{
				BreakComboChain();
			}

			if (_isPowerComboMode)
			{
				hudPowerComboShakeTime += dt;
				if (hudPowerComboShakeTime > 0.03f)
				{
					hudPowerComboShakeTime = 0f;
					
				}
			} 
		}
	}

	private void Show()
	{
		if (!isVisible)
		{
			isVisible = true;
			
			// Game Controls
			
			Utility.CustomSetActive(combo, true);
		}
	}

	private void Hide()
	{
		if (isVisible)
		{
			isVisible = false;
			
			// Game Controls
			
			Utility.CustomSetActive(combo, false);
		}

		// The pop-in tween is killed even if the counter was already hidden.
		if (comboTweener != null)
		{
			comboTweener.Kill();
			comboTweener = null;
		}
	}

	//-----------------------------------------------------

	private void BreakComboChain()
	{
		inComboChain = false;
		_sliceCountInChain = 0;

		Hide();

		// Ending a chain also ends power combo mode and raises its end event.
		if (_isPowerComboMode)
		{
			FinishPowerCombo(false);
		}
	}

	//-----------------------------------------------------

	private void StartPowerCombo()
	{
		_isPowerComboMode = true;
		
		soundManager.Play(soundComboFire);

		EventManager.PowerComboStart();
	}

	private void FinishPowerCombo(bool quick = false)
	{
		_isPowerComboMode = false;

		EventManager.PowerComboEnd();
	}

	//-----------------------------------------------------

	private void OnChangeCountNumber()
	{
		SetCounterLabel(sliceCountForLabel);
	}

	private void SetCounterLabel(int count)
	{
			txtCombo.text = "x" + count;

			var comboTr = combo.transform;
			// A new pop-in starts only when none is running, so quick slices update the text
			// without restarting the scale animation.
			if(comboTweener == null || (!comboTweener.IsPlaying()))
			{
			comboTr.localScale = Vector3.zero;
			// Scales from 0 to full size over 0.6 s with an overshoot ease; the id ties the tween
			// to this component.
			comboTweener = comboTr.DOScale(Vector3.one, 0.6f).SetEase(Ease.OutBack).SetId(this);
			}
	}
	
	//-----------------------------------------------------

	private void OnShapeSliced(float slicePercent)
	{
		// Slices below the minimum, for example 0.00005 against 0.0001, are ignored entirely and
		// do not refresh the countdown.
		if (!isComboEnabled || slicePercent < minSlicePercent) return;

		// While powerUpCtrl.isBuddhaZenModeActive is set, slices count only if power combo mode is
		// already on.
		if (powerUpCtrl.isBuddhaZenModeActive && !_isPowerComboMode) return;
		
		inComboChain = true;
		_sliceCountInChain++;
		
		if (_sliceCountInChain > maxSliceCountInChain)
		{
			maxSliceCountInChain = _sliceCountInChain;

			levelStats.SetMaxCombo(_sliceCountInChain);

			// The saved per-level best is raised only when this session's best passes it.
			var ld = GameCore.CSingleton<GameLogic.PlayerData>.Instance.data.GetLvDataByID(GameController.active.levelData.levelID);
			if (maxSliceCountInChain > ld.maxCombo)
			{
				ld.maxCombo = maxSliceCountInChain;
			}
		}

		sliceCountForLabel = _sliceCountInChain;
		// A single slice is never shown: the counter appears at 2 and updates on every slice after
		// that.
		if (_sliceCountInChain == 2)
		{
			Show();
			SetCounterLabel(_sliceCountInChain);
		}
		else if (_sliceCountInChain > 2)
		{
			SetCounterLabel(_sliceCountInChain);
		}

		if (!_isPowerComboMode && _sliceCountInChain >= powerComboMinSlashCount)
		{
			StartPowerCombo();
		}
		
		// The countdown refills with the power combo timeout or the normal timeout, depending on
		// the current mode.
		sliceTimer = _isPowerComboMode ? powerComboTimeOutInSeconds : timeOutInSeconds;
	}

	//-----------------------------------------------------

	public void Clear()
	{
		_sliceCountInChain = maxSliceCountInChain = sliceCountForLabel = 0;
		inComboChain = false;
		// Only the flag is cleared and the object is not touched, so the next Show reactivates the
		// counter.
		isVisible = false;

		if (_isPowerComboMode)
		{
			FinishPowerCombo(true);
		}
	}

	private void SoftReset()
	{
		// Zeroing the countdown makes the next Update break any open chain.
		sliceTimer = 0f;
	}

	private void OnStageStart()
	{
	}

	//-----------------------------------------------------

	public int GetHistoryBestCombo()
	{
		// Returns the stored best for the active level, which OnShapeSliced raises as chains grow.
		return GameCore.CSingleton<GameLogic.PlayerData>.Instance.data.GetLvDataByID(GameController.active.levelData.levelID).maxCombo;
	}
}
