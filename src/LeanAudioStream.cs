using UnityEngine;

/// <summary>
/// Plays a fixed sample array through a streamed AudioClip, keeping the read position between
/// callbacks.
/// </summary>
public class LeanAudioStream
{
    public int position;// Unity seems to call the read and setposition methods whenever the clip loops
    public AudioClip audioClip;
    public float[] audioArr;
    public LeanAudioStream( float[] audioArr )
    {
        this.audioArr = audioArr;
    }
    public void OnAudioRead( float[] data )
    {
        // Each read copies data.Length samples from position onward; the array must hold at least
        // that many more or indexing throws.
        for (int i = 0; i < data.Length; i++) {
            data[i] = audioArr[position];
            position++;
        }
    }
    public void OnAudioSetPosition( int newPosition )
    {
        // Unity resets the position on loop, so reading restarts from the given sample.
        position = newPosition;
    }
}
