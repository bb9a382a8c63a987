// Plain stand-ins for the renderers, services and UI kits that this project names only as delegate shapes
// (Spine, SuperScrollView, Lean Touch, Agora RTC, AVPro Video), for the Bugly crash-report service (its log
// callback hooks Application.logMessageReceived) and for LeanTween (delayedCall fires after its delay in
// the frame loop; cancelAll drops what is pending).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry { }
    public class Event { }
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);
    }
}

namespace Spine.Unity
{
    public interface ISkeletonAnimation { }
    public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);
}

namespace SuperScrollView
{
    public class LoopListView2 : MonoBehaviour { }
    public class LoopListViewItem2 : MonoBehaviour { }
    public class LoopStaggeredGridView : MonoBehaviour { }
    public class LoopStaggeredGridViewItem : MonoBehaviour { }
}

namespace Lean.Touch
{
    public class LeanFinger { }
}

namespace agora_gaming_rtc
{
    public struct RtcStats { }
    public enum USER_OFFLINE_REASON { QUIT = 0, DROPPED = 1, BECOME_AUDIENCE = 2 }
    public abstract class IRtcEngine
    {
        public delegate void JoinChannelSuccessHandler(string channelName, uint uid, int elapsed);
        public delegate void ReJoinChannelSuccessHandler(string channelName, uint uid, int elapsed);
        public delegate void LeaveChannelHandler(RtcStats stats);
        public delegate void UserJoinedHandler(uint uid, int elapsed);
        public delegate void UserOfflineHandler(uint uid, USER_OFFLINE_REASON reason);
        public delegate void UserMutedHandler(uint uid, bool muted);
        public delegate void OnUserMuteVideoHandler(uint uid, bool muted);
        public delegate void RtcStatsHandler(RtcStats stats);
        public delegate void ConnectionInterruptedHandler();
        public delegate void ConnectionLostHandler();
    }
}

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode { None = 0, LoadFailed = 100, DecodeFailed = 200 }
    public class MediaPlayerEvent
    {
        public enum EventType { MetaDataReady, ReadyToPlay, Started, FirstFrameReady, FinishedPlaying, Closing, Error }
    }
    public class MediaPlayer : MonoBehaviour
    {
        public delegate void ProcessExtractedFrame(Texture2D extractedFrame);
    }
}

public static class BuglyAgent
{
    public static void ConfigDebugMode(bool enable) { }
    public static void EnableExceptionHandler() { }
    public static void RegisterLogCallback(Application.LogCallback handler) => Application.logMessageReceived += handler;
    public static void UnregisterLogCallback(Application.LogCallback handler) => Application.logMessageReceived -= handler;
}

public class LTEvent { }

public class LTDescr
{
    internal float delay;
    internal Action callback;
}

public class LeanTween : MonoBehaviour
{
    static LeanTween instance;
    static readonly List<LTDescr> pending = new List<LTDescr>();

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        if (instance == null)
        {
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<LeanTween>();
        }
        var descr = new LTDescr { delay = delayTime, callback = callback };
        pending.Add(descr);
        return descr;
    }

    public static void cancelAll() => pending.Clear();

    void Update()
    {
        foreach (var descr in pending.ToArray())
            if ((descr.delay -= Time.deltaTime) <= 0 && pending.Remove(descr))
                descr.callback();
    }
}
