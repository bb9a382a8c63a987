/*
 * Builds a query-style string from a function name, a method name and key/value argument pairs,
 * logs it, and returns an empty string.
 */
using System;
using UnityEngine;
using BestHTTP;

public class DefaultNativeCallAdapter : INative
{
    public string CallClientFunc(string funNmae, string methodName, params object[] args)
    {
        try
        {
            string param = StringUtils.LinkText("unity://method/", funNmae, "?", "methodName==", methodName);
            if (args != null && args.Length > 0 && args.Length % 2 == 0)
            {
                param = StringUtils.LinkText(param, "&&");
                for (int i = 0; i < args.Length; i += 2)
                {
                    if (i + 1 == args.Length - 1)
                    {
                        param = StringUtils.LinkText(param, args[i].ToString(), "==", args[i + 1].ToString());
                    }
                    else
                    {
                        param = StringUtils.LinkText(param, args[i].ToString(), "==", args[i + 1].ToString(), "&&");
                    }
                }
            }
            LogUtils.Log("callClientFunc:" + param);
        }
        catch (Exception e)
        {
            LogUtils.LogException(e);
        }
        return string.Empty;
    }
}
