/*
 * Reduces the AudioSource clip to a coarse amplitude envelope by splitting its samples into equal
 * buckets, so each waveForm entry holds one bucket's mean absolute sample value.
 */
using UnityEngine;

public class WaveFormTest : MonoBehaviour {

    public static WaveFormTest instance;
    public AudioSource audio;
    private float[] waveForm;
    private float[] samples;
    private int resolution = 60;
    
    void Awake()
    {
        instance = this;
    }
	
    public void WaveForm()
    {
        // This local variable hides the field. A 44100 Hz clip gives 44100 / 60 = 735 samples per
        // bucket.
        int resolution = audio.clip.frequency / this.resolution;
        // Channels are interleaved, so a stereo bucket mixes left and right samples.
        samples = new float[audio.clip.samples * audio.clip.channels];

        audio.clip.GetData(samples, 0);
        // Integer division drops any tail of samples shorter than one bucket.
        waveForm = new float[samples.Length / resolution];

        for(int i=0; i<waveForm.Length; i++)
        {
            waveForm[i] = 0;
            for (int j = 0; j < resolution; j++)
            {
                waveForm[i] += Mathf.Abs(samples[i * resolution + j]);
            }
            waveForm[i] /= resolution;
        }
    }
}
