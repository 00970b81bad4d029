using UnityEngine;

/// <summary>
/// Hides the character while the playback runs and shows it again at its end.
/// </summary>
public class AnimationManager : MonoBehaviour
{
    //public static reference so the scripts can find eachother
    public static AnimationManager instance;

    /// <summary>
    /// Character on scene.
    /// </summary>
    public GameObject character;

    /// <summary>
    /// If the playback runs and the character is hidden.
    /// </summary>
    public bool played;

    void Awake()
    {
        instance = this;    //self-reference.
    }

    void Update()
    {
        if (VoiceChanger.instance.audio.isPlaying)  //hide the character while the audio plays
        {
            character.SetActive(false);
            played = true;
        }
    }

    /// <summary>
    /// Shows the character again at the end of the audio.
    /// </summary>
    public void EndOfAudio()
    {
        character.SetActive(true);
        played = false;
    }
}
