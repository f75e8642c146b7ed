/*
 * Advances a particle system by real elapsed time instead of game time, so it keeps moving when
 * timeScale is slowed or zero. Each frame it measures the realtime gap since the last frame and
 * simulates that much, after first counting down the system's constant start delay. Game pause and
 * resume events halt and resume the simulation. With autoDestruct set, the object is destroyed
 * once particles have appeared and then all died out.
 */
using UnityEngine;

public class ParticleUnscaledUpdater : MonoBehaviour
{
    private ParticleSystem particleSystem;

    private double lastTime;
    private float delayTime;

    public bool autoDestruct;
    private bool emitionStarted;

    public bool pauseWhenGamePaused = true;
    private bool paused;

    //-----------------------------------------------------
    
    private void Awake()
    {
        particleSystem = GetComponent<ParticleSystem>();
    }

    private void Start()
    {
        // Starting the clock here makes the first Update step cover only the time since Start.
        lastTime = Time.realtimeSinceStartup;
        
        // Only the constant form of the start delay is read.
        delayTime = particleSystem.main.startDelay.constant;
    }

    private void Update()
    {
        float dt = Time.realtimeSinceStartup;
        float realDeltaTime = dt - (float)lastTime;
        
        // lastTime advances even while paused, so resuming does not jump forward by the paused
        // span.
        lastTime = dt;

        if (!paused)
        {
            if (delayTime <= 0f)
            {
                // restart false adds realDeltaTime to the current state instead of starting over;
                // child systems are simulated too.
                particleSystem.Simulate(realDeltaTime, true, false);
            }
            else
            {
                // The frame that uses up the delay does not simulate the leftover time; simulation
                // begins on the next frame.
                delayTime -= realDeltaTime;
            }
        }
    }

    private void LateUpdate()
    {
        if (autoDestruct && delayTime <= 0f)
        {
            var particleCount = particleSystem.particleCount;

            // A particle must have been seen first, so a system that has not emitted yet is not
            // destroyed for having zero particles.
            if (particleCount > 0)
            {
                emitionStarted = true;
            }
            else if(emitionStarted && particleCount == 0)
            {
                Destroy(gameObject);
            }
        } 
    }

    //-----------------------------------------------------

    private void OnGamePause()
    {
        // With pauseWhenGamePaused off, pause events are ignored, but resume still clears the
        // flag.
        if (pauseWhenGamePaused)
        {
            paused = true;
        }
    }

    private void OnGameResume()
    {
        paused = false;
    }

    //-----------------------------------------------------

    private void OnEnable()
    {
        EventManager.OnGamePause += OnGamePause;
        EventManager.OnGameResume += OnGameResume;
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
        EventManager.OnGamePause -= OnGamePause;
        EventManager.OnGameResume -= OnGameResume;
    }
}
