/*
 * Lets any thread hand work to the main thread: queued actions wait in a locked list until the
 * single persistent instance made by Initialize drains it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from any thread on the main thread, once a frame.
/// </summary>
public class Loom : MonoBehaviour
{
    static Loom mCurrent;
    static List<Action> mActions = new List<Action>();

    public static void Initialize()
    {
        if (mCurrent != null)
            return;
        GameObject go = new GameObject("Loom");
        DontDestroyOnLoad(go);
        mCurrent = go.AddComponent<Loom>();
    }

    public static void QueueOnMainThread(Action action)
    {
        lock (mActions)
        {
            mActions.Add(action);
        }
    }

    void Update()
    {
        Action[] actions;
        lock (mActions)
        {
            // Copying and clearing under the lock, then running outside it, makes actions queued
            // mid-run wait a frame.
            actions = mActions.ToArray();
            mActions.Clear();
        }
        foreach (var action in actions)
        {
            action();
        }
    }
}
