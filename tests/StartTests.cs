/*
 * Tests launching the program, loading and running the example module, calls from the host into
 * the module, exit, coroutines and the event dispatcher. Player.Start launches once and relaunches
 * only after an exit. So tests that exit the module, or clear ManagerCenter's private
 * managerConstructor, leave state that the next Start rebuilds. Log checks count matching lines
 * before and after, because Player.Logs keeps every message from earlier tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void LauncherBuildsTheManagersByName()
    {
        Player.Start();
        Assert.NotNull(MethodManager.Singleton.AppDomain);
        Assert.NotNull(ManagerCenter.Singleton.Get<GameConfig>());
        Assert.NotNull(DownLoadManager.Singleton);
        Assert.NotNull(TimerManager.Singleton);
        Assert.NotNull(ManagerCenter.Singleton.Get<RAssetMap>());
        Assert.NotNull(ManagerCenter.Singleton.Get<VersionUpgradeManager>());
        // Start creates the temp folder and deletes the HTTPCache folder that Player's static
        // constructor left behind.
        Assert.True(Directory.Exists(PathUtils.TempPath));
        Assert.False(Directory.Exists(PathUtils.CombinePath(PathUtils.PersistentDataPath, "HTTPCache")));
    }

    [Fact]
    public void UnknownModuleNameThrows()
    {
        Player.Start();
        var field = typeof(ManagerCenter).GetField("managerConstructor", BindingFlags.NonPublic | BindingFlags.Instance);
        object constructor = field.GetValue(ManagerCenter.Singleton);
        // With managerConstructor cleared, Init must build managers from the module name, and an
        // unknown name throws; the finally restores the field so later tests still work.
        field.SetValue(ManagerCenter.Singleton, null);
        try
        {
            Assert.ThrowsAny<Exception>(() => ManagerCenter.Singleton.Init("NoSuchModule", false));
        }
        finally
        {
            field.SetValue(ManagerCenter.Singleton, constructor);
        }
    }

    [Fact]
    public void EncryptedModuleRunsItsLifecycleAndTimers()
    {
        Player.Start();
        // Twenty frames are enough for the module's lifecycle messages, its coroutine's third step
        // and its timer.
        Player.Frames(20);
        foreach (var step in new[] { "Instantiate on ClientApp", "Awake", "Start", "first Update", "first LateUpdate", "coroutine step 3", "timer fired" })
            Assert.True(Player.Logged("Module: " + step), step);
    }

    [Fact]
    public void EditorPathLoadsTheModuleOnceAndRunsIt()
    {
        Player.Start();
        MethodManager.Singleton.OnExitMethod();
        // Clearing managerConstructor lets the new launcher build the managers again after the
        // exit.
        typeof(ManagerCenter).GetField("managerConstructor", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ManagerCenter.Singleton, null);
        Func<string, int> count = text => { lock (Player.Logs) return Player.Logs.FindAll(l => l.StartsWith(text)).Count; };
        // Counts are taken first because the logs hold earlier launches.
        int loaded = count("Appdomain Loaded!"), awakes = count("Module: Awake"), timers = count("Module: timer fired");
        var lancher = new GameObject("Lancher");
        // With EditorRunScript present as well, the module still loads, wakes and fires its timer
        // exactly once.
        lancher.AddComponent<EditorRunScript>();
        lancher.AddComponent<AIStudentLancher>();
        Player.Frames(20);
        Assert.Equal(new[] { loaded + 1, awakes + 1, timers + 1 }, new[] { count("Appdomain Loaded!"), count("Module: Awake"), count("Module: timer fired") });
    }

    [Fact]
    public void HostCallsModuleFunctions()
    {
        Player.Start();
        // The module function is found by type and method name, and its arguments go in an object
        // array, or null for none.
        ClientApp.Singleton.ExecuteHotFixFunction("SharedLibary.ClientApp", "Greet", new object[] { "a test" });
        ClientApp.Singleton.ExecuteHotFixFunction("SharedLibary.ClientApp", "Ping", null);
        Assert.True(Player.Logged("Module: greeted by a test"));
        Assert.True(Player.Logged("Module: ping"));
    }

    [Fact]
    public void ExitClearsTheDomainAndDestroysTheHostObjects()
    {
        Player.Start();
        var app = ClientApp.Singleton;
        var dispatcher = ClientMessageDisPatcher.Singleton;
        // Exit clears the domain and the network manager and destroys ClientApp and the
        // dispatcher; Unity's == reports destroyed objects as null.
        MethodManager.Singleton.OnExitMethod();
        Assert.Null(MethodManager.Singleton.AppDomain);
        Assert.Null(MethodManager.Singleton.GetNetWrokManager());
        Assert.True(app == null && dispatcher == null && ClientMessageDisPatcher.Singleton == null);
        Assert.True(Player.Logged("Module: OnDestory"));

        // A ClientApp created with no module running logs an init error and is then destroyed.
        var orphan = new GameObject("ClientApp").AddComponent<ClientApp>();
        Assert.True(Player.Logged("Client App Init Error!"));
        UnityEngine.Object.Destroy(orphan.gameObject);
    }

    /// <summary>
    /// An endless iterator that records its step number before each yield.
    /// </summary>
    static IEnumerator Steps(List<int> seen)
    {
        for (int i = 0; ; i++)
        {
            seen.Add(i);
            yield return null;
        }
    }

    [Fact]
    public void ModuleCoroutinesRunAndStop()
    {
        Player.Start();
        var byEnumerator = new List<int>();
        var byHandle = new List<int>();
        IEnumerator routine = Steps(byEnumerator);
        // The first step runs at once, then one step per frame, giving 0, 1, 2 after two frames.
        MethodManager.Singleton.DoCoroutine(routine);
        Coroutine handle = MethodManager.Singleton.DoCoroutine(Steps(byHandle));
        Player.Frames(2);
        Assert.Equal(new[] { 0, 1, 2 }, byEnumerator);
        // Stopping works both by the enumerator and by the handle that DoCoroutine returned; both
        // lists stay at 3 items.
        MethodManager.Singleton.StopCoroutine(routine);
        MethodManager.Singleton.StopCoroutine(handle);
        Player.Frames(2);
        Assert.Equal(3, byEnumerator.Count);
        Assert.Equal(3, byHandle.Count);
    }

    [Fact]
    public void DispatcherSendsAppEventsAsJson()
    {
        Player.Start();
        var got = new List<string>();
        var listeners = ClientMessageDisPatcher.Singleton.ClientCallBackAction;
        listeners.Insert(0, got.Add);
        // Pause is sent with bPause as "True" or "False"; focus becomes OnVisibleChange with "1"
        // for true and "0" for false.
        PlayerLoop.Send("OnApplicationPause", true);
        PlayerLoop.Send("OnApplicationPause", false);
        PlayerLoop.Send("OnApplicationFocus", true);
        PlayerLoop.Send("OnApplicationFocus", false);

        // A throwing listener stops delivery to the listeners after it, and the error is logged.
        listeners.Insert(0, json => throw new InvalidOperationException("listener failed"));
        // The throwing listener is first, so got receives nothing for this "{}".
        ClientMessageDisPatcher.Singleton.ClientCallBack("{}");
        Assert.True(Player.Logged("listener failed"));
        // Removed so the quit event reaches got.
        listeners.RemoveAt(0);

        // The example module leaves on the quit event.
        Application.Quit();
        // Quit sends OnApplicationQuit; the module then exits, which clears the dispatcher.
        Assert.Equal(new[]
        {
            "{\"funName\":\"OnApplicationPause\",\"bPause\":\"True\"}",
            "{\"funName\":\"OnApplicationPause\",\"bPause\":\"False\"}",
            "{\"funName\":\"OnVisibleChange\",\"isVisible\":\"1\"}",
            "{\"funName\":\"OnVisibleChange\",\"isVisible\":\"0\"}",
            "{\"funName\":\"OnApplicationQuit\"}",
        }, got);
        Assert.Null(ClientMessageDisPatcher.Singleton);
    }
}
