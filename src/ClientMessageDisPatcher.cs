/*
 * Turns Unity application events into small JSON messages and fans them out to a shared list of
 * string listeners. Other code adds listeners directly to the list that ClientCallBackAction
 * returns. Each event handler builds a JsonData with a funName field and passes its JSON text to
 * ClientCallBack.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClientMessageDisPatcher : MonoBehaviour
{
    [HideInInspector]
    public static ClientMessageDisPatcher Singleton;

    public List<Action<string>> ClientCallBackAction
    {
        get
        {
            return mClientCallBackAction;
        }
    }

    List<Action<string>> mClientCallBackAction = new List<Action<string>>();
    private void Awake()
    {
        Singleton = this;
        DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = 60;

        Loom.Initialize();
    }

    private void OnDestroy()
    {
        LogUtils.Clear();

        mClientCallBackAction.Clear();
        Singleton = null;
    }

    public void OnApplicationPause(bool bPause)
    {
        JsonData data = new JsonData();
        data["funName"] = "OnApplicationPause";
        // bool.ToString sends "True" or "False" here, unlike the "1" and "0" sent for focus
        // changes.
        data["bPause"] = bPause.ToString();
        string param = data.ToJson();
        ClientCallBack(param);
    }

    public void OnApplicationFocus(bool bfocus)
    {
        JsonData data = new JsonData();
        // Focus changes go out under the name OnVisibleChange.
        data["funName"] = "OnVisibleChange";
        data["isVisible"] = bfocus ? "1" : "0";
        string param = data.ToJson();
        ClientCallBack(param);
    }

    public void OnApplicationQuit()
    {
        JsonData data = new JsonData();
        data["funName"] = "OnApplicationQuit";
        string param = data.ToJson();
        ClientCallBack(param);
    }
    
    public void ClientCallBack(string param)
    {
        LogUtils.Log("ClientCallBack:" + param);
        // The try wraps the whole loop, so when one listener throws, the exception is logged and
        // the listeners after it do not get this message.
        try
        {
            for (int i = 0; i < mClientCallBackAction.Count; i++)
            {
                var action = mClientCallBackAction[i];
                if (action != null)
                {
                    action(param);
                }
            }
        }
        catch (Exception e)
        {
            LogUtils.LogException(e);
        }
    }
}
