/*
 * Log, LogWarning, LogError and LogException pass straight to Unity's Debug. Init installs and
 * starts an adapter; Clear stops it, or does nothing if none was installed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;

/// <summary>
/// The app's log: writes to Debug, and holds the adapter that forwards log messages.
/// </summary>
public static class LogUtils
{
    static ILogAdapter mLogAdapter;

    public static void Init(ILogAdapter adapter)
    {
        mLogAdapter = adapter;
        // adapter must not be null, as it is used at once.
        mLogAdapter.Init();
    }

    public static void Clear()
    {
        if (mLogAdapter != null)
            mLogAdapter.Clear();
    }

    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        Debug.LogError(message);
    }

    public static void LogException(Exception e)
    {
        Debug.LogException(e);
    }

    /// <summary>
    /// Routes scripts' calls of LogUtils.Log straight to the handler below.
    /// </summary>
    public static unsafe void LogCLRRedirection(ILRuntime.Runtime.Enviorment.AppDomain appDomain)
    {
        // GetMethod by name alone needs Log to stay the only method of that name; an overload
        // would make it throw AmbiguousMatchException.
        appDomain.RegisterCLRMethodRedirection(typeof(LogUtils).GetMethod("Log"), Log_0);
    }

    static unsafe StackObject* Log_0(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
    {
        StackObject* ptr_of_this_method = ILIntepreter.Minus(__esp, 1);
        object message = StackObject.ToObject(ptr_of_this_method, __intp.AppDomain, __mStack);
        __intp.Free(ptr_of_this_method);
        Log(message);
        // Returning the argument's slot pops the argument and pushes no return value.
        return ptr_of_this_method;
    }
}
