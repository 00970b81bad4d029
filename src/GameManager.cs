using UnityEngine;

/// <summary>
/// Keeps the name and time the recording is saved under, and ends the recording.
/// </summary>
public class GameManager : MonoBehaviour
{
    //public static reference so the scripts can find eachother
    public static GameManager instance;

    /// <summary>
    /// Name typed for the recording and the time it is saved at.
    /// </summary>
    public string nameForSave, stime;

    void Awake()
    {
        instance = this;    //self-reference.
    }

    /// <summary>
    /// Stops the recording and disables the stop button until the next recording enables it.
    /// </summary>
    public void StopTalk()
    {
        VoiceChanger.instance.StopRecording();
        VoiceChanger.instance.stopRecord.interactable = false;
    }

    /// <summary>
    /// Sets the name and time the recording is saved under.
    /// </summary>
    /// <param name="name">Name of the recording.</param>
    /// <param name="time">Timestamp on which the audio was saved.</param>
    public void SetDefault(string name, string time)
    {
        nameForSave = name;
        stime = time;
    }
}
