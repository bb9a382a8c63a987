/*
 * Lazily creates one GameObject holding the platform's device component, the OSX subclass on a Mac
 * player or editor and the base Device elsewhere, and returns that same component on every later
 * call.
 */
using Client.NativePlugin;
using UnityEngine;

namespace Client
{
    /// <summary>
    /// The device plug-in of this platform, made on first use.
    /// </summary>
    public static class NativePlugins
    {
        static Device mDevice;

        public static Device device
        {
            get
            {
                if (mDevice == null)
                {
                    GameObject go = new GameObject("Device");
                    // Kept across scene loads so the cached component stays alive.
                    Object.DontDestroyOnLoad(go);
                    if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
                        mDevice = go.AddComponent<DeviceOSX>();
                    else
                        mDevice = go.AddComponent<Device>();
                }
                return mDevice;
            }
        }
    }
}
