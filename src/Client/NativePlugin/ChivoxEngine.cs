/*
 * Gives the rest of the client one shared entry point to the speech-evaluation engine: the static
 * Singleton is created on first access, and its private chivox property creates a ChivoxNative the
 * first time any method needs it, so every call lands on that one instance. Each public method
 * only forwards to it. A session runs ChivoxNew, then ChivoxStart, ChivoxFeed for audio and
 * ChivoxStop, with ChivoxDelete freeing the engine; results come back through OnCallBack on this
 * singleton, which hands them to the callback given to ChivoxStart.
 */
using Client.UniMic;
using System;
using UnityEngine;

namespace Client.NativePlugin
{
    public class ChivoxEngine
    {
        private ChivoxInterface native;
        private static ChivoxEngine mChivoxEngine;

        public static ChivoxEngine Singleton
        {
            get
            {
                if (mChivoxEngine == null)
                {
                    mChivoxEngine = new ChivoxEngine();
                }
                return mChivoxEngine;
            }
        }

        /// <summary>
        /// Typed as the abstract ChivoxInterface, so this getter is the one place that names the
        /// concrete ChivoxNative.
        /// </summary>
        private ChivoxInterface chivox
        {
            get
            {
                if (native == null)
                {
                    native = new ChivoxNative();
                }
                return native;
            }
        }
        public void ChivoxNew(String jsonConfig, Action<bool> complete)
        {
            chivox.ChivoxNew(jsonConfig, complete);
        }
        public int ChivoxStart(String jsonParam, Action<String> callback)
        {
            return   chivox.ChivoxStart(jsonParam, callback);
        }
        public void ChivoxFeed(byte[] data)
        {
            chivox.ChivoxFeed(data);
        }
        public String ChivoxStop()
        {
          return  chivox.ChivoxStop();
        }
        public int ChivoxDelete()
        {
            return chivox.ChivoxDelete();
        }
        /// <summary>
        /// Entry for results returning from the native engine; ChivoxNative routes them here so
        /// they reach the callback stored by the last ChivoxStart.
        /// </summary>
        public void OnCallBack(string message)
        {
            chivox.OnCallBack(message);
        }
        public bool IsRecording()
        {
            return chivox.IsRecording();
        }

        public void PutbackAudio()
        {
            chivox.PutbackAudio();
        }

        public void AiengineOpt(int opt, byte[] data, int size)
        {
            chivox.AiengineOpt(opt, data, size);
        }
        public string GenSerialnumber(string appKey, string secretKey)
        {
            return chivox.GenSerialnumber( appKey,  secretKey);
        }

        public string GetSerialnumber()
        {
            return chivox.GetSerialnumber();
        }

        public string GetDeviceID()
        {
            return chivox.GetDeviceID();
        }

        public void OnChivoxInitComplete(bool bSuccessed)
        {
            chivox.OnChivoxInitComplete( bSuccessed);
        }
    }
}
