/*
 * Wraps BestHTTP by setting or clearing the global HTTPManager proxy and by sending requests with
 * form fields, binary fields or a JSON body. Every request is built by CreateMessage. Its
 * completion callback passes a 200 response's text to the success callback and sends anything else
 * to an error log and the failure callback. Init and Clear both reset the proxy to none.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using System.Text;

public class NetWorkManager
{
    public NetWorkManager()
    {
    }

    /// <summary>
    /// With a null appDomain this logs an error and leaves the proxy untouched.
    /// </summary>
    public void Init(ILRuntime.Runtime.Enviorment.AppDomain appDomain, string methodName)
    {
        if (appDomain == null)
        {
            LogUtils.LogError("Init MessageFactory Error! appDomain is null!");
            return;
        }
        SetProxy(string.Empty);
    }

    public void Clear()
    {
        SetProxy(string.Empty);
    }

    public void SetProxy(string url)
    {
        // An empty or null url removes the proxy for all later requests; a malformed url makes new
        // Uri throw.
        if (string.IsNullOrEmpty(url))
        {
            HTTPManager.Proxy = null;
            return;
        }
        HTTPManager.Proxy = new HTTPProxy(new Uri(url));
    }

    public void SetSystemProxy()
    {
        // Uses the connection string reported by the native device plugin; an empty string clears
        // the proxy.
        SetProxy(Client.NativePlugins.device.GetURLConnection());
    }

    public void SendMessage(BestHTTP.HTTPMethods methods, string url, Dictionary<string, string> param, Action<string> callback, Action<string> failedaction)
    {
        var req = CreateMessage(methods, url, callback, failedaction);
        if (param != null)
        {
            foreach (var item in param)
            {
                req.AddField(item.Key, item.Value);
            }
        }
        req.Send();
    }

    public void SendMessage(BestHTTP.HTTPMethods methods, string url, Dictionary<string, string> param, Dictionary<string, KeyValuePair<byte[], string>> binaryParam, Action<string> callback, Action<string> failedaction)
    {
        var req = CreateMessage(methods, url, callback, failedaction);
        if (param != null)
        {
            foreach (var item in param)
            {
                req.AddField(item.Key, item.Value);
            }
        }
        if (binaryParam != null)
        {
            foreach (var item in binaryParam)
            {
                // The key is the field name, and its pair supplies the bytes followed by the file
                // name.
                req.AddBinaryData(item.Key, item.Value.Key, item.Value.Value);
            }
        }
        req.Send();
    }

    public void SendMessage(BestHTTP.HTTPMethods methods, string url, string jsonParam, Action<string> callback, Action<string> failedaction)
    {
        var req = CreateMessage(methods, url, callback, failedaction);
        // The JSON content type is set even when jsonParam is empty and no body is attached.
        req.SetHeader("Content-Type", "application/json");
        if (!string.IsNullOrEmpty(jsonParam))
            req.RawData = System.Text.Encoding.UTF8.GetBytes(jsonParam);
        req.Send();
    }

    public static HTTPRequest CreateMessage(BestHTTP.HTTPMethods methods, string url, Action<string> callback, Action<string> failedaction)
    {
        // After the method come isKeepAlive false and disableCache true, matching BestHTTP's (Uri,
        // method, bool, bool, callback) constructor.
        return new HTTPRequest(new Uri(url), methods, false, true, (req, res) =>
        {
            // Only a Finished state with status 200 counts as success. For example, a 404 that
            // finished normally takes the failure branch and reaches the Finished case below,
            // which logs nothing more.
            if (req.State == HTTPRequestStates.Finished && res != null && res.StatusCode == 200)
            {
                if (callback != null)
                {
                    callback(res.DataAsText);
                }
            }
            else
            {
                // The message combines the status code, state, exception and server text, and it
                // is both logged and passed to failedaction.
                string msg = StringUtils.LinkText("Req Error, StatusCode : ", (res == null ? "res is nil" : res.StatusCode + ""),
                    " req.State: ", "" + req.State, (req.Exception != null ? req.Exception.Message + "\n" + req.Exception.StackTrace : "No Exception"),
                    " req is ", req.Uri.AbsoluteUri, "  error  =  ", (res == null ? "No error" : res.DataAsText));
                LogUtils.LogError(msg);
                if (failedaction != null)
                {
                    failedaction(msg);
                }
                switch (req.State)
                {
                    // The request finished without any problem.
                    case HTTPRequestStates.Finished:
                        break;
                    // Processing the request Aborted
                    case HTTPRequestStates.Aborted:
                        LogUtils.LogWarning(StringUtils.LinkText("Request Aborted! req is ", req.Uri.AbsoluteUri));
                        break;
                    // Connection to the server timed out.
                    case HTTPRequestStates.ConnectionTimedOut:
                        LogUtils.LogError(StringUtils.LinkText("Connection Timed Out! req is ", req.Uri.AbsoluteUri));
                        break;
                    // The request didn't finished in the given time.
                    case HTTPRequestStates.TimedOut:
                        LogUtils.LogError(StringUtils.LinkText("Processing the request Timed Out! req is ", req.Uri.AbsoluteUri));
                        break;
                    // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                    case HTTPRequestStates.Error:
                        LogUtils.LogError(StringUtils.LinkText("Request Finished with Error! ", (req.Exception != null ? req.Exception.Message + "\n" + req.Exception.StackTrace : "No Exception"), " req is ", req.Uri.AbsoluteUri));
                        break;
                }
            }
        });
    }

    /// <summary>
    /// failedaction must not be null: the wrapping lambda is never null, so the other overload's
    /// null check does not guard it, and the call throws when the failure path runs.
    /// </summary>
    public static HTTPRequest CreateMessage(BestHTTP.HTTPMethods methods, string url, Action<string> callback, Action failedaction)
    {
        return CreateMessage(methods, url, callback, (msg) =>
        {
            failedaction();
        });
    }
}
