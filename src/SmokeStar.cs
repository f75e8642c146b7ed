/*
 * A star that counts down, beeps with a pulsing glow, slows its inner core, releases a smoke burst
 * and then starts over. UpdateLogic runs its own Normal, Beeping and WillExplode statuses. In
 * Normal it counts up to _explodeTime, and then StartBeeping switches to Beeping. After _beepTime
 * of beeping, SlowDownAndExplode passes StartExplodeAnim as the core callback. That method spawns
 * the effect and calls Restar, which returns the star to Normal. The countdown stops while the
 * core is Frozen or while a tutorial is running, which the tutorial events track.
 */
using Holoville.HOTween;
using UnityEngine;
using GameLogic;

public class SmokeStar : Star
{
    private enum DoomStarStatus
    {
        Normal,
        Beeping,
        WillExplode
    };

    private DoomStarStatus status = DoomStarStatus.Normal;
    private float _elapsedExplodeTime;

    private float _explodeTime;
    private float _beepTime;

    public float elapsedExplodeTime
    {
        get
        {
            return _elapsedExplodeTime;
        }
    }

    public float explodeTime
    {
        get
        {
            return _explodeTime;
        }
    }

    //beep
    private float beepTime;
    private float lastBeepTime;
    private float beepGlowRatio; //0~1
    private bool glowAnimBack;
    private SpriteRenderer beeperMaterial;

    [Header("--------------Doom Star Sounds--------------")]
    [SerializeField]
    private AudioClip soundBeep;
    [SerializeField]
    private AudioClip soundExplode;
    private GameObject m_BeepingFx;

    protected override void Awake()
    {
        base.Awake();
    }

    private void OnEnable()
    {
        // The handlers are added on enable and removed on both disable and destroy. Removing a
        // handler that is not attached has no effect.
        EventManager.OnTutorialStart += OnTutorialStart;
        EventManager.OnTutorialComplete += OnTutorialComplete;
    }

    private void OnDisable()
    {
        UnregisterEvents();
    }

    protected override void OnDestroy()
    {
        UnregisterEvents();
    }

    private void UnregisterEvents()
    {
        EventManager.OnTutorialStart -= OnTutorialStart;
        EventManager.OnTutorialComplete -= OnTutorialComplete;
    }

    protected override void Start()
    {
        base.Start();
        // The timings are set once here, fixed at 3 seconds until the first beep and 5 seconds of
        // beeping.
        SetExplodeTime();
    }

    protected override void UpdateLogic(float delta)
    {
        base.UpdateLogic(delta);

        // A Frozen core or a running tutorial stops every timer below, including the beep pulse.
        if (_coreStatus != StarStatus.Frozen && isActionsEnable)
        {
            switch (status)
            {
                case DoomStarStatus.Normal:
                    {
                        _elapsedExplodeTime += delta;

                        if (_elapsedExplodeTime >= _explodeTime)
                        {
                            StartBeeping();
                        }
                    }
                    break;
                case DoomStarStatus.Beeping:
                // WillExplode shares this branch, so the glow and the beeps go on while the core
                // slows down.
                case DoomStarStatus.WillExplode:
                    {
                        beepTime += delta;

                        // beep glow
                        float glowDelta = Mathf.Min(beepTime / _beepTime, 1f) / 3;
                        if (glowAnimBack)
                        {
                            beepGlowRatio = Mathf.Max(beepGlowRatio - glowDelta, 0);

                            if (beepGlowRatio == 0)
                            {
                                glowAnimBack = false;
                            }
                        }
                        else
                        {
                            beepGlowRatio = Mathf.Min(beepGlowRatio + glowDelta, 1);

                            // A beep plays at each peak of the glow, and no more often than once
                            // every 0.1 seconds.
                            if (beepGlowRatio == 1 && (Time.time - lastBeepTime > 0.1f))
                            {
                                glowAnimBack = true;
                                lastBeepTime = Time.time;
                                _soundManager.Play(soundBeep);
                            }
                        }
                        // This fires only from Beeping with a Normal core. Once WillExplode is
                        // set, it cannot fire again until Restar runs.
                        if (_coreStatus == StarStatus.Normal && status != DoomStarStatus.WillExplode && beepTime >= _beepTime)
                        {
                            SlowDownAndExplode();
                        }
                        break;
                    }
            }
        }
    }

    private void SetExplodeTime()
    {
        _explodeTime = 3.0f;
        _beepTime = 5.0f;
    }

    private void Restar()
    {
        status = DoomStarStatus.Normal;
        // Resets the countdown, so the next beep cycle starts after another full _explodeTime.
        _elapsedExplodeTime = 0.0f;
        Utility.CustomSetActive(m_BeepingFx, false);
        _SetInnerCoreSpeedFactor(1, 1);
    }

    private void StartBeeping()
    {
        status = DoomStarStatus.Beeping;
        beepGlowRatio = 0;
        glowAnimBack = false;
        ShowBeepingFx();
        beepTime = 0;
        // Setting lastBeepTime to 0 lets the first peak beep right away.
        lastBeepTime = 0;
    }

    private void ShowBeepingFx()
    {
        // The effect is created once from the prefab and placed at this star's origin. Later calls
        // only show it.
        if (m_BeepingFx == null)
        {
            GameObject warn = Singleton<GameLogicMgr>.Instance.res.GetPrefab("Smoke Star Beeping");
            if (warn != null)
            {
                m_BeepingFx = Instantiate(warn) as GameObject;
                Transform _transform = m_BeepingFx.transform;
                _transform.SetParent(transform);
                _transform.localPosition = Vector3.zero;
            }
        }

        Utility.CustomSetActive(m_BeepingFx, true);
    }

    private void SlowDownAndExplode()
    {
        status = DoomStarStatus.WillExplode;
        _SetInnerCoreSpeedFactor(0, 1, StartExplodeAnim);
    }

    private void StartExplodeAnim()
    {
        GameObject prefab = Singleton<GameLogicMgr>.Instance.res.GetPrefab("Boss_Smoke_FX_2");
        if (prefab != null)
        {
            GameObject instance = GameObject.Instantiate(prefab) as GameObject;
            Transform instanceTransform = instance.transform;
            instanceTransform.SetParent(_boundaryShape.fxContainer);
            Vector3 pos = position;
            // This moves the burst 1 unit along z.
            pos.z -= 1;
            instanceTransform.position = pos;
            ParticleDestroyer _ParticleDestroyer = ParticleDestroyer.Get(instance);
            _ParticleDestroyer.lifetime = 4.3f;
            _ParticleDestroyer.Run();
        }


        GameHelper.Game.Shake(0.125f, 0.75f);
        _soundManager.Play(soundExplode);

        Restar();
    }

    private bool isActionsEnable = true;
    private void OnTutorialStart(string tutorialName)
    {
        isActionsEnable = false;
    }

    private void OnTutorialComplete(string tutorialName)
    {
        isActionsEnable = true;
    }
}
