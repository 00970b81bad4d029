// Stand-in for Unity's audio (UnityEngine, UnityEngine.Audio), which is not rebuilt: clips hold float samples, a source only
// keeps time, since there is no sound device, and the mixer's effects are not rebuilt. The microphone, a device, reads the
// mono WAV file that the setting MICROPHONE_WAV names. WAV files are read through NAudio.Core.
using System;
using System.Collections.Generic;
using NAudio.Wave;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip
    {
        private float[] data;
        public string name;
        public int samples, frequency, channels;
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        internal static AudioClip FromWav(string path)
        {
            using (WaveFileReader reader = new WaveFileReader(path))
            {
                WaveFormat format = reader.WaveFormat;
                AudioClip clip = Create(System.IO.Path.GetFileNameWithoutExtension(path), (int)reader.SampleCount, format.Channels, format.SampleRate, false, false);
                reader.ToSampleProvider().Read(clip.data, 0, clip.data.Length);
                return clip;
            }
        }

        public void GetData(float[] data, int offsetSamples)
        {
            Array.Copy(this.data, offsetSamples * channels, data, 0, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
        }

        public void SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
        }
    }

    /// <summary>
    /// Plays from Play until the clip's length, at the pitch's speed, has passed in game time, or until Stop. Nothing is heard.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float pitch = 1;
        public int timeSamples;
        public AudioMixerGroup outputAudioMixerGroup;
        private float? playedAt;

        public bool isPlaying => playedAt.HasValue && clip != null && Time.time - playedAt < clip.length / Math.Abs(pitch);

        public void Play()
        {
            playedAt = Time.time;
        }

        public void Stop()
        {
            playedAt = null;
        }
    }

    /// <summary>
    /// The default microphone (any device name), recording from the mono WAV file that MICROPHONE_WAV names, silence where none is set.
    /// </summary>
    public static class Microphone
    {
        private static AudioClip clip;
        private static float startedAt;
        private static bool recording;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
            string voice = Environment.GetEnvironmentVariable("MICROPHONE_WAV");
            if (!string.IsNullOrEmpty(voice))
            {
                AudioClip input = AudioClip.FromWav(voice);
                float[] samples = new float[input.samples];
                input.GetData(samples, 0);
                clip.SetData(samples, 0);
            }
            startedAt = Time.time;
            recording = true;
            return clip;
        }

        public static int GetPosition(string deviceName)
        {
            return recording ? Math.Min((int)((double)(Time.time - startedAt) * clip.frequency), clip.samples) : 0;
        }

        public static void End(string deviceName)
        {
            recording = false;
        }

        public static bool IsRecording(string deviceName)
        {
            return recording;
        }
    }

    public enum AudioType
    {
        WAV
    }

    /// <summary>
    /// Reads a file:// url at once; GetAudioClip decodes it as a WAV file. It holds nothing to release on Dispose.
    /// </summary>
    public class WWW : IDisposable
    {
        private readonly AudioClip clip;
        public readonly bool isDone = true;
        public readonly string error;

        public WWW(string url)
        {
            try
            {
                clip = AudioClip.FromWav(new Uri(url).LocalPath);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            return clip;
        }

        public void Dispose()
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return values.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup
    {
        public string name;
        public AudioMixer audioMixer;
    }
}
