/*
 * Forwards each Unity log message, with its stack trace joined on after a newline, to a delegate
 * set from outside. Init subscribes to Application.logMessageReceived and Clear unsubscribes.
 */
using UnityEngine;

using System;
public class DefaultLogAdapter : ILogAdapter
{
    System.Action<ConsoleLogData> mAddLogInConsoleDelegate_;

    public virtual void Clear()
    {
        Application.logMessageReceived -= AddLogInConsole;
    }

    public virtual void Init()
    {
        Application.logMessageReceived += AddLogInConsole;
    }

    public void SetAddLogInConsoleDelegate(Action<ConsoleLogData> dele)
    {
        mAddLogInConsoleDelegate_ = dele;
    }

    protected void AddLogInConsole(string condition, string stackTrace, LogType type)
    {
        // Messages that arrive before a delegate is set are dropped.
        if (mAddLogInConsoleDelegate_ == null)
            return;
        ConsoleLogData data;
        data.type = type;
        data.log = StringUtils.LinkText(condition, "\n", stackTrace);
        mAddLogInConsoleDelegate_(data);
    }
}
