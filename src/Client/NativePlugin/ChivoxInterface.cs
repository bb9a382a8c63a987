/*
 * Defines the contract that ChivoxEngine forwards to: engine creation, start, stop, deletion and
 * callbacks are abstract, while option setting, audio feeding and PutbackAudio default to doing
 * nothing, and the serial number and device id default to fixed placeholder strings.
 */
using System;

namespace Client.NativePlugin
{
    public abstract class ChivoxInterface
    {
        public Action<float> VolumeAction { get; set; }

        public virtual void AiengineOpt(int opt, byte[] data, int size)
        {
          
        }
        public abstract void ChivoxNew(String jsonConfig, Action<bool> complete);
        public abstract int ChivoxStart(String jsonParam, Action<String> callback);
        public virtual void ChivoxFeed(byte[] data)
        {
          
        }
        public abstract String ChivoxStop();

        public abstract int ChivoxDelete();
        public abstract string GenSerialnumber(string appKey, string secretKey);
        public virtual void PutbackAudio()
        {
          
        }
        /// <summary>
        /// This fixed text is what callers get unless a subclass overrides it; ChivoxNative does
        /// not.
        /// </summary>
        public virtual string GetSerialnumber()
        {
            return "serial_number";
        }

        public virtual string GetDeviceID()
        {
            return "device_id";
        }

        public abstract void OnCallBack(string message);
        public abstract bool IsRecording();
        public abstract void OnChivoxInitComplete(bool bSuccessed);
    }
}
