/*
 * Holds game settings behind a single lazily created instance: an always-on log flag, version
 * strings and an environment name, with the local version read from Unity's PlayerPrefs.
 */
using System;
using UnityEngine;

/// <summary>
/// 游戏配置
/// </summary>
public class GameConfig : IManager
{
    bool mShowLogFlag = true;
    public bool ShowLogFlag { get { return mShowLogFlag; } }
    public static GameConfig Singleton
    {
        get
        {
            // The instance is built on the first read of Singleton; every later read returns that
            // same object.
            if (_singleton == null)
            {
                _singleton = new GameConfig();
            }
            return _singleton;
        }
    }
    static GameConfig _singleton;
    public string Version
    {
        get;
        private set;
    }

    public string Environment
    {
        get {
            return mEnvironment;
        }
        set {
            mEnvironment = value;
        }
    }

    public string LocalVersion
    {
        get
        {
            // Reads the stored "LocalVersion" preference on each access; PlayerPrefs.GetString
            // yields an empty string when the key was never saved.
            return PlayerPrefs.GetString("LocalVersion");
        }
        private set
        {
            _localVersion = value;
        }
    }
    string mEnvironment;
    string _localVersion;
}
