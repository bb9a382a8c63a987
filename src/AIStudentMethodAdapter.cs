/*
 * Registers with the ILRuntime app domain the delegate shapes and conversions that script code
 * needs to hand callbacks to Unity video, Agora RTC, BestHTTP WebSocket, native media library and
 * AVPro video APIs. RegisterMethodDelegate declares an Action shape with the given parameter
 * types. RegisterDelegateConvertor tells ILRuntime how to wrap such an Action in a concrete CLR
 * delegate type when script code passes it to a typed event or parameter. Each convertor casts act
 * to one Action shape, so it expects an Action whose parameters exactly match the target delegate.
 */
using System;
using System.Collections.Generic;
using agora_gaming_rtc;
using BestHTTP.WebSocket;
using Client.NativePlugin;
using Client.NativePlugin.MediaLibrary;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

public class AIStudentMethodAdapter : DefaultMethodAdapter
{
	public override void DelegaterRegister(AppDomain appDomain)
	{
		// Runs the base registrations first, so this override adds to them rather than replacing
		// them.
		base.DelegaterRegister(appDomain);
		// VideoPlayer.FrameReadyEventHandler passes the player and a frame index, so it wraps an
		// Action<VideoPlayer, long>.
		appDomain.DelegateManager.RegisterMethodDelegate<VideoPlayer, long>();
		appDomain.DelegateManager.RegisterDelegateConvertor<VideoPlayer.FrameReadyEventHandler>((Delegate act) => new VideoPlayer.FrameReadyEventHandler(delegate(VideoPlayer videoplayer, long frameIdx)
		{
			((Action<VideoPlayer, long>)act)(videoplayer, frameIdx);
		}));
		// The one-argument VideoPlayer shape covers VideoPlayer.EventHandler, the type Unity uses
		// for events such as prepareCompleted and loopPointReached.
		appDomain.DelegateManager.RegisterMethodDelegate<VideoPlayer>();
		appDomain.DelegateManager.RegisterDelegateConvertor<VideoPlayer.EventHandler>((Delegate act) => new VideoPlayer.EventHandler(delegate(VideoPlayer videoplayer)
		{
			((Action<VideoPlayer>)act)(videoplayer);
		}));
		// ErrorEventHandler passes the player and an error message string.
		appDomain.DelegateManager.RegisterMethodDelegate<VideoPlayer, string>();
		appDomain.DelegateManager.RegisterDelegateConvertor<VideoPlayer.ErrorEventHandler>((Delegate act) => new VideoPlayer.ErrorEventHandler(delegate(VideoPlayer videoplayer, string message)
		{
			((Action<VideoPlayer, string>)act)(videoplayer, message);
		}));
		// TimeEventHandler passes the player and a time in seconds as a double.
		appDomain.DelegateManager.RegisterMethodDelegate<VideoPlayer, double>();
		appDomain.DelegateManager.RegisterDelegateConvertor<VideoPlayer.TimeEventHandler>((Delegate act) => new VideoPlayer.TimeEventHandler(delegate(VideoPlayer videoplayer, double seconds)
		{
			((Action<VideoPlayer, double>)act)(videoplayer, seconds);
		}));
		// Registered without a convertor, so script code can pass Action<Dictionary<string,
		// string>> only where the host accepts that Action type directly.
		appDomain.DelegateManager.RegisterMethodDelegate<Dictionary<string, string>>();
		// This RtcStats shape serves both the RtcStatsHandler convertor here and the
		// LeaveChannelHandler convertor further down.
		appDomain.DelegateManager.RegisterMethodDelegate<RtcStats>();
		appDomain.DelegateManager.RegisterDelegateConvertor<IRtcEngine.RtcStatsHandler>((Delegate act) => new IRtcEngine.RtcStatsHandler(delegate(RtcStats stats)
		{
			((Action<RtcStats>)act)(stats);
		}));
		// The Action<Texture2D> shape this convertor casts to is registered near the end of this
		// method, next to ProcessExtractedFrame.
		appDomain.DelegateManager.RegisterDelegateConvertor<UnityAction<Texture2D>>((Delegate act) => new UnityAction<Texture2D>(delegate(Texture2D arg0)
		{
			((Action<Texture2D>)act)(arg0);
		}));
		// UnityAction<int, int> wraps an Action taking two ints.
		appDomain.DelegateManager.RegisterDelegateConvertor<UnityAction<int, int>>((Delegate act) => new UnityAction<int, int>(delegate(int arg0, int arg1)
		{
			((Action<int, int>)act)(arg0, arg1);
		}));
		// Each WebSocket handler gets a shape and a convertor; the open handler receives only the
		// socket.
		appDomain.DelegateManager.RegisterMethodDelegate<BestHTTP.WebSocket.WebSocket>();
		appDomain.DelegateManager.RegisterDelegateConvertor<OnWebSocketOpenDelegate>((Delegate act) => new OnWebSocketOpenDelegate(delegate(BestHTTP.WebSocket.WebSocket websocket)
		{
			((Action<BestHTTP.WebSocket.WebSocket>)act)(websocket);
		}));
		// Text messages arrive as a string; the same shape is registered again below for the
		// error-description handler.
		appDomain.DelegateManager.RegisterMethodDelegate<BestHTTP.WebSocket.WebSocket, string>();
		appDomain.DelegateManager.RegisterDelegateConvertor<OnWebSocketMessageDelegate>((Delegate act) => new OnWebSocketMessageDelegate(delegate(BestHTTP.WebSocket.WebSocket websocket, string message)
		{
			((Action<BestHTTP.WebSocket.WebSocket, string>)act)(websocket, message);
		}));
		// Binary messages arrive as a byte array.
		appDomain.DelegateManager.RegisterMethodDelegate<BestHTTP.WebSocket.WebSocket, byte[]>();
		appDomain.DelegateManager.RegisterDelegateConvertor<OnWebSocketBinaryDelegate>((Delegate act) => new OnWebSocketBinaryDelegate(delegate(BestHTTP.WebSocket.WebSocket websocket, byte[] bytes)
		{
			((Action<BestHTTP.WebSocket.WebSocket, byte[]>)act)(websocket, bytes);
		}));
		// The closed handler passes a ushort close code and a message.
		appDomain.DelegateManager.RegisterMethodDelegate<BestHTTP.WebSocket.WebSocket, ushort, string>();
		appDomain.DelegateManager.RegisterDelegateConvertor<OnWebSocketClosedDelegate>((Delegate act) => new OnWebSocketClosedDelegate(delegate(BestHTTP.WebSocket.WebSocket websocket, ushort code, string message)
		{
			((Action<BestHTTP.WebSocket.WebSocket, ushort, string>)act)(websocket, code, message);
		}));
		// The error handler passes the raised Exception.
		appDomain.DelegateManager.RegisterMethodDelegate<BestHTTP.WebSocket.WebSocket, Exception>();
		appDomain.DelegateManager.RegisterDelegateConvertor<OnWebSocketErrorDelegate>((Delegate act) => new OnWebSocketErrorDelegate(delegate(BestHTTP.WebSocket.WebSocket websocket, Exception ex)
		{
			((Action<BestHTTP.WebSocket.WebSocket, Exception>)act)(websocket, ex);
		}));
		appDomain.DelegateManager.RegisterMethodDelegate<BestHTTP.WebSocket.WebSocket, string>();
		appDomain.DelegateManager.RegisterDelegateConvertor<OnWebSocketErrorDescriptionDelegate>((Delegate act) => new OnWebSocketErrorDescriptionDelegate(delegate(BestHTTP.WebSocket.WebSocket websocket, string reason)
		{
			((Action<BestHTTP.WebSocket.WebSocket, string>)act)(websocket, reason);
		}));
		// Join and rejoin handlers share this (channel name, uid, elapsed) shape, and UserJoined
		// uses the (uid, elapsed) shape registered next.
		appDomain.DelegateManager.RegisterMethodDelegate<string, uint, int>();
		appDomain.DelegateManager.RegisterMethodDelegate<uint, int>();
		appDomain.DelegateManager.RegisterDelegateConvertor<IRtcEngine.JoinChannelSuccessHandler>((Delegate act) => new IRtcEngine.JoinChannelSuccessHandler(delegate(string channelName, uint uid, int elapsed)
		{
			((Action<string, uint, int>)act)(channelName, uid, elapsed);
		}));
		appDomain.DelegateManager.RegisterDelegateConvertor<IRtcEngine.ReJoinChannelSuccessHandler>((Delegate act) => new IRtcEngine.ReJoinChannelSuccessHandler(delegate(string channelName, uint uid, int elapsed)
		{
			((Action<string, uint, int>)act)(channelName, uid, elapsed);
		}));
		appDomain.DelegateManager.RegisterDelegateConvertor<IRtcEngine.UserJoinedHandler>((Delegate act) => new IRtcEngine.UserJoinedHandler(delegate(uint uid, int elapsed)
		{
			((Action<uint, int>)act)(uid, elapsed);
		}));
		// UserOffline adds the USER_OFFLINE_REASON enum to the uid.
		appDomain.DelegateManager.RegisterMethodDelegate<uint, USER_OFFLINE_REASON>();
		appDomain.DelegateManager.RegisterDelegateConvertor<IRtcEngine.UserOfflineHandler>((Delegate act) => new IRtcEngine.UserOfflineHandler(delegate(uint uid, USER_OFFLINE_REASON reason)
		{
			((Action<uint, USER_OFFLINE_REASON>)act)(uid, reason);
		}));
		// LeaveChannelHandler reuses the RtcStats shape registered for RtcStatsHandler.
		appDomain.DelegateManager.RegisterDelegateConvertor<IRtcEngine.LeaveChannelHandler>((Delegate act) => new IRtcEngine.LeaveChannelHandler(delegate(RtcStats stats)
		{
			((Action<RtcStats>)act)(stats);
		}));
		// (uint, bool) serves both mute convertors below; (uint, string) gets no convertor here.
		appDomain.DelegateManager.RegisterMethodDelegate<uint, bool>();
		appDomain.DelegateManager.RegisterMethodDelegate<uint, string>();
		appDomain.DelegateManager.RegisterDelegateConvertor<IRtcEngine.UserMutedHandler>((Delegate act) => new IRtcEngine.UserMutedHandler(delegate(uint uid, bool muted)
		{
			((Action<uint, bool>)act)(uid, muted);
		}));
		appDomain.DelegateManager.RegisterDelegateConvertor<IRtcEngine.OnUserMuteVideoHandler>((Delegate act) => new IRtcEngine.OnUserMuteVideoHandler(delegate(uint uid, bool muted)
		{
			((Action<uint, bool>)act)(uid, muted);
		}));
		// The connection-interrupted and connection-lost handlers take no arguments, so each wraps
		// a plain Action.
		appDomain.DelegateManager.RegisterDelegateConvertor<IRtcEngine.ConnectionInterruptedHandler>((Delegate act) => new IRtcEngine.ConnectionInterruptedHandler(delegate
		{
			((Action)act)();
		}));
		appDomain.DelegateManager.RegisterDelegateConvertor<IRtcEngine.ConnectionLostHandler>((Delegate act) => new IRtcEngine.ConnectionLostHandler(delegate
		{
			((Action)act)();
		}));
		// (uint, string, Transform) is registered as a shape only.
		appDomain.DelegateManager.RegisterMethodDelegate<uint, string, Transform>();
		// The image picker completion passes a finish reason and the picked Texture2D.
		appDomain.DelegateManager.RegisterMethodDelegate<ePickImageFinishReason, Texture2D>();
		appDomain.DelegateManager.RegisterDelegateConvertor<PickImageCompletion>((Delegate act) => new PickImageCompletion(delegate(ePickImageFinishReason _reason, Texture2D _image)
		{
			((Action<ePickImageFinishReason, Texture2D>)act)(_reason, _image);
		}));
		// Action<bool> backs the gallery-save completion callback.
		appDomain.DelegateManager.RegisterMethodDelegate<bool>();
		appDomain.DelegateManager.RegisterDelegateConvertor<SaveImageToGalleryCompletion>((Delegate act) => new SaveImageToGalleryCompletion(delegate(bool _success)
		{
			((Action<bool>)act)(_success);
		}));
		// AVPro MediaPlayer events reach scripts through UnityAction<MediaPlayer, EventType,
		// ErrorCode>, wrapped from the matching Action.
		appDomain.DelegateManager.RegisterMethodDelegate<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>();
		appDomain.DelegateManager.RegisterDelegateConvertor<UnityAction<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>>((Delegate act) => new UnityAction<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>(delegate(MediaPlayer arg0, MediaPlayerEvent.EventType arg1, ErrorCode arg2)
		{
			((Action<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>)act)(arg0, arg1, arg2);
		}));
		appDomain.DelegateManager.RegisterMethodDelegate<Texture2D>();
		// The frame extraction callback receives the extracted Texture2D.
		appDomain.DelegateManager.RegisterDelegateConvertor<MediaPlayer.ProcessExtractedFrame>((Delegate act) => new MediaPlayer.ProcessExtractedFrame(delegate(Texture2D extractedFrame)
		{
			((Action<Texture2D>)act)(extractedFrame);
		}));
		// RegisterFunctionDelegate describes a Func, here Func<byte[], int, int>: it takes a byte
		// array and an int and returns an int.
		appDomain.DelegateManager.RegisterFunctionDelegate<byte[], int, int>();
		// The final shape, Action<string, int, int>, is registered without a convertor.
		appDomain.DelegateManager.RegisterMethodDelegate<string, int, int>();
	}
}
