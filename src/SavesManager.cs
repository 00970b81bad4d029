/*
 * Manages six recording slots: each slot's occupied flag, display name and time are kept in
 * PlayerPrefs under Save1 to Save6, with Name and Time suffixes added to the key. The audio for a
 * slot is read from and deleted as SaveN.wav under the persistent data path. checkForSaved
 * repaints the six label pairs from those keys. SaveRecording fills the first free slot,
 * deleteSave clears one slot and can re-save the current recording, and LoadRecording streams a
 * slot's wav back into the VoiceChanger AudioSource. Other scripts reach the component through the
 * static instance set in Awake, so it must have woken before they call it.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Save/Load logic for the challenge.
/// </summary>
public class SavesManager : MonoBehaviour
{
    //public static reference so the scripts can find eachother
    public static SavesManager instance;

    /// <summary>
    /// If the save clicked is the same slot as the currently saved clip, it will be deleted first and than saved again.
    /// </summary>
    public bool saveAfterDelete;

    /// <summary>
    /// Name of the savings for 6 different slots.
    /// </summary>
    public Text name1, name2, name3, name4, name5, name6, time1, time2, time3, time4, time5, time6;

    /// <summary>
    /// Start sets this to null, and it is otherwise unused in the shown code, because SaveRecording
    /// takes its clip as a parameter that hides this field.
    /// </summary>
    private AudioClip clip;
    private byte[] fileData;

    /// <summary>
    /// Placeholder strings shown in a slot's name and time labels while the slot's flag is not 1.
    /// </summary>
    public string timeForEmpty, textForEmpty;

    /// <summary>
    /// checkForSaved and deleteSave paint free slots with emptyColor and filled slots with
    /// unselectedColor.
    /// </summary>
    public Color emptyColor, selectedColor, unselectedColor;

    void Awake()
    {
        // Assigned in Awake so the reference already exists when other objects run their Start
        // methods.
        instance = this;    //create the static reference
    }

    void Start()
    {
        clip = null;

        saveAfterDelete = false;

        // Paints all six slots from stored PlayerPrefs, so the list matches whatever survived the
        // previous session.
        checkForSaved();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Checks if any of the saveings are saved, and changes the texts accordingly.
    /// </summary>
    public void checkForSaved()
    {
        #region ChangingTheInitialTexts
        // A slot counts as filled only when its flag is exactly 1. A missing key reads as the
        // default 0, so a fresh install shows all six slots as empty.
        if (PlayerPrefs.GetInt("Save1", 0) != 1)
        {
            name1.text = textForEmpty;
            time1.text = timeForEmpty;

            name1.color = emptyColor;
            time1.color = emptyColor;
        }
        else
        {
            name1.text = PlayerPrefs.GetString("Save1Name");
            time1.text = PlayerPrefs.GetString("Save1Time");

            name1.color = unselectedColor;
            time1.color = unselectedColor;
        }

        if (PlayerPrefs.GetInt("Save2", 0) != 1)
        {
            name2.text = textForEmpty;
            time2.text = timeForEmpty;

            name2.color = emptyColor;
            time2.color = emptyColor;
        }
        else
        {
            name2.text = PlayerPrefs.GetString("Save2Name");
            time2.text = PlayerPrefs.GetString("Save2Time");

            name2.color = unselectedColor;
            time2.color = unselectedColor;
        }

        if (PlayerPrefs.GetInt("Save3", 0) != 1)
        {
            name3.text = textForEmpty;
            time3.text = timeForEmpty;

            name3.color = emptyColor;
            time3.color = emptyColor;
        }
        else
        {
            name3.text = PlayerPrefs.GetString("Save3Name");
            time3.text = PlayerPrefs.GetString("Save3Time");

            name3.color = unselectedColor;
            time3.color = unselectedColor;
        }


        if (PlayerPrefs.GetInt("Save4", 0) != 1)
        {
            name4.text = textForEmpty;
            time4.text = timeForEmpty;

            name4.color = emptyColor;
            time4.color = emptyColor;
        }
        else
        {
            name4.text = PlayerPrefs.GetString("Save4Name");
            time4.text = PlayerPrefs.GetString("Save4Time");

            name4.color = unselectedColor;
            time4.color = unselectedColor;
        }

        if (PlayerPrefs.GetInt("Save5", 0) != 1)
        {
            name5.text = textForEmpty;
            time5.text = timeForEmpty;

            name5.color = emptyColor;
            time5.color = emptyColor;
        }
        else
        {
            name5.text = PlayerPrefs.GetString("Save5Name");
            time5.text = PlayerPrefs.GetString("Save5Time");

            name5.color = unselectedColor;
            time5.color = unselectedColor;
        }

        if (PlayerPrefs.GetInt("Save6", 0) != 1)
        {
            name6.text = textForEmpty;
            time6.text = timeForEmpty;

            name6.color = emptyColor;
            time6.color = emptyColor;
        }
        else
        {
            name6.text = PlayerPrefs.GetString("Save6Name");
            time6.text = PlayerPrefs.GetString("Save6Time");

            name6.color = unselectedColor;
            time6.color = unselectedColor;
        }
        #endregion ChangingTheInitialTexts
    }

    /// <summary>
    /// Deletes the save on the ceratin slot (Save1 - Save6) if there is a clip saved.
    /// </summary>
    /// <param name="save">The save slot (Save1 - Save6)</param>
    public void deleteSave(string save)
    {
        // A slot name matching no case clears nothing, but the saveAfterDelete branch below still
        // runs.
        switch (save)
        {
            case "Save1":
                // Setting the flag to 0 leaves the old Name and Time strings stored. They are
                // ignored until SaveRecording overwrites them.
                PlayerPrefs.SetInt(save, 0);    //deletes the save slot
                PlayerPrefs.Save();

                name1.text = textForEmpty;        //clears the texts
                time1.text = timeForEmpty;

                name1.color = emptyColor;
                time1.color = emptyColor;
                // File.Delete raises no error when the file does not exist, so clearing a slot
                // with no wav still completes.
                File.Delete(Path.Combine(Application.persistentDataPath, "Save1.wav"));
                break;
            case "Save2":
                PlayerPrefs.SetInt(save, 0);    //deletes the save slot
                PlayerPrefs.Save();

                name2.text = textForEmpty;        //clears the texts
                time2.text = timeForEmpty;

                name2.color = emptyColor;
                time2.color = emptyColor;
                File.Delete(Path.Combine(Application.persistentDataPath, "Save2.wav"));
                break;
            case "Save3":
                PlayerPrefs.SetInt(save, 0);    //deletes the save slot
                PlayerPrefs.Save();

                name3.text = textForEmpty;        //clears the texts
                time3.text = timeForEmpty;

                name3.color = emptyColor;
                time3.color = emptyColor;
                File.Delete(Path.Combine(Application.persistentDataPath, "Save3.wav"));
                break;
            case "Save4":
                PlayerPrefs.SetInt(save, 0);    //deletes the save slot
                PlayerPrefs.Save();

                name4.text = textForEmpty;        //clears the texts
                time4.text = timeForEmpty;

                name4.color = emptyColor;
                time4.color = emptyColor;
                File.Delete(Path.Combine(Application.persistentDataPath, "Save4.wav"));
                break;
            case "Save5":
                PlayerPrefs.SetInt(save, 0);    //deletes the save slot
                PlayerPrefs.Save();

                name5.text = textForEmpty;        //clears the texts
                time5.text = timeForEmpty;

                name5.color = emptyColor;
                time5.color = emptyColor;
                File.Delete(Path.Combine(Application.persistentDataPath, "Save5.wav"));
                break;
            case "Save6":
                PlayerPrefs.SetInt(save, 0);    //deletes the save slot
                PlayerPrefs.Save();

                name6.text = textForEmpty;        //clears the texts
                time6.text = timeForEmpty;

                name6.color = emptyColor;
                time6.color = emptyColor;
                File.Delete(Path.Combine(Application.persistentDataPath, "Save6.wav"));
                break;
        }

        // When the flag is set, the current recording is written back through SaveRecording, which
        // takes the first free slot. That is the slot just cleared only if every lower-numbered
        // slot is filled. The flag is reset afterwards, so the next delete is a plain one.
        if (saveAfterDelete)
        {
            // The name and time come from GameManager, and the audio is the clip currently loaded
            // on the VoiceChanger AudioSource.
            SaveRecording(GameManager.instance.nameForSave, GameManager.instance.stime, VoiceChanger.instance.audio.clip);

            // The labels are repainted here because SaveRecording writes only PlayerPrefs and
            // never touches the Text fields.
            checkForSaved();
            saveAfterDelete = false;
            GameManager.instance.SetDefault(GameManager.instance.nameForSave, GameManager.instance.stime);
        }
    }

    /// <summary>
    /// Saves a recording at first avaliable slot and also changes the texts.
    /// </summary>
    /// <param name="save">Text from the input field.</param>
    /// <param name="time">Timestamp on which the audio was saved.</param>
    /// <param name="clip">AudioClip that holds the data of the recorder.</param>
    public bool SaveRecording(string save, string time, AudioClip clip)
    {
        // Slots are tried in order from 1 to 6. For example, with Save1 and Save2 flagged 1 and
        // Save3 unset, the recording goes to Save3.
        if (PlayerPrefs.GetInt("Save1", 0) != 1)
        {
            PlayerPrefs.SetInt("Save1", 1);
            PlayerPrefs.SetString("Save1Name", save);
            PlayerPrefs.SetString("Save1Time", time);

            // StartCoroutine runs the coroutine immediately up to its first yield, so SavWav.Save
            // has already been called before PlayerPrefs.Save flushes the new keys.
            StartCoroutine(Saver("Save1",clip));

            PlayerPrefs.Save();
            return true;
        }
        else if (PlayerPrefs.GetInt("Save2", 0) != 1)
        {
            PlayerPrefs.SetInt("Save2", 1);
            PlayerPrefs.SetString("Save2Name", save);
            PlayerPrefs.SetString("Save2Time", time);

            StartCoroutine(Saver("Save2", clip));

            PlayerPrefs.Save();
            return true;
        }
        else if (PlayerPrefs.GetInt("Save3", 0) != 1)
        {
            PlayerPrefs.SetInt("Save3", 1);
            PlayerPrefs.SetString("Save3Name", save);
            PlayerPrefs.SetString("Save3Time", time);

            StartCoroutine(Saver("Save3", clip));

            PlayerPrefs.Save();
            return true;
        }
        else if (PlayerPrefs.GetInt("Save4", 0) != 1)
        {
            PlayerPrefs.SetInt("Save4", 1);
            PlayerPrefs.SetString("Save4Name", save);
            PlayerPrefs.SetString("Save4Time", time);

            StartCoroutine(Saver("Save4", clip));

            PlayerPrefs.Save();
            return true;
        }
        else if (PlayerPrefs.GetInt("Save5", 0) != 1)
        {
            PlayerPrefs.SetInt("Save5", 1);
            PlayerPrefs.SetString("Save5Name", save);
            PlayerPrefs.SetString("Save5Time", time);

            StartCoroutine(Saver("Save5", clip));

            PlayerPrefs.Save();
            return true;
        }
        else if (PlayerPrefs.GetInt("Save6", 0) != 1)
        {
            PlayerPrefs.SetInt("Save6", 1);
            PlayerPrefs.SetString("Save6Name", save);
            PlayerPrefs.SetString("Save6Time", time);

            StartCoroutine(Saver("Save6", clip));

            PlayerPrefs.Save();
            return true;
        }

        // All six flags are 1, so nothing is written and false tells the caller the list is full.
        return false;
    }

    /// <summary>
    /// Hands the slot name and clip to SavWav, waits one frame, then triggers a "Save" action on a
    /// singleton.
    /// </summary>
    private System.Collections.IEnumerator Saver(string s, AudioClip c)
    {
        SavWav.Save(s, c);
        yield return null;
        ZenvirixCMS.Instance.StartCMSAction("Save");
    }

    /// <summary>
    /// Loads the recording (Main place where the wav is saved) and outputs on the audio clip.
    /// </summary>
    /// <param name="save">Save slot (Save1-Save6)</param>
    public int LoadRecording(string save)
    {
        // GetInt without a default returns 0 for a slot that was never used, which leads to the
        // return of 0 below.
        if (PlayerPrefs.GetInt(save) == 1)
        {
            save += ".wav";
            // The flag alone is not enough to load, so the wav must also be present on disk.
            if (File.Exists(Path.Combine(Application.persistentDataPath, save)))
            {
                StartCoroutine(StartLoading(Path.Combine(Application.persistentDataPath,save)));
            }
            else
            {
                Debug.Log("Nema Fajla");
            }
            // Returns 1 whenever the flag is set, even if no file was found. It also returns
            // before the asynchronous load has assigned the clip.
            return 1;
        }

        return 0;
    }

    private System.Collections.IEnumerator StartLoading(string filepath)
    {
        WWW www = new WWW("file://" + filepath);
        while (!www.isDone)
        {
            yield return www;
        }
        Debug.Log(www.error);
        // Decodes the download as a WAV that is neither 3D nor streamed, and replaces the
        // VoiceChanger AudioSource clip with it.
        VoiceChanger.instance.audio.clip = www.GetAudioClip(false, false, AudioType.WAV);
        www.Dispose();
    }
}
