/*
 * Tests host services that work without scripts: native call strings, Device answers, SystemDialog
 * callbacks, the release update panel and the log adapters. Results are read from Player.Logs,
 * from captured console output and from private fields read by reflection. Any adapter or listener
 * that a test swaps out is put back before it ends, because the launched program is shared with
 * the other tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Client.NativePlugin;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServiceTests
{
    [Fact]
    public void NativeCallsAreBuiltInPairsAndLogged()
    {
        Player.Start();
        Assert.Equal("", NativeInterface.CallClientFunc("share", "open", "a", "b", "c", "d"));
        Assert.True(Player.Logged("callClientFunc:unity://method/share?methodName==open&&a==b&&c==d"));
        NativeInterface.CallClientFunc("share", "odd", "a", "b", "c");
        // List Contains matches whole entries, so with an odd argument count no pairs are added at
        // all.
        Assert.Contains("callClientFunc:unity://method/share?methodName==odd", Player.Logs);
        NativeInterface.SetAdapter(null);
        NativeInterface.CallClientFunc("pay", "start", "id", null);
        Assert.True(Player.Logged("NullReferenceException"));
        NativeInterface.SetAdapter(new AIStudentNativeAdapter());
    }

    [Fact]
    public void DeviceAnswersFromThisMachine()
    {
        Player.Start();
        Device device = Client.NativePlugins.device;
        // The device property returns the same instance each time.
        Assert.Same(device, Client.NativePlugins.device);
        Assert.Equal(SystemInfo.deviceName, device.GetDeviceName());
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, device.GetIdentifier());
        // Memory is reported as the system size with an MB suffix.
        Assert.Equal(SystemInfo.systemMemorySize + "MB", device.GetTotalMemory());
        Assert.Equal("Android", device.GetChannel());
        Assert.Equal("PC_OSX", new GameObject().AddComponent<DeviceOSX>().GetChannel());
        Assert.Equal("", device.GetFriendApp());
        // Features that work only on mobile return defaults and log "mobile only".
        Assert.False(device.HasInstallWechat());
        Assert.Equal(0, device.GetMicAuth());
        Assert.True(Player.Logged("mobile only"));
    }

    [Fact]
    public void DialogCallbackRunsOnceByCode()
    {
        var dialog = new GameObject("SystemDialog").AddComponent<SystemDialog>();
        var hits = new List<string>();
        // Callbacks are stored by position and chosen by the callback code; on the rate popup code
        // "2" runs the third one, "declined".
        dialog.ShowRateUsPopUP("Rate", "Like it?", "rate", "remind", "declined",
            new SystemDialog.MessageParams(() => hits.Add("rate"), () => hits.Add("remind"), () => hits.Add("declined")));
        dialog.OnSystemCallback("2");
        // The repeated code adds nothing, so a dialog's callbacks run at most once.
        dialog.OnSystemCallback("2");
        // AddParam chains build the same positional list; on this dialog code "4" runs the second
        // callback, "no".
        dialog.ShowDialog("Leave", "Sure?", "yes", "no", SystemDialog.MessageParams.Params.AddParam(() => hits.Add("yes")).AddParam(() => hits.Add("no")));
        dialog.OnSystemCallback("4");
        dialog.ShowMessage("Saved", "Done", "ok", new SystemDialog.MessageParams(() => hits.Add("ok")));
        // Across the two message dialogs, the codes "9", "5" and "5" add a single "ok" in all.
        dialog.OnSystemCallback("9");
        dialog.OnSystemCallback("5");
        dialog.ShowMessage("Saved", "Done", "ok", new SystemDialog.MessageParams(() => hits.Add("ok")));
        dialog.OnSystemCallback("5");
        // A dialog that a callback opens keeps its own callbacks.
        dialog.ShowDialog("Leave", "Sure?", "yes", "no", new SystemDialog.MessageParams(() =>
            dialog.ShowMessage("Bye", "Saved", "ok", new SystemDialog.MessageParams(() => hits.Add("bye")))));
        // Code "3" runs "yes", which opens a message dialog; that dialog's "5" then runs its own
        // "bye".
        dialog.OnSystemCallback("3");
        dialog.OnSystemCallback("5");
        Assert.Equal(new[] { "declined", "no", "ok", "bye" }, hits);
    }

    /// <summary>
    /// Reads a private instance field by name, for the panel's serialized references.
    /// </summary>
    static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

    [Fact]
    public void UpdatePanelOpensTheUrlOrExits()
    {
        Player.Start();
        var panel = new GameObject("ReleaseUpdatePanel").AddComponent<ReleaseUpdatePanel>();
        // As Unity's loader does, each serialized field gets its component from the panel's prefab.
        foreach (var field in panel.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.IsDefined(typeof(SerializeField))))
            field.SetValue(panel, typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(field.FieldType).Invoke(new GameObject(field.Name), null));

        int later = 0;
        // SetUpdate is called twice, yet one exit click counts once, so the second call replaces
        // the listener rather than adding to it.
        panel.SetUpdate("https://example.com/app update.apk", "2.1", "Faster lessons", () => later++);
        panel.SetUpdate("https://example.com/app update.apk", "2.1", "Faster lessons", () => later++);
        // The title is built from the version number, and the exit label is the one shown when a
        // later callback is given.
        Assert.Equal("【新版本2.1说明】\n", Field<Text>(panel, "mTittle").text);
        Assert.Equal("Faster lessons", Field<Text>(panel, "mContent").text);
        Assert.Equal("稍后升级", Field<Text>(panel, "mExitText").text);
        Field<UIButtonExtension>(panel, "mExitBtn").onClick.Invoke();
        Assert.Equal(1, later);

        // Outside a player, OpenURL writes to the console, so the output is captured and the
        // console restored afterwards.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        Field<UIButtonExtension>(panel, "mUpdateBtn").onClick.Invoke();
        Console.SetOut(console);
        // The space in the URL is sent percent-encoded as %20.
        Assert.Contains("OpenURL: https://example.com/app%20update.apk", output.ToString());

        var events = new List<string>();
        // Inserted first so this listener sees the event before any other listener acts on it.
        ClientMessageDisPatcher.Singleton.ClientCallBackAction.Insert(0, events.Add);
        // Without a later callback the exit button turns into quit, which sends OnApplicationQuit
        // as JSON through the dispatcher.
        panel.SetUpdate("https://example.com/app.apk", "2.1", "Faster lessons");
        Assert.Equal("退出应用", Field<Text>(panel, "mExitText").text);
        Field<UIButtonExtension>(panel, "mExitBtn").onClick.Invoke();
        Assert.Equal(new[] { "{\"funName\":\"OnApplicationQuit\"}" }, events);
    }

    [Fact]
    public void LogAdaptersForwardToTheConsoleUntilCleared()
    {
        // The array's element type is DefaultLogAdapter, so AIStudentLogAdapter must derive from
        // it.
        foreach (DefaultLogAdapter adapter in new[] { new DefaultLogAdapter(), new AIStudentLogAdapter() })
        {
            var got = new List<ConsoleLogData>();
            LogUtils.Init(adapter);
            // Logged before the console delegate is set, so it is not collected.
            LogUtils.Log("before a console");
            adapter.SetAddLogInConsoleDelegate(got.Add);
            LogUtils.Log("told");
            LogUtils.LogWarning("warned");
            LogUtils.LogError("failed");
            LogUtils.LogException(new InvalidOperationException("broke"));
            // After Clear nothing more is forwarded, so "after clear" is absent.
            LogUtils.Clear();
            LogUtils.Log("after clear");
            Assert.Equal(new[] { LogType.Log, LogType.Warning, LogType.Error, LogType.Exception }, got.Select(d => d.type));
            // Each entry holds the message followed by stack lines beginning "\n   at "; an
            // exception begins with its type name and message.
            Assert.StartsWith("told\n   at ", got[0].log);
            Assert.StartsWith("InvalidOperationException: broke\n", got[3].log);
        }
    }
}
