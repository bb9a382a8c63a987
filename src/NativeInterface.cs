/*
 * Static entry point for native client calls. It uses an adapter set from outside, or creates a
 * DefaultNativeCallAdapter on the first call if none was set.
 */
using BestHTTP;

using UnityEngine;
using Newtonsoft.Json;

public static class NativeInterface
{
    /// <summary>
    /// 设置适配器由外部赋值
    /// </summary>
    /// <param name="adapter">Adapter.</param>
    public static void SetAdapter(INative adapter)
    {
        mNativeAdapter = adapter;
    }

    private static INative mNativeAdapter;

    public static string CallClientFunc(string funNmae, string methodName, params object[] args)
    {
        if (mNativeAdapter == null)
            mNativeAdapter = new DefaultNativeCallAdapter();
        return mNativeAdapter.CallClientFunc(funNmae, methodName, args);
    }
}
