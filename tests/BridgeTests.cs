/*
 * Tests the bridge between host code and scripts run in the ILRuntime script domain, along with a
 * few small host utilities. Most tests first call Player.Start or Player.Scripts. These launch the
 * program once and, for Scripts, load the Scripts namespace of this test assembly into that
 * domain. Later tests reuse that shared state, and state that a test changes is put back before it
 * ends. The script tests see script classes through host adaptors, delegate convertors and
 * redirected bindings. The other tests check the manager registry, resource path lookup, the ring
 * buffer, the audio stream and vector rotation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BestHTTP;
using ILRuntime.Runtime.Generated;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using Client.Utility;
using Xunit;

public class BridgeTests
{
    static ILTypeInstance Key(int value) => Player.Scripts().Instantiate("Scripts.Key", new object[] { value });

    [Fact]
    public void HotFixAdaptorForwardsToTheScriptOrItsBase()
    {
        var domain = Player.Scripts();
        // Asking for the host abstract type gives back the generated adaptor, which forwards each
        // virtual call to the script override when there is one.
        var lesson = domain.Instantiate<HotFixAbsClass>("Scripts.Lesson");
        Assert.IsType<HotFixAbsClassAdapter.Adaptor>(lesson);
        // Logs keeps every message from earlier tests, so the count is taken first; Lesson.Awake
        // logs once and then calls base.Awake, which must not log the same text again.
        int before = Player.Logs.FindAll(l => l == "Lesson Awake").Count;
        lesson.Awake();
        Assert.Equal(before + 1, Player.Logs.FindAll(l => l == "Lesson Awake").Count);
        // Lesson overrides neither Instantiate nor Update, so these reach the base class; the test
        // only needs them not to throw.
        lesson.Instantiate(new HotFixedObject());
        lesson.Update();
        Assert.Equal("Lesson script", lesson.ToString());
        // Blank overrides nothing, so ToString falls back to the script type's full name.
        Assert.Equal("Scripts.Blank", domain.Instantiate<HotFixAbsClass>("Scripts.Blank").ToString());
        // An unknown type name yields null rather than an exception.
        Assert.Null(domain.Instantiate<HotFixAbsClass>("Scripts.Missing"));
    }

    [Fact]
    public void CollectionsUseScriptComparers()
    {
        var domain = Player.Scripts();
        // KeyComparer compares last digits, so Key(21) finds the entry stored under Key(1): 21 %
        // 10 and 1 % 10 are both 1, for equality and for the hash.
        var byDigit = new Dictionary<ILTypeInstance, string>(domain.Instantiate<IEqualityComparer<ILTypeInstance>>("Scripts.KeyComparer"));
        byDigit[Key(1)] = "one";
        Assert.Equal("one", byDigit[Key(21)]);
        var keys = new List<ILTypeInstance> { Key(1), Key(3), Key(2) };
        // Compare returns y against x, so 1, 3, 2 sorts descending to 3, 2, 1.
        keys.Sort(domain.Instantiate<IComparer<ILTypeInstance>>("Scripts.KeyComparer"));
        Assert.Equal("3 2 1", string.Join(" ", keys));
        // Key.CompareTo compares values, so 5 against 7 is negative.
        Assert.True(domain.Instantiate<IComparable<ILTypeInstance>>("Scripts.Key", new object[] { 5 }).CompareTo(Key(7)) < 0);

        // A script without the methods compares unequal, hashes and orders as 0.
        var blank = domain.Instantiate<IEqualityComparer<ILTypeInstance>>("Scripts.Blank");
        Assert.False(blank.Equals(Key(1), Key(1)));
        Assert.Equal(0, blank.GetHashCode(Key(1)));
        Assert.Equal(0, domain.Instantiate<IComparer<ILTypeInstance>>("Scripts.Blank").Compare(Key(1), Key(2)));
        Assert.Equal(0, domain.Instantiate<IComparable<ILTypeInstance>>("Scripts.Blank").CompareTo(Key(1)));
    }

    [Fact]
    public void ScriptIteratorRunsAsCoroutine()
    {
        // Countdown starts with left at 3, and Current reports left.
        var countdown = Player.Scripts().Instantiate<IEnumerator<object>>("Scripts.Countdown");
        // The first step runs at once: MoveNext logs "Countdown 3" and left drops to 2. Two frames
        // then log 2 and 1, and the second of them returns false with left at 0.
        MethodManager.Singleton.DoCoroutine(countdown);
        Assert.Equal(2, countdown.Current);
        Player.Frames(2);
        Assert.True(Player.Logged("Countdown 1"));
        // A further manual MoveNext takes left to -1 and still reports the end.
        Assert.False(countdown.MoveNext());
    }

    [Fact]
    public void ConvertorsTurnActionsIntoLibraryDelegates()
    {
        Player.Start();
        // Convertors maps each library delegate type to a function that wraps the interpreter's
        // Action or Func; each call below invokes the wrapped lambda through the library type.
        var convertors = MethodManager.Singleton.AppDomain.DelegateManager.Convertors;
        object got = null;
        // The request is never sent and serves only as an argument whose identity must come
        // through unchanged.
        var request = new HTTPRequest(new Uri("http://localhost/"), null);
        ((OnRequestFinishedDelegate)convertors[typeof(OnRequestFinishedDelegate)](new Action<HTTPRequest, HTTPResponse>((q, r) => got = q)))(request, null);
        Assert.Same(request, got);
        ((UnityAction<string>)convertors[typeof(UnityAction<string>)](new Action<string>(s => got = s)))("clicked");
        Assert.Equal("clicked", got);
        // The Predicate must pass the Func's return value back, not just its arguments.
        Assert.True(((Predicate<string>)convertors[typeof(Predicate<string>)](new Func<string, bool>(s => s == "x")))("x"));
        ((VideoPlayer.ErrorEventHandler)convertors[typeof(VideoPlayer.ErrorEventHandler)](new Action<VideoPlayer, string>((v, m) => got = m)))(null, "bad video");
        Assert.Equal("bad video", got);
    }

    [Fact]
    public unsafe void BindingsReachTheRealMembers()
    {
        Player.Start();
        var domain = MethodManager.Singleton.AppDomain;
        // FieldGetterMap is keyed by the FieldInfo; the ref argument is the instance, null here
        // because Singleton is static.
        var singleton = typeof(ClientMessageDisPatcher).GetField("Singleton");
        object none = null;
        Assert.Same(ClientMessageDisPatcher.Singleton, domain.FieldGetterMap[singleton](ref none));

        // Two slots suffice for the setter's receiver and value; PushObject keeps reference values
        // in the managed list and returns the slot after the one it filled.
        var stack = new StackObject[2];
        var objects = new List<object>();
        fixed (StackObject* esp = stack)
        {
            // Pushes the receiver, then the value, so esp + 2 is the top that the redirect pops
            // from.
            ILIntepreter.PushObject(ILIntepreter.PushObject(esp, objects, GameConfig.Singleton), objects, "staging");
            var setter = typeof(GameConfig).GetMethod("set_Environment");
            // A void setter consumes both arguments and returns the base slot, esp, as the new
            // top.
            Assert.True(domain.RedirectMap[setter](new ILIntepreter(domain), esp + 2, objects, null, false) == esp);
            Assert.Equal("staging", GameConfig.Singleton.Environment);

            // Slot 0 is reused for the getter's receiver; after the call it holds the result, and
            // a bool true is stored as the integer 1.
            ILIntepreter.PushObject(esp, objects, GameConfig.Singleton);
            domain.RedirectMap[typeof(GameConfig).GetMethod("get_ShowLogFlag")](new ILIntepreter(domain), esp + 1, objects, null, false);
            Assert.Equal(1, esp->Value);
        }
    }

    [Fact]
    public void ManagersAreKeyedByTypeNameAndInitRunsOnce()
    {
        Player.Start();
        var timers = TimerManager.Singleton;
        var replacement = new TimerManager();
        // Managers are keyed by type name, so a second TimerManager replaces the first and the
        // static Singleton follows it.
        ManagerCenter.Singleton.Add(replacement);
        Assert.Same(replacement, TimerManager.Singleton);
        ManagerCenter.Singleton.Remove<TimerManager>();
        Assert.Null(TimerManager.Singleton);
        ManagerCenter.Singleton.Add(timers);
        var methods = MethodManager.Singleton;
        // Calling Init again with another module name leaves the existing MethodManager in place,
        // showing that setup runs only once.
        ManagerCenter.Singleton.Init("AnotherModule", true);
        Assert.Same(methods, MethodManager.Singleton);
    }

    [Fact]
    public void LocalVersionComesFromPlayerPrefsAndPicksTheModuleFolder()
    {
        Player.Start();
        // GameConfig reads LocalVersion from PlayerPrefs.
        PlayerPrefs.SetString("LocalVersion", "1.2");
        Assert.Equal("1.2", ManagerCenter.Singleton.Get<GameConfig>().LocalVersion);
        string downloaded = PathUtils.CombinePath(PathUtils.ArchivePath, "AIStudent", "1.2", "lesson.bytes");
        // With no downloaded copy in the archive folder for this module and version, the path
        // points into streaming assets under the platform's folder.
        Assert.Equal(PathUtils.CombinePath(PathUtils.StreamingAssetsWWWPath, "AIStudent", Tools.GetPlatformDefines(), "lesson.bytes"), MethodManager.GetResPath("lesson.bytes"));
        Directory.CreateDirectory(Path.GetDirectoryName(downloaded));
        File.WriteAllText(downloaded, "");
        // Once a file exists at archive/module/version, that path wins.
        Assert.Equal(downloaded, MethodManager.GetResPath("lesson.bytes"));
        File.Delete(downloaded);
        // Cleared so later tests don't see version 1.2.
        PlayerPrefs.SetString("LocalVersion", "");
    }

    [Fact]
    public void RingBufferWrapsAndOverwritesTheOldest()
    {
        var buffer = new VoiceCircularBuffer<int>(3);
        // Removing from an empty buffer throws rather than returning a default.
        Assert.Throws<ArgumentOutOfRangeException>(() => buffer.Remove());
        buffer.Add(1);
        buffer.Add(2);
        int index = 0;
        // With two items, the walk from index 0 succeeds once and then reports that nothing
        // follows the last item.
        Assert.True(buffer.NextIndex(ref index));
        Assert.False(buffer.NextIndex(ref index));
        buffer.Add(3);
        // The fourth Add exceeds capacity 3 and overwrites the oldest value, 1, so Count stays 3
        // and removal in FIFO order gives 2, 3, 4.
        buffer.Add(4);
        Assert.Equal(3, buffer.Count);
        Assert.Equal(new[] { 2, 3, 4 }, new[] { buffer.Remove(), buffer.Remove(), buffer.Remove() });
        Assert.False(buffer.HasItems);
    }

    [Fact]
    public void AudioStreamReadsOnFromItsPosition()
    {
        var stream = new LeanAudioStream(new float[] { 0, 1, 2, 3, 4 });
        var data = new float[2];
        stream.OnAudioRead(data);
        // Reads continue from the position: the first read takes samples 0 and 1, the second 2 and
        // 3.
        stream.OnAudioRead(data);
        Assert.Equal(new float[] { 2, 3 }, data);
        // Setting position 1 rewinds, so the next read gives 1 and 2.
        stream.OnAudioSetPosition(1);
        stream.OnAudioRead(data);
        Assert.Equal(new float[] { 1, 2 }, data);
    }

    [Fact]
    public void RotateTurnsCounterClockwise()
    {
        // Rotate takes degrees and turns counterclockwise: (1, 0) by 90 gives (0, 1). The checks
        // use 5 decimal places because float cosine leaves a tiny nonzero x.
        Vector2 turned = new Vector2(1, 0).Rotate(90);
        Assert.Equal(0, turned.x, 5);
        Assert.Equal(1, turned.y, 5);
    }
}
