// Stand-in for the outside helper SavWav, which no registry serves: writes a clip as a 16-bit PCM WAV file through NAudio.Core.
using System.IO;
using NAudio.Wave;
using UnityEngine;

public static class SavWav
{
    /// <summary>
    /// Writes the clip to persistentDataPath/filename.wav.
    /// </summary>
    public static void Save(string filename, AudioClip clip)
    {
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        using (WaveFileWriter writer = new WaveFileWriter(Path.Combine(Application.persistentDataPath, filename + ".wav"), new WaveFormat(clip.frequency, 16, clip.channels)))
        {
            writer.WriteSamples(samples, 0, samples.Length);
        }
    }
}
