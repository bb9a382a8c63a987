/*
 * Captures the microphone at 16 kHz mono into a ten-second looping clip. While recording, each
 * Update converts the samples added since the last read position to 16-bit little-endian bytes,
 * appends them to a buffer and feeds them to the scoring engine. StopRecording writes a 44-byte
 * WAV header and the buffered bytes to record.wav in the temp folder. StartRecording must run
 * first, since Update reads mClip.
 */
using System;
using System.IO;
using System.Text;
using Client.NativePlugin;
using UnityEngine;

namespace Client.UniMic
{
    /// <summary>
    /// Records the microphone. While recording, each frame's new samples go to the scoring engine as
    /// 16-bit little-endian PCM; StopRecording writes what was fed to a WAV file.
    /// </summary>
    public class Mic : SingletonMono<Mic>
    {
        const int Frequency = 16000;
        AudioClip mClip;
        int mLastPosition;
        MemoryStream mPcm = new MemoryStream();

        public bool IsRecording { get; private set; }

        public void StartRecording()
        {
            mPcm.SetLength(0);
            mLastPosition = 0;
            mClip = Microphone.Start(null, true, 10, Frequency);
            IsRecording = true;
        }

        public string StopRecording()
        {
            Microphone.End(null);
            IsRecording = false;
            string path = PathUtils.CombinePath(PathUtils.TempPath, "record.wav");
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                // RIFF chunk size is the file length minus 8: the 36 remaining header bytes plus
                // the data.
                writer.Write(36 + (int)mPcm.Length);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(Frequency);
                writer.Write(Frequency * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write((int)mPcm.Length);
                writer.Write(mPcm.ToArray());
            }
            return path;
        }

        void Update()
        {
            if (!IsRecording)
                return;
            int position = Microphone.GetPosition(null);
            // The clip loops, so position can fall behind the last one; adding the clip length
            // before the modulo handles the wrap, e.g. 160000 samples, last 159000, position 500
            // gives 1500.
            int count = (position - mLastPosition + mClip.samples) % mClip.samples;
            if (count == 0)
                return;
            float[] samples = new float[count];
            mClip.GetData(samples, mLastPosition);
            mLastPosition = position;
            byte[] pcm = new byte[count * 2];
            for (int i = 0; i < count; i++)
            {
                // Scales to the signed 16-bit range, e.g. 0.5 becomes 16383; clamping keeps louder
                // samples from overflowing the cast.
                short value = (short)(Math.Clamp(samples[i], -1f, 1f) * short.MaxValue);
                pcm[i * 2] = (byte)value;
                pcm[i * 2 + 1] = (byte)(value >> 8);
            }
            mPcm.Write(pcm, 0, pcm.Length);
            ChivoxEngine.Singleton.ChivoxFeed(pcm);
        }
    }
}
