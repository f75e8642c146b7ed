/*
 * Holds the registered timers and drives them from one coroutine. While the component is enabled,
 * the coroutine reads the current GMT seconds every timerInterval seconds of unscaled time and
 * passes that value to each timer that is not yet up. A timer is started when added and stopped
 * when removed, and timers found already up are removed during a pass. The Instance property falls
 * back to a scene search when no Awake has set it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using miraTo;

public class MainTimer : MonoBehaviour 
{
    /// <summary>
    /// Add rejects duplicates, so each timer appears at most once.
    /// </summary>
    private List<Timer> timers = new List<Timer>();
    /// <summary>
    /// One second between checks, counted in unscaled time.
    /// </summary>
    private float _timerInterval = 1;

    //MainTimer Instance
    private static MainTimer _instance;
    public float timerInterval { get { return _timerInterval; } }
    public static MainTimer Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<MainTimer>();
            }
            return _instance;
        }
    }
    void Awake()
    {
        // A second MainTimer does not replace the first as Instance, yet its OnEnable still starts
        // a coroutine over its own list.
        if (_instance == null)
        {
            _instance = this;
            Init();
        }
    }

    void Init()
    {
        
    }

    public void Add(Timer timer)
    {
        if (!timers.Contains(timer))
        {
            timer.StartTimer();
            timers.Add(timer);
        }
    }

    //<summary>
    //Remove the Timer that have been added before.
    //</summary>
    //<param name="timer">Timer.</param>
    public void Remove(Timer timer)
    {
        if (timers.Contains(timer))
        {
            timer.StopTimer();
            timers.Remove(timer);
        }
    }

    public void RemoveAll() 
    {
        if (timers.Count > 0) 
        {
            foreach (var timer in timers) {
                timer.StopTimer();
            }
            timers.Clear();
        }
    }

    //<summary>
    //Get the Timer by specified name.
    //</summary>
    //<returns>The timer.</returns>
    //<param name="name">Name.</param>
    public Timer GetTimer(string name)
    {
        // Returns the first timer in add order with a matching name, or null.
        foreach (var t in timers)
        {
            if (t.name == name)
                return t;
        }
        return null;
    }

    //<summary>
    //The Coroutine check the timers and update them.
    //</summary>
    IEnumerator CheckTimer()
    {
        while (true)
        {
            if(timers.Count > 0)
            {
                // The clock is read once per pass, so every timer updated in that pass sees the
                // same time.
                var gtmInSeconds = Utils.GetGMTInSeconds();
                for (int i = 0; i < timers.Count; i++)
                {
                    var timer = timers[i];
                    if(timer.isTimeUp == false)
                        timer.Update(gtmInSeconds);
                    else
                        Remove(timer);
                }
            }
            yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(_timerInterval));
        }
    }

    #region Mono
    void OnEnable()
    {
        // Started by name so OnDisable can stop it with the same string; re-enabling starts a
        // fresh loop.
        StartCoroutine("CheckTimer");
    }

    void OnDisable()
    {
        StopCoroutine("CheckTimer");
    }
    #endregion
}
