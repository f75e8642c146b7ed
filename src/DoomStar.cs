/*
 * Counts down and then bursts a star into three DoomChild stars. The countdown advances only while
 * the core is not frozen and no tutorial runs. At _explodeTime the star beeps with a glow pulse
 * that speeds up. After _beepTime of beeping it slows its inner core, and that slowdown's callback
 * plays the explosion, spawns the children and removes the star. Tutorial handlers toggle
 * isActionsEnable; they are added in OnEnable and removed on disable or destroy.
 */
using Holoville.HOTween;
using System;
using UnityEngine;
using GameLogic;

public class DoomChildStar : Star {
}

public class DoomStar : Star {
	private enum enStatus {
		Normal,
		Beeping,
		WillExplode,
	}
	private enStatus status;
	
	private float _elapsedExplodeTime;
	public float elapsedExplodeTime {
		get {
			return _elapsedExplodeTime;
		}
	}
	private float _explodeTime;
	public float explodeTime {
		get {
			return _explodeTime;
		}
	}
	private float _beepTime;
	
	private float beepTime;
	private float lastBeepTime;
	private float beepGlowRatio;
	private bool glowAnimBack;
	private bool isActionsEnable = true;
	
	[Header("--------------Doom Star Sounds--------------")]
	[SerializeField]
	private AudioClip soundBeep;
	[SerializeField]
	private AudioClip soundExplode;

	protected override void Awake() {
		base.Awake();
	}
	
	private void OnEnable() {
		EventManager.OnTutorialStart += OnTutorialStart;
		EventManager.OnTutorialComplete += OnTutorialComplete;
	}
	
	private void OnDisable() {
		UnregisterEvents();
	}
	
	protected override void OnDestroy() {
		UnregisterEvents();
	}

	private void UnregisterEvents() {
		EventManager.OnTutorialStart -= OnTutorialStart;
		EventManager.OnTutorialComplete -= OnTutorialComplete;
	}
	
	protected override void Start() {
		base.Start();
		
		SetExplodeTime();
	}

	protected override void UpdateLogic(float delta) {
		base.UpdateLogic(delta);
		
		if(_coreStatus!=StarStatus.Frozen && isActionsEnable){
			if(status==enStatus.Normal){
				_elapsedExplodeTime += delta;
				if(_elapsedExplodeTime>=_explodeTime){
					StartBeeping();
				}
			}else{
				beepTime += delta;
				// The glow step per update rises linearly to 1/3 at the end of the beep phase:
				// with _beepTime 5, at 2.5 s it is about 0.17, so each half-pulse takes about six
				// updates.
				var beepDeltaRatio = Mathf.Min(beepTime/_beepTime, 1f)/3f;
				if(glowAnimBack){
					//Getting dim
					beepGlowRatio = Mathf.Max(beepGlowRatio-beepDeltaRatio, 0f);
					if(beepGlowRatio==0f){
						glowAnimBack = false;
					}
				}else{
					//Getting bright
					beepGlowRatio = Mathf.Min(beepGlowRatio+beepDeltaRatio, 1f);
					// The beep sounds only at the peak, and at most once per 0.1 s of game time.
					if(beepGlowRatio==1f && Time.time-lastBeepTime>0.1f){
						glowAnimBack = true;
						lastBeepTime = Time.time;
						_soundManager.Play(soundBeep);
					}
				}
				
				// Requiring Normal core status and not WillExplode starts the slowdown only once.
				if(_coreStatus==StarStatus.Normal && status!=enStatus.WillExplode && beepTime>=_beepTime){
					SlowDownAndExplode();
				}
			}
		}
	}
	
	private void SetExplodeTime() {
		// Fixed 3 s before beeping and 5 s of beeping.
		_explodeTime = 3f;
		_beepTime = 5f;
	}

	private void StartBeeping() {
		status = enStatus.Beeping;
		beepGlowRatio = 0f;
		glowAnimBack = false;
		ShowBeepingFx();
		beepTime = 0f;
		lastBeepTime = 0f;
	}
	
	private void ShowBeepingFx() {
		var prefab = GameLogicMgr.Instance.res.GetPrefab("Doom Star Beeping");
		if(prefab!=null){
			var beep = Instantiate(prefab).transform;
			beep.SetParent(transform);
			beep.localPosition = Vector3.zero;
		}
	}
	
	private void SlowDownAndExplode(){
		status = enStatus.WillExplode;
		// StartExplodeAnim is passed as the callback of the core slowdown.
		_SetInnerCoreSpeedFactor(0f, 1f, StartExplodeAnim);
	}

	private void StartExplodeAnim() {
		var prefab = GameLogicMgr.Instance.res.GetPrefab("Star Explosion");
		if(prefab!=null){
			var ex = Instantiate(prefab).transform;
			ex.parent = _boundaryShape.fxContainer;
			ex.localPosition = position;
			ex.localRotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f));
		}
		
		BurnStars();

		GameHelper.Game.Shake(0.125f, 0.75f, true);
		_soundManager.Play(soundExplode);
		
		Detach();
	}
	
	public void BurnStars(){
		var pos = (Vector2)gameObject.transform.localPosition;
		
		float arg = UnityEngine.Random.Range(0f, 360f);
		
		// The three children copy this star's config with fixed move angles 120° apart from a
		// random start: a start of 30 gives 30, 150 and 270.
		for(var i=0; i<3; ++i){
			CStar cfg = new CStar();
			cfg.CopyFrom(starCfg);
			cfg.type = enType.DoomChild;
			cfg.bornPosition = pos;
			cfg.moveAngleType = MoveAngleType.Fixed;
			cfg.moveAngle = arg+i*120;
			
			_gameController.starCtrl.AddStar(cfg);
		}
		
		Destroy();
	}

	private void OnTutorialStart(string tutorialName) {
		isActionsEnable = false;
	}
	
	private void OnTutorialComplete(string tutorialName) {
		isActionsEnable = true;
	}
}
