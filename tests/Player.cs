using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program once as Unity would, with the launcher in the scene, and runs its frames.
/// </summary>
static class Player
{
    public static readonly List<string> Logs = new List<string>();

    static Player()
    {
        Application.logMessageReceived += (condition, stackTrace, type) => { lock (Logs) Logs.Add(condition); };
        // A cache left by an earlier run, which the start clears.
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "HTTPCache"));
    }

    /// <summary>Launches the module unless it is running; after OnExitMethod a fresh MethodManager is needed.</summary>
    public static void Start()
    {
        if (ClientMessageDisPatcher.Singleton != null) return;
        if (MethodManager.Singleton != null)
            ManagerCenter.Singleton.Add(new MethodManager(new AIStudentMethodAdapter(), "AIStudent"));
        new GameObject("Lancher").AddComponent<AIStudentLancher>();
    }

    /// <summary>The program's script domain, with the scripts of Scripts.cs loaded as a module.</summary>
    public static ILRuntime.Runtime.Enviorment.AppDomain Scripts()
    {
        Start();
        var domain = MethodManager.Singleton.AppDomain;
        if (!domain.LoadedTypes.ContainsKey("Scripts.Key"))
            domain.LoadAssembly(new MemoryStream(File.ReadAllBytes(typeof(Player).Assembly.Location)));
        return domain;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) PlayerLoop.Frame();
    }

    public static void RunUntil(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.ElapsedMilliseconds < 10000, "timed out");
            PlayerLoop.Frame();
            System.Threading.Thread.Sleep(1);
        }
    }

    public static bool Logged(string text)
    {
        lock (Logs) return Logs.Exists(l => l.Contains(text));
    }
}
