/*
 * Base device service supplying desktop defaults for the platform queries the client makes: device
 * name, identifier and memory come from Unity's SystemInfo, the channel defaults to "Android",
 * permission checks return 0, and mobile- or iOS-only features just log a message and return an
 * empty string, false or nothing. Platform subclasses override the members that differ, as
 * DeviceOSX does for the channel.
 */
using UnityEngine;
using System;


namespace Client.NativePlugin
{
	public class Device : MonoBehaviour
    {

		


		
		#region VIRTUAL_FUNC

		public virtual String GetURLConnection()
		{
			LogUtils.Log("mobile only");
			return "";
		}

		//是Unity版本的(WIN32)，还是Mac版本的（MAC64），还是Android
		public virtual String GetChannel()
		{
			return "Android";
		}

		public virtual String GetDeviceName()
        {
            return SystemInfo.deviceName;
        }

        public virtual String GetIdentifier()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}

		public virtual String GetTotalMemory()
		{
			// Unity reports systemMemorySize in megabytes; the text "MB" is joined to it through
			// StringUtils.LinkText.
			return StringUtils.LinkText(SystemInfo.systemMemorySize.ToString(), "MB");
		}


		public virtual void OpenAppStore(String url)
		{
            LogUtils.Log("ios only!");
        }

        // Mute 是否禁音
        public virtual void GetMute(Action<String> action)
        {
            LogUtils.Log("Mobile Only");
        }


        public virtual int GetCamAuth()
        {
            //没有获取进度，默认有权限

            return 0;
        }

        /// <summary>
        /// Same default as GetCamAuth: 0, with no check made.
        /// </summary>
        public virtual int GetMicAuth()
        {
            return 0;
        }

        public virtual bool HasInstallWechat()
        {

            LogUtils.Log("mobole only");
            return false;
        }

        public virtual bool HasInstallBoxStudent()
        {
            LogUtils.Log("mobole only");
            return false;
        }

        public virtual bool OpenBoxStudent()
        {
            LogUtils.Log("mobole Only");
            return false;
            
        }

        public virtual void TelPhone(String phoneNumber)
        {
            LogUtils.Log("mobole onley");
        }

        public virtual void SystemMute(String code)
        {
            LogUtils.Log("iOS Only");
        }

        public virtual void OpenSystemSetting()
        {

            LogUtils.Log("iOS Only");
           
        }

        public virtual string GetFriendApp()
        {
            LogUtils.Log("mobile only");
            return "";
        }



        #endregion



        
    }


}
