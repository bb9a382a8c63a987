/*
 * Maps the running platform to the shipped-module folder name; editor and player share a name on
 * OSX and Windows.
 */
using UnityEngine;

public static class Tools
{
    /// <summary>
    /// The platform folder name of shipped modules, e.g. StreamingAssets/AIStudent/Android.
    /// </summary>
    public static string GetPlatformDefines()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                return "Android";
            case RuntimePlatform.IPhonePlayer:
                return "iOS";
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                return "OSX";
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
                return "Windows";
            default:
                // Every platform not listed, not only Linux, falls back to "Linux".
                return "Linux";
        }
    }
}
