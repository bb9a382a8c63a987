/*
 * Writes download start, completion and failure events to the Unity console with the URL, and
 * collects platform, OS, app version and device details when constructed.
 */
using System.Text;
using UnityEngine;

public class DownloaderManagerLog : IDownLoadManagerLog
{
	private string msystem;

	private string mversion;

	private string mOSVersion;

	private string manufacturer;

	private string model;

	/// <summary>
	/// Reads GameConfig.Singleton.Version, so a GameConfig must already be registered before this
	/// logger is built.
	/// </summary>
	public DownloaderManagerLog()
	{
		msystem = Tools.GetPlatformDefines();
		mOSVersion = SystemInfo.operatingSystem;
		mversion = GameConfig.Singleton.Version;
		manufacturer = SystemInfo.deviceModel;
		model = SystemInfo.deviceModel;
	}

	public void LogDownloadComplete(string url)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("active: downloadComplete");
		stringBuilder.Append("|url:" + url);
		// Only this Debug.Log line reaches the console; the message is a fixed prefix plus the raw
		// URL.
		Debug.Log("LogDownloadComplete: " + url);
	}

	public void LogDownloadStarted(string url)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("active: downloadStarted");
		stringBuilder.Append("|url:" + url);
		Debug.Log("LogDownloadStarted: " + url);
	}

	public void LogDownloadFail(string url)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("active: downloadFail");
		stringBuilder.Append("|url:" + url);
		Debug.Log("LogDownloadFail: " + url);
	}
}
