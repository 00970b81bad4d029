using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Records and plays back microphone input in various forms.
/// </summary>
public class VoiceChanger : MonoBehaviour {
    
    public static VoiceChanger instance;

    public Button stopRecord;

    /// <summary>
    /// Audio played to the listener.
    /// </summary>
    public AudioSource audio;

    /// <summary>
    /// Mixer Group for normal voice.
    /// </summary>
    public AudioMixerGroup master;

    /// <summary>
    /// Mixer Group for voice with echo
    /// </summary>
    public AudioMixerGroup echo;

    /// <summary>
    /// Mixer Group for voice wit reverb
    /// </summary>
    public AudioMixerGroup reverb;

    /// <summary>
    /// Mixer Group for voice with kid effect
    /// </summary>
    public AudioMixerGroup kid;

    /// <summary>
    /// Mixer Group for voice with squireel effect
    /// </summary>
    public AudioMixerGroup squirrel;

    /// <summary>
    /// Mixer Group for voice with alien effect
    /// </summary>
    public AudioMixerGroup alien;

    /// <summary>
    /// Mixer Group for voice with robot effect
    /// </summary>
    public AudioMixerGroup robot;

    /// <summary>
    /// Mixer Group for voice with deamon effect
    /// </summary>
    public AudioMixerGroup demon;

    /// <summary>
    /// Mixer Group for voice with speedy robot effect
    /// </summary>
    public AudioMixerGroup srobot;

    /// <summary>
    /// The amount of sample positions there are in the audio buffer.
    /// </summary>
    private int masterSamples;

    /// <summary>
    /// The duration of the audio clip playted to the listener.
    /// </summary>
    private float timeSinceRecordStarted;

    /// <summary>
    /// A helper variable.
    /// </summary>
    private float tmpTime;

    /// <summary>
    /// Whether or not a recording is currently being made.
    /// </summary>
    private bool recording;

    /// <summary>
    /// Circles sprite on the container
    /// </summary>
    public GameObject circles, circles2;

    /// <summary>
    /// Character on scene that scales
    /// </summary>
    public GameObject character;

    private float timeOfAudio;

    /// <summary>
    /// Text on screen with timestamp of the current state of the audio - during recording too.
    /// </summary>
    public Text timer;

    /// <summary>
    /// Min/Max values that character and circles sprite can scale in refot of reacting on users microphone input.
    /// </summary>
    public float characterScaleMin, characterScaleMax, circlesScaleMin, circlesScaleMax;

    /// <summary>
    /// Circles default (start) size 
    /// </summary>
    private Vector2 circlesDef, circlesDef2;

    /// <summary>
    /// If the playback is starting in reverse.
    /// </summary>
    private bool reverse;

    private float timers;

    private int repeat;

    private float increment;

    /// <summary>
    /// Size of the recording/playback buffer.
    /// </summary>
    private int _sampleWindow = 128;

    void Awake()
    {
        instance = this;    //self-reference.
    }

    void Start () {
        circlesDef = circles.GetComponent<RectTransform>().sizeDelta;
        circlesDef2 = circles2.GetComponent<RectTransform>().sizeDelta;

        masterSamples = audio.timeSamples;


        audio.outputAudioMixerGroup = master;   //set the default playback group

        alien.audioMixer.SetFloat("AlienEffect", 0.1f); //set effects to default.
    }

    // Update is called once per frame
    void Update()
    {
		if (recording)
        {
            tmpTime += Time.deltaTime;  //for showing passed seconds and the animation of the cirlces

            int val = (int)tmpTime;
            string text;
            if (val < 10)
            {
                text = "0:0";
            }
            else
            {
                text = "0:";
            }

            timer.text = text + (val).ToString();

            float microphone = LevelMax(true) * 250f;   //get the recording intensity
            circles.GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Lerp(circlesDef.x, circlesDef.x / 9 * 10, microphone), Mathf.Lerp(circlesDef.y, circlesDef.y / 9 * 10, microphone));  //animate the circles off of recording intensity

            circles2.GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Lerp(circlesDef2.x, circlesDef2.x / 9 * 10, microphone), Mathf.Lerp(circlesDef2.y, circlesDef2.y / 9 * 10, microphone));

            microphone = LevelMax(false) * 250f;  //get the recording intensity
            microphone += 1;
            character.transform.localScale = new Vector2(Mathf.Clamp(microphone, characterScaleMin, characterScaleMax), Mathf.Clamp(microphone, characterScaleMin, characterScaleMax));   //animation character off of recording intensity

            if (tmpTime > 30) //if passed maximum recording time, stop the audio and reset circles
            {
                GameManager.instance.StopTalk();

                circles.GetComponent<RectTransform>().sizeDelta = circlesDef;
                circles2.GetComponent<RectTransform>().sizeDelta = circlesDef2;
            }
        }

		if((audio).isPlaying==false && AnimationManager.instance.played == true)	//if character not visible and audio out of range
        {
            AnimationManager.instance.EndOfAudio(); //show character
        }
    }

    public float ReturnTime()
    {
        return timeOfAudio;
    }

    public void EnableStop()
    {
        stopRecord.interactable = true;
    }

    /// <summary>
    /// Starts recording the voice for 30 seconds.
    /// </summary>
    public void StartRecording()
    {
        if (!Microphone.IsRecording(string.Empty))              //if the microphone is not recording
        {
            audio.clip = Microphone.Start(string.Empty, false, 31, 44100);  //begin recording
            Invoke("EnableStop", 1f);   //after 1 second, enable request to stop recording (if requested before character appears and ruins smooth flow of the app)
            recording = true;                                   //enable bool so the recording can end
        }
    }

    /// <summary>
    /// Stops recording the voice for 30 seconds.
    /// </summary>
    public void StopRecording()
    {
        if (Microphone.IsRecording(string.Empty))               //if the microphone is recording
        {
            Microphone.End(string.Empty);                       //stop recording
            recording = false;
            timeSinceRecordStarted = tmpTime;
            timeOfAudio = tmpTime;
            tmpTime = 0;

            circles.transform.localScale = new Vector2(1, 1);
            AudioClip clip = audio.clip;
            float lengthInSec = clip.length;                                    //determine the amount of seconds that sample lasted
            float numPcmSampls = clip.samples;                                  //determine how many samples there are in clip
            float samplingRate = numPcmSampls / lengthInSec;                    //from the above determine the sampling rate
            float[] soundData = new float[(int)(samplingRate * timeSinceRecordStarted)];    //create an array of floats using number of floats required for the length of time
            clip.GetData(soundData, 0);                                         //get the data of the audiosource
            audio.clip = AudioClip.Create("RecordedSound", (int)(timeSinceRecordStarted * samplingRate), 1, 44100, false, false);    //limit the length of the audio clip on the time it was recording
            audio.clip.SetData(soundData, 0);                                   //set the clip to have the data limited to time recorded
            masterSamples = audio.timeSamples;
        }   
    }

    /// <summary>
    /// Processes the most recent microphone output.
    /// </summary>
    /// <param name="circles">If the circles need calculation or the character.</param>
    /// <returns>The most recent microphone output.</returns>
    float LevelMax(bool circles)
    {
        float levelMax = 0;
        float temp;
        //a window of audio samples
        int micPosition;
        float[] waveData = new float[_sampleWindow];
        micPosition = Microphone.GetPosition(null) - (_sampleWindow + 1); //null means the first microphone
        if (micPosition < 0)
        {
            return 0;
        }
        if (circles)
        {
            audio.clip.GetData(waveData, micPosition);  //get all of our samples from the microphone
        }
        else
        {
            if(micPosition-60000 < 0)
            {
                return 0;
            }
            audio.clip.GetData(waveData, micPosition - 60000);  //get all of our samples from the microphone
        }

        for (int i = 0; i < _sampleWindow; ++i) //for each sample window
        {
            temp = waveData[i] * waveData[i];   //square the sample
            if (levelMax < temp)                //keep the loudest squared sample
            {
                levelMax = temp;
            }
        }

        return levelMax;
    }

    void OnDisable()
    {
        if (recording)
        {
            StopRecording();
        }
    }

    void OnDestroy()
    {
        if (recording)
        {
            StopRecording();
        }
    }

    /// <summary>
    /// If the game is not focused, stop the recording.
    /// </summary>
    /// <param name="focus">If the game is focused.</param>
    void OnApplicationFocus(bool focus)
    {
        if(focus == false && recording == true)
        {
            GameManager.instance.StopTalk();
        }
    }

    /// <summary>
    /// Reset the playback to forward if the audio is in reverse.
    /// </summary>
    public void CheckForReverse()
    {
        if(reverse)
        {
            audio.timeSamples = masterSamples;
            audio.pitch = 1;
            reverse = false;
        }
    }

    /// <summary>
    /// Play or stop the audio on default output mixer.
    /// </summary>
    public void PlayNormal()
    {
        if(audio.outputAudioMixerGroup==master && reverse==false && audio.isPlaying == true)   //if the same is chosen and the audio is already playing, stop it
        {
            audio.Stop();
        }
        else
        {
            CheckForReverse();  

            audio.outputAudioMixerGroup = master;   //set the output mixer and play the audio
            audio.Play();
        }
    }

    /// <summary>
    /// Play or stop the audio in reverse playpack mode.
    /// </summary>
    public void PlayReverse()
    {
        if(reverse == false)    //if the reverse is not enabled
        {
            reverse = true;     //enable it
            audio.outputAudioMixerGroup = master;
            audio.timeSamples = audio.clip.samples - 1;   //start from the end of the clip
            audio.pitch = -1;                             //and play backwards
            audio.Play();
        }
        else if (audio.isPlaying)    //if the audio is playing, stop it
        {
            audio.Stop();
        }
        else                    //if it is not, play it
        {
            audio.Play();
        }
    }

    /// <summary>
    /// Play or stop the audio on echo output mixer.
    /// </summary>
    public void PlayEcho()
    {
        if (audio.outputAudioMixerGroup != echo)    //if the echo is not enabled
        {
            CheckForReverse();
            audio.outputAudioMixerGroup = echo;     //enable it
            audio.Play();
        }
        else if (audio.isPlaying)                   //if the audio is playing, stop it
        {
            audio.Stop();
        }
        else                                        //if it is not, play it
        {
            audio.Play();
        }
    }

    /// <summary>
    /// Play or stop the audio on reverb output mixer.
    /// </summary>
    public void PlayReverb()
    {
        if (audio.outputAudioMixerGroup != reverb)  //if the reverb is not enabled
        {
            CheckForReverse();
            audio.outputAudioMixerGroup = reverb;   //enable it
            audio.Play();
        }
        else if (audio.isPlaying)                   //if the audio is playing, stop it
        {
            audio.Stop();
        }
        else                                        //if it is not, play it
        {
            audio.Play();
        }
    }

    /// <summary>
    /// Play or stop the audio on alien output mixer.
    /// </summary>
    public void PlayAlien()
    {
        if (audio.outputAudioMixerGroup != alien)   //if the alien is not enabled
        {
            CheckForReverse();
            audio.outputAudioMixerGroup = alien;    //enable it
            audio.Play();
        }
        else if (audio.isPlaying)                   //if the audio is playing, stop it
        {
            audio.Stop();
        }
        else                                        //if it is not, play it
        {
            audio.Play();
        }
    }



    /// <summary>
    /// Play or stop the audio on kid output mixer.
    /// </summary>
    public void PlayKid()
    {
        if (audio.outputAudioMixerGroup != kid)     //if the kid is not enabled
        {
            CheckForReverse();
            audio.outputAudioMixerGroup = kid;      //enable it
            audio.Play();
        }
        else if (audio.isPlaying)                   //if the audio is playing, stop it
        {
            audio.Stop();
        }
        else                                        //if it is not, play it
        {
            audio.Play();
        }
    }

    /// <summary>
    /// Play or stop the audio on squirrel output mixer.
    /// </summary>
    public void PlaySquirrel()
    {
        if (audio.outputAudioMixerGroup != squirrel)    //if the squirrel is not enabled
        {
            CheckForReverse();
            audio.outputAudioMixerGroup = squirrel;     //enable it
            audio.Play();
        }
        else if (audio.isPlaying)                       //if the audio is playing, stop it
        {
            audio.Stop();
        }
        else                                            //if it is not, play it
        {
            audio.Play();
        }
    }

    /// <summary>
    /// Play or stop the audio on robot output mixer.
    /// </summary>
    public void PlayRobot()
    {
        if (audio.outputAudioMixerGroup != robot)   //if the robot is not enabled
        {
            CheckForReverse();
            audio.outputAudioMixerGroup = robot;    //enable it
            audio.Play();
        }
        else if (audio.isPlaying)                   //if the audio is playing, stop it
        {
            audio.Stop();
        }
        else                                        //if it is not, play it
        {
            audio.Play();
        }
    }

    /// <summary>
    /// Play or stop the audio on demon output mixer.
    /// </summary>
    public void PlayDemon()
    {
        if (audio.outputAudioMixerGroup != demon)   //if the deamon is not enabled
        {
            CheckForReverse();
            audio.outputAudioMixerGroup = demon;    //enable it
            audio.Play();
        }
        else if (audio.isPlaying)                   //if the audio is playing, stop it
        {
            audio.Stop();
        }
        else                                        //if it is not, play it
        {
            audio.Play();
        }
    }

    /// <summary>
    /// Play or stop the audio on speedy robot output mixer.
    /// </summary>
    public void PlaySRobot()
    {
        if (audio.outputAudioMixerGroup != srobot)  //if the speedy robot is not enabled
        {
            CheckForReverse();
            audio.outputAudioMixerGroup = srobot;   //enable it
            audio.Play();
        }
        else if (audio.isPlaying)                   //if the audio is playing, stop it
        {
            audio.Stop();
        }
        else                                        //if it is not, play it
        {
            audio.Play();
        }
    }
}
