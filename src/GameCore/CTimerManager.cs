/*
 * The timer list is shared between AddTimer and RemoveTimer, which may run on any thread, and
 * Update on the main thread, so every access takes its lock. Update snapshots the list and fires
 * due timers outside the lock. Because of that, callbacks can add or remove timers, including
 * themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Millisecond timers fired from Update on the main thread. loop 1 fires once; 0 or less repeats until removed.
/// AddTimer may be called from any thread.
/// </summary>
public class CTimerManager : GameCore.CSingleton<CTimerManager>
{
    private class CTimer
    {
        public int seq;
        public int delay;
        public int loop;
        public float due;
        public Action<int> callback;
    }

    private readonly List<CTimer> timers = new List<CTimer>();
    private int nextSeq;

    public int AddTimer(int delay, int loop, Action<int> callback)
    {
        lock (timers)
        {
            CTimer timer = new CTimer();
            // The numbers start at 1, so 0 can stand for "no timer", as RemoveTimerSafely relies
            // on.
            timer.seq = ++nextSeq;
            timer.delay = delay;
            timer.loop = loop;
            // For example, a delay of 500 makes the first due time 0.5 seconds from now.
            timer.due = Time.realtimeSinceStartup + delay / 1000f;
            timer.callback = callback;
            timers.Add(timer);
            return timer.seq;
        }
    }

    public void RemoveTimer(int seq)
    {
        lock (timers)
        {
            timers.RemoveAll(t => t.seq == seq);
        }
    }

    public void RemoveTimerSafely(ref int seq)
    {
        if (seq != 0)
        {
            RemoveTimer(seq);
            seq = 0;
        }
    }

    public void Update()
    {
        CTimer[] list;
        lock (timers)
        {
            list = timers.ToArray();
        }
        float now = Time.realtimeSinceStartup;
        foreach (CTimer timer in list)
        {
            if (timer.due > now)
            {
                continue;
            }
            lock (timers)
            {
                // Skips a timer that an earlier callback removed during this same pass.
                if (!timers.Contains(timer))
                {
                    continue;
                }
                // For example, loop 3 fires three times: the count drops 3→2, then 2→1, and on the
                // third firing the timer is removed.
                if (timer.loop == 1)
                {
                    timers.Remove(timer);
                }
                else
                {
                    if (timer.loop > 1)
                    {
                        timer.loop--;
                    }
                    // The next due time counts from now, not from the missed due time. A late
                    // firing therefore pushes later ones back, and a timer fires at most once per
                    // Update.
                    timer.due = now + timer.delay / 1000f;
                }
            }
            try
            {
                // The callback receives its own number, so it can remove itself.
                timer.callback(timer.seq);
            }
            catch (Exception e)
            {
                // The exception is logged and the remaining due timers still fire.
                Debug.LogException(e);
            }
        }
    }
}
