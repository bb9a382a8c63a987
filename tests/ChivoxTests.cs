/*
 * Two tests drive the native plugin wrappers inside the player that Player starts. The first
 * writes a sine WAV and names it in UNITY_MIC_WAV as the recorded audio, then takes ChivoxEngine
 * through create, record, stop and score, checking that callbacks arrive only on later frames and
 * that the saved file matches the sine. The second uses setenv to pick the alert button that the
 * macOS dialog presses, and checks that the matching callback runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using Client.NativePlugin;
using UnityEngine;
using Xunit;

public class ChivoxTests
{
    /// <summary>
    /// On Unix, Environment.SetEnvironmentVariable changes only the runtime's own copy, so libc
    /// setenv writes the process environment that native code reads.
    /// </summary>
    [DllImport("libc")]
    static extern int setenv(string name, string value, int overwrite);

    [Fact]
    public void MicrophoneAudioIsScoredThroughTheEngine()
    {
        Player.Start();
        // Half a second of a 440 Hz sine burst at the 16 kHz that Mic records.
        short[] sine = Enumerable.Range(0, 8000).Select(i => (short)(12000 * Math.Sin(2 * Math.PI * 440 * i / 16000))).ToArray();
        string wav = Path.Combine(Path.GetTempPath(), "chivox-sine.wav");
        using (var writer = new BinaryWriter(File.Create(wav)))
        {
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts everything after its first 8 bytes: 36 header bytes plus 8000
            // samples × 2 = 16036.
            writer.Write(36 + sine.Length * 2);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            // This is the fmt chunk: size 16, format 1 (PCM), one channel, 16000 Hz, and a byte
            // rate of 16000 × 2 = 32000.
            writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(16000); writer.Write(32000);
            // The block align is 2 bytes per mono 16-bit frame.
            writer.Write((short)2); writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(sine.Length * 2);
            foreach (short s in sine) writer.Write(s);
        }
        Environment.SetEnvironmentVariable("UNITY_MIC_WAV", wav);
        var engine = ChivoxEngine.Singleton;

        bool? created = null;
        // The callback does not run inside ChivoxNew; it only arrives once RunUntil advances
        // frames.
        engine.ChivoxNew("{\"appKey\":\"test\"}", ok => created = ok);
        Assert.Null(created);
        Player.RunUntil(() => created != null);
        Assert.True(created);

        string result = null;
        Assert.Equal(0, engine.ChivoxStart("{\"request\":{\"refText\":\"hello\"}}", r => result = r));
        Assert.True(engine.IsRecording());
        Player.Frames(20);
        // A collection while recording, as MethodManager.Clear makes: the engine's callback must survive it.
        GC.Collect(); GC.WaitForPendingFinalizers(); GC.Collect();
        Player.Frames(25);
        // A second ChivoxNew keeps the engine and reports nothing, but stops recording: a chunk now is dropped.
        engine.ChivoxNew("{}", ok => created = false);
        engine.ChivoxFeed(Enumerable.Repeat((byte)0x80, 1000).ToArray());
        string path = engine.ChivoxStop();
        Assert.False(engine.IsRecording());

        byte[] file = File.ReadAllBytes(path);
        // The samples start after the 44-byte canonical header.
        short[] fed = Enumerable.Range(0, (file.Length - 44) / 2).Select(i => BitConverter.ToInt16(file, 44 + i * 2)).ToArray();
        // Bytes 40 to 43 hold the data chunk size, which must equal the bytes after the header.
        Assert.Equal(file.Length - 44, BitConverter.ToInt32(file, 40));
        // Recording ran past the sine's end, so the samples after index 8000 must be near 0; the
        // ±1 allows for rounding.
        Assert.True(fed.Length > sine.Length);
        for (int i = 0; i < fed.Length; i++)
            Assert.InRange(fed[i] - (i < sine.Length ? sine[i] : 0), -1, 1);

        Assert.Null(result);
        Player.RunUntil(() => result != null);
        var score = JsonDocument.Parse(result).RootElement.GetProperty("result");
        // The score reports the bytes fed, 2 per sample, and the largest absolute sample.
        Assert.Equal(fed.Length * 2, score.GetProperty("bytes").GetInt32());
        Assert.Equal(fed.Max(s => Math.Abs((int)s)), score.GetProperty("peak").GetInt32());
        Player.Frames(10);
        // The second ChivoxNew's callback, which would set false, has still not fired after ten
        // frames.
        Assert.True(created);

        // Without an engine: start and delete return -1. With one, delete returns the engine's 0.
        Assert.Equal(-1, new ChivoxNative().ChivoxStart("{}", r => result = r));
        Assert.Equal(-1, new ChivoxNative().ChivoxDelete());
        var other = new ChivoxNative();
        other.ChivoxNew("{}", null);
        Assert.Equal(0, other.ChivoxDelete());
        // A deleted engine is forgotten: the next ChivoxNew creates and reports a new one.
        bool? again = null;
        other.ChivoxNew("{}", ok => again = ok);
        Player.Frames(10);
        Assert.True(again);
        Assert.Equal(0, other.ChivoxDelete());

        // The serial number is the licence step: the engine refuses it, so only a piece of its error comes back.
        byte[] answer = new byte[512];
        engine.AiengineOpt(6, answer, answer.Length);
        // The unused tail of the 512-byte buffer stays zero and is trimmed.
        string error = Encoding.UTF8.GetString(answer).TrimEnd('\0');
        Assert.Contains("\"error\"", error);
        Assert.Contains(engine.GenSerialnumber("key", "secret"), error);
    }

    [Fact]
    public void MacAlertRunsTheCallbackOfTheChosenButton()
    {
        var dialog = new GameObject("Dialog").AddComponent<SystemDialogOSX>();
        string pressed = null;
        // "2" presses the third button, "1" the second and "0" the first, as the assertions show.
        setenv("ASIMPLEPLUGIN_BUTTON", "2", 1);
        dialog.ShowRateUsPopUP("Rate us", "Like it?", "Rate", "Later", "No", new SystemDialog.MessageParams(() => pressed = "rate", () => pressed = "later", () => pressed = "no"));
        Assert.Equal("no", pressed);
        setenv("ASIMPLEPLUGIN_BUTTON", "1", 1);
        dialog.ShowDialog("Quit", "Leave the lesson?", "Yes", "No", new SystemDialog.MessageParams(() => pressed = "yes", () => pressed = "stay"));
        Assert.Equal("stay", pressed);
        setenv("ASIMPLEPLUGIN_BUTTON", "0", 1);
        dialog.ShowMessage("Saved", "Your work is saved.", "OK", new SystemDialog.MessageParams(() => pressed = "ok"));
        Assert.Equal("ok", pressed);
        // The dialog object is removed so it does not remain in the scene.
        UnityEngine.Object.Destroy(dialog.gameObject);
    }
}
