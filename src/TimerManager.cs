/*
 * One-shot timers counting down by each frame's delta time; the instance comes from ManagerCenter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One-shot timers for module scripts; ClientApp.Update ticks them once a frame.
/// </summary>
public class TimerManager : IManager
{
    class Timer
    {
        public float left;
        public Action callback;
    }

    List<Timer> mTimers = new List<Timer>();

    public static TimerManager Singleton
    {
        get
        {
            return ManagerCenter.Singleton.Get<TimerManager>();
        }
    }

    public void AddTimer(float delay, Action callback)
    {
        mTimers.Add(new Timer { left = delay, callback = callback });
    }

    public void Update()
    {
        // A copy, so callbacks may add timers mid-loop.
        foreach (var timer in mTimers.ToArray())
        {
            timer.left -= Time.deltaTime;
            // Remove succeeds once, so each timer fires once; a 0.25 delay with 0.1-second frames
            // fires on the third Update.
            if (timer.left <= 0 && mTimers.Remove(timer))
                timer.callback();
        }
    }
}
