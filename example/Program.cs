using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Does the host's part that Unity would do: builds the scene, runs the frame loop and hands typed commands to the scene's buttons.
/// </summary>
public static class Program
{
    /// <summary>
    /// Builds the scene's objects as the Unity scene holds them; their Start runs on the first frame.
    /// </summary>
    public static void BuildScene()
    {
        // Drops the behaviours, pending calls and coroutines of any earlier scene, because the
        // tests build the scene again, and stops the microphone. Without it, the old scripts would
        // keep getting Update.
        Engine.Clear();
        // This one source is shared by VoiceChanger and WaveFormTest, and Show reads its clip.
        AudioSource audio = new GameObject().AddComponent<AudioSource>();

        // The character has a child and a grandchild, each with its own Renderer, so that a
        // sorting order can be checked on all three levels.
        GameObject character = new GameObject();
        character.AddComponent<Renderer>();
        GameObject child = new GameObject(), grandchild = new GameObject();
        child.AddComponent<Renderer>();
        child.transform.SetParent(character.transform);
        grandchild.AddComponent<Renderer>();
        grandchild.transform.SetParent(child.transform);
        character.AddComponent<SortingOrder>().sortingOrder = 5;

        AudioMixer mixer = new AudioMixer();
        // Every group points to the same mixer. The group's name is what Show prints for the
        // current output.
        AudioMixerGroup Group(string name) => new AudioMixerGroup { name = name, audioMixer = mixer };
        // Builds an object whose RectTransform is a square of the given side. The test expects the
        // squares to be back at 300 and 400 after a recording stops.
        GameObject Circles(float size)
        {
            GameObject circles = new GameObject();
            circles.AddComponent<RectTransform>().sizeDelta = new Vector2(size, size);
            return circles;
        }

        VoiceChanger voice = new GameObject().AddComponent<VoiceChanger>();
        voice.audio = audio;
        voice.stopRecord = voice.gameObject.AddComponent<Button>();
        voice.timer = voice.gameObject.AddComponent<Text>();
        voice.timer.text = "0:00";
        voice.circles = Circles(300);
        voice.circles2 = Circles(400);
        voice.character = character;
        voice.characterScaleMin = 1;
        voice.characterScaleMax = 1.5f;
        voice.circlesScaleMin = 1;
        voice.circlesScaleMax = 1.1f;
        voice.master = Group("master");
        voice.echo = Group("echo");
        voice.reverb = Group("reverb");
        voice.kid = Group("kid");
        voice.squirrel = Group("squirrel");
        voice.alien = Group("alien");
        voice.robot = Group("robot");
        voice.demon = Group("demon");
        voice.srobot = Group("srobot");

        SavesManager saves = new GameObject().AddComponent<SavesManager>();
        // There are twelve Text components on the saves object: the first six are the slot names
        // and the last six are the slot times, in slot order.
        Text[] texts = new Text[12];
        for (int i = 0; i < texts.Length; i++)
        {
            texts[i] = saves.gameObject.AddComponent<Text>();
        }
        (saves.name1, saves.name2, saves.name3, saves.name4, saves.name5, saves.name6) = (texts[0], texts[1], texts[2], texts[3], texts[4], texts[5]);
        (saves.time1, saves.time2, saves.time3, saves.time4, saves.time5, saves.time6) = (texts[6], texts[7], texts[8], texts[9], texts[10], texts[11]);
        // These are the text, time and colour that a slot shows while it holds no save.
        saves.textForEmpty = "Empty";
        saves.timeForEmpty = "--:--";
        saves.emptyColor = new Color(0.5f, 0.5f, 0.5f);
        saves.selectedColor = new Color(1, 0.8f, 0);
        saves.unselectedColor = new Color(1, 1, 1);

        new GameObject().AddComponent<GameManager>();
        new GameObject().AddComponent<AnimationManager>().character = character;
        new GameObject().AddComponent<WaveFormTest>().audio = audio;
    }

    public static void Main()
    {
        BuildScene();
        // This first frame runs every Start. All the fields above are already assigned, even
        // though each Awake ran before they were.
        Engine.Frame();
        // Collects the sorting orders of a transform and then of its descendants, depth first. For
        // example, orders 5, 0 and 0 on character, child and grandchild give " 5 0 0".
        string Orders(Transform transform)
        {
            string orders = " " + transform.GetComponent<Renderer>().sortingOrder;
            foreach (Transform child in transform)
            {
                orders += Orders(child);
            }
            return orders;
        }
        Console.WriteLine("sorting order of the character's renderers:" + Orders(AnimationManager.instance.character.transform));
        Show();

        string line;
        // Ends on end of input or on "quit". Engine.Quit then sends OnDisable and OnDestroy.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try
            {
                Run(line.Trim());
            }
            catch (Exception e)     //as Unity's console, an exception in a button's script is logged and the app goes on
            {
                Debug.Log(e.GetType().Name + ": " + e.Message);
            }
            // Each command takes one frame of 1/64 s, so Update and any due Invoke calls run
            // before the screen is printed.
            Engine.Frame();
            Show();
        }
        Engine.Quit();
    }

    private static void Run(string line)
    {
        VoiceChanger voice = VoiceChanger.instance;
        SavesManager saves = SavesManager.instance;
        GameManager game = GameManager.instance;
        // Keys are matched against the whole trimmed line, so "record now" is not a button and
        // falls through to the other cases.
        Dictionary<string, Action> buttons = new Dictionary<string, Action>
        {
            ["record"] = voice.StartRecording, ["normal"] = voice.PlayNormal, ["reverse"] = voice.PlayReverse,
            ["echo"] = voice.PlayEcho, ["reverb"] = voice.PlayReverb, ["alien"] = voice.PlayAlien, ["kid"] = voice.PlayKid,
            ["squirrel"] = voice.PlaySquirrel, ["robot"] = voice.PlayRobot, ["demon"] = voice.PlayDemon, ["srobot"] = voice.PlaySRobot,
            ["waveform"] = WaveFormTest.instance.WaveForm, ["unfocus"] = () => Engine.Focus(false),
        };
        // The line is split at the first space only, so "save my take" gives the command "save"
        // and the argument "my take".
        string[] words = line.Split(' ', 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        if (buttons.TryGetValue(line, out Action button))
        {
            button();
        }
        else if (line == "stop")
        {
            if (voice.stopRecord.interactable)  //a button that is not interactable takes no click
            {
                game.StopTalk();
            }
        }
        else if (words[0] == "save" && argument != "")
        {
            game.nameForSave = argument;
            // The time is formatted as day.month.year hours:minutes, taken from the local clock.
            game.stime = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            // A false result means no slot was free. The flag makes the next delete save the
            // recording into the freed slot.
            if (!saves.SaveRecording(game.nameForSave, game.stime, voice.audio.clip))
            {
                saves.saveAfterDelete = true;
                Console.WriteLine("All six slots are full: the next slot deleted is saved over.");
            }
            saves.checkForSaved();
        }
        else if (words[0] == "delete" && argument != "")
        {
            saves.deleteSave(argument);
        }
        else if (words[0] == "load" && argument != "")
        {
            // A result of 0 means the slot holds no save, and the clip is left as it was.
            if (saves.LoadRecording(argument) == 0)
            {
                Console.WriteLine(argument + " is empty.");
            }
        }
        else if (words[0] == "wait" && float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            // Starts at one frame, since the frame after Run adds the last one. For example, "wait
            // 1" runs 63 frames here plus that one, which makes 64 frames, or one second.
            for (float t = Engine.FrameTime; t < seconds; t += Engine.FrameTime)
            {
                Engine.Frame();
            }
        }
        else
        {
            Console.WriteLine("Unknown command: " + line + ". Commands: record, stop, normal, reverse, echo, reverb, alien, kid, squirrel, robot, demon, srobot, save NAME, delete SaveN, load SaveN, waveform, wait SECONDS, unfocus, quit.");
        }
    }

    /// <summary>
    /// Prints the screen.
    /// </summary>
    private static void Show()
    {
        VoiceChanger voice = VoiceChanger.instance;
        SavesManager saves = SavesManager.instance;
        AudioSource audio = voice.audio;
        GameObject character = AnimationManager.instance.character;
        Console.WriteLine($"  timer {voice.timer.text} | stop button {(voice.stopRecord.interactable ? "on" : "off")} | character {(character.activeSelf ? "shown" : "hidden")}, scale {character.transform.localScale} | circles {voice.circles.GetComponent<RectTransform>().sizeDelta} {voice.circles2.GetComponent<RectTransform>().sizeDelta}");
        Console.WriteLine(audio.clip == null ? "  no clip" : $"  clip {audio.clip.name}, {audio.clip.length} s | {(audio.isPlaying ? "playing" : "stopped")}, {audio.outputAudioMixerGroup.name}, pitch {audio.pitch}");
        Text[] names = { saves.name1, saves.name2, saves.name3, saves.name4, saves.name5, saves.name6 };
        Text[] times = { saves.time1, saves.time2, saves.time3, saves.time4, saves.time5, saves.time6 };
        // All six slots print on one line, followed by a single line break.
        for (int i = 0; i < 6; i++)
        {
            Console.Write($"  Save{i + 1}: {names[i].text} {times[i].text}");
        }
        Console.WriteLine();
    }
}
