/*
 * A sample hot-update module that exercises the host's services from its lifecycle callbacks.
 * Awake subscribes to app events, queues a quarter-second one-shot timer, starts a three-step
 * coroutine and makes one native call. Update counts frames and asks the application to quit on
 * the thirtieth. An app event naming OnApplicationQuit makes the module call the host's exit
 * method, and OnDestory reports the final frame count.
 */
using System.Collections;
using UnityEngine;

namespace SharedLibary
{
    /// <summary>
    /// The example hot-update module: logs its lifecycle and uses the host's timer, coroutine,
    /// app-event and native services; on the quit event it leaves the module.
    /// </summary>
    public class ClientApp : HotFixAbsClass
    {
        int frames;

        public override void Instantiate(HotFixedObject obj)
        {
            // Assumes datas holds at least one entry whose o is set; an empty array would throw
            // here.
            LogUtils.Log("Module: Instantiate on " + obj.datas[0].o.name);
        }

        public override void Awake()
        {
            LogUtils.Log("Module: Awake");
            ClientMessageDisPatcher.Singleton.ClientCallBackAction.Add(OnClientMessage);
            // The lambda reads frames when the timer fires, not when it is added, so it logs the
            // count reached by then.
            TimerManager.Singleton.AddTimer(0.25f, () => LogUtils.Log("Module: timer fired at frame " + frames));
            MethodManager.Singleton.DoCoroutine(CountFrames());
            NativeInterface.CallClientFunc("share", "shareText", "title", "Lesson", "text", "Hello");
        }

        public override void Start()
        {
            LogUtils.Log("Module: Start");
        }

        public override void Update()
        {
            if (++frames == 1)
                LogUtils.Log("Module: first Update");
            if (frames == 30)
                Application.Quit();
        }

        public override void LateUpdate()
        {
            if (frames == 1)
                LogUtils.Log("Module: first LateUpdate");
        }

        public override void OnDestory()
        {
            LogUtils.Log("Module: OnDestory after " + frames + " frames");
        }

        /// <summary>
        /// Called by the host through ClientApp.ExecuteHotFixFunction.
        /// </summary>
        public void Greet(string from)
        {
            LogUtils.Log("Module: greeted by " + from);
        }

        public void Ping()
        {
            LogUtils.Log("Module: ping");
        }

        IEnumerator CountFrames()
        {
            for (int i = 1; i <= 3; i++)
            {
                LogUtils.Log("Module: coroutine step " + i);
                yield return null;
            }
        }

        void OnClientMessage(string json)
        {
            LogUtils.Log("Module: app event " + json);
            // A plain substring test on the event text, so any message containing that name leaves
            // the module.
            if (json.Contains("OnApplicationQuit"))
                MethodManager.Singleton.OnExitMethod();
        }
    }
}
