/*
 * Binds the native libaiengine library through P/Invoke and drives one engine handle through its
 * life: ChivoxNew creates it, ChivoxStart opens a session with a static callback and starts the
 * microphone, ChivoxFeed passes audio while the session is active, ChivoxStop ends the session and
 * the recording, and ChivoxDelete frees the handle. Results arrive on OnAIEngineCallBack, are
 * queued onto the main thread, and return through ChivoxEngine.Singleton to the callback saved by
 * the last ChivoxStart. The bRecording flag, set by start and cleared by stop and new, decides
 * whether fed audio reaches the engine.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Client.UniMic;
using UnityEngine;
using AOT;
using UnityEngine.Networking;

namespace Client.NativePlugin
{
    public class ChivoxNative : ChivoxInterface
    {
        private const string mLibName = "libaiengine";


        /// <summary>
        /// Cdecl signature the engine calls with each result; SizeParamIndex = 4 makes the
        /// marshaller copy exactly size bytes of message into the managed array.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int aiengine_callback(IntPtr usrdata, [MarshalAs(UnmanagedType.LPStr)] string id, int type, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 4)] byte[] message, int size);

        [DllImport(mLibName, CharSet = CharSet.Ansi)]
        public static extern int aiengine_opt(IntPtr engine, int opt, byte[] data, int size);

        [DllImport(mLibName, CharSet = CharSet.Ansi)]
        public static extern IntPtr aiengine_new(String cfg);

        [DllImport(mLibName, CharSet = CharSet.Ansi)]
        public static extern int aiengine_start(IntPtr engine, byte[] param, byte[] id, [MarshalAs(UnmanagedType.FunctionPtr)] aiengine_callback callback, IntPtr usrdata);

        [DllImport(mLibName, CharSet = CharSet.Ansi)]
        public static extern int aiengine_feed(IntPtr engine, byte[] data, int size);

        [DllImport(mLibName, CharSet = CharSet.Ansi)]
        public static extern int aiengine_stop(IntPtr engine);

        [DllImport(mLibName, CharSet = CharSet.Ansi)]
        public static extern int aiengine_cancel(IntPtr engine);

        [DllImport(mLibName, CharSet = CharSet.Ansi)]
        public static extern int aiengine_delete(IntPtr engine);

        [DllImport(mLibName, CharSet = CharSet.Ansi)]
        public static extern int aiengine_get_device_id(byte[] device_id);



        [MonoPInvokeCallback(typeof(aiengine_callback))]
        public static int OnAIEngineCallBack(IntPtr usrdata, string record_id, int type, byte[] message, int size)
        {

            string text = System.Text.Encoding.Default.GetString(message);

            Loom.QueueOnMainThread(() =>
            {
                if (text.LastIndexOf("}") == -1)
                {
                    ChivoxEngine.Singleton.OnCallBack(text);
                }
                else
                {
                    ChivoxEngine.Singleton.OnCallBack(text.Substring(0, text.LastIndexOf("}") + 1));
                }
            });


            return 0;
        }





        /************************************************Class variable begin**************************************************/
        //创建engine对象指针
        IntPtr mEngine = IntPtr.Zero;

        Action<String> mCallback;

        // Native code keeps the callback until aiengine_stop, so one delegate stays alive for it.
        static aiengine_callback mOnCallBack = OnAIEngineCallBack;

        private bool bRecording = false;


        /************************************************Class variable end**************************************************/

        public override void ChivoxNew(String jsonConfig, Action<bool> callback)
        {
            // A second call while an engine exists creates nothing and never invokes callback; it
            // only clears bRecording.
            if (mEngine == IntPtr.Zero)
            {
                mEngine = aiengine_new(jsonConfig);
                bool bSuccessed = mEngine != IntPtr.Zero;
              
               // The result is reported 0.1 s later through LeanTween, not during this call: false
               // when the native engine could not be created.
               LeanTween.delayedCall(0.1f, () =>
                 {

                     callback?.Invoke(bSuccessed);

                 });

            }
            bRecording = false;
        }

        public override int ChivoxStart(String jsonParam, Action<string> callback)
        {
            //如果使用unity自身的回调,这里处理使用哪个函数回调
            mCallback = callback;
            // The callback is stored even when the start fails here, so later results still go to
            // it.
            if (mEngine == IntPtr.Zero)
            {
                LogUtils.LogError("chivox start error! engine is nil!");
                return -1;
            }
            byte[] param = Encoding.UTF8.GetBytes(jsonParam);
            byte[] id = new byte[64];

            // A nonzero native code is returned unchanged and leaves bRecording false and the
            // microphone off; only a 0 result starts recording.
            int nret = aiengine_start(mEngine, param, id, mOnCallBack, IntPtr.Zero);
            if (nret != 0)
            {
                return nret;
            }

            bRecording = true;

            Mic.Singleton.StartRecording();

            return 0;
        }

        public override void OnCallBack(String message)
        {
            mCallback?.Invoke(message);
        }

        public override String ChivoxStop()
        {
            if (mEngine == IntPtr.Zero)
            {
                LogUtils.LogError("chivox stop error! engine is nil!");
                return string.Empty;
            }
            // Cleared first so any ChivoxFeed arriving while stopping is dropped rather than sent
            // to a stopped engine.
            bRecording = false;
            // The returned path comes from Mic, not from the engine; the return code of
            // aiengine_stop is ignored.
            string path = Mic.Singleton.StopRecording();

            aiengine_stop(mEngine);

            return path;
        }

        public override void ChivoxFeed(byte[] data)
        {
         
          
            if (mEngine == IntPtr.Zero || data == null)
            {
                LogUtils.LogError("chivox feed error! engine or data is nil!");
                return;
            }
            if (!bRecording)//手动停止录音
            {
                return;
            }
            aiengine_feed(mEngine, data, data.Length);
        }

        public override int ChivoxDelete()
        {
            if (mEngine == IntPtr.Zero)
            {
                LogUtils.LogError("chivox delete error! engine is nil!");
                return -1;
            }
            int nret = aiengine_delete(mEngine);
            // The freed engine is forgotten, so the next ChivoxNew creates a new one.
            mEngine = IntPtr.Zero;
            return nret;
        }

        public override bool IsRecording()
        {
            // Reports the microphone's state, not bRecording, so it can differ from whether
            // feeding is enabled.
            return Mic.Singleton.IsRecording;
        }

     
    
        public override void AiengineOpt(int opt, byte[] data, int size)
        {
            aiengine_opt(mEngine, opt, data, size);
        }

        public override void OnChivoxInitComplete(bool bSuccessed)
        {
          
        }

        public override string GenSerialnumber(string appKey, string secretKey)
        {
            // Fills a 512-byte buffer through option 6 on the shared engine, decodes it with the
            // default encoding and returns the 24 characters that start at index 17.
            byte[] m = new byte[512];
            String param = "{\"appKey\": \"" + appKey + "\",\"secretKey\": \"" + secretKey + "\"}";
            ChivoxEngine.Singleton.AiengineOpt(6, m, 512);
            return Encoding.Default.GetString(m).Substring(17, 24);
        }
    }
}
