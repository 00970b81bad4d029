using System;
using System.IO;
using System.Linq;
using System.Reflection;
using NAudio.Wave;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the voice changer, through the scene that the start builds and the stand-in's frame loop.
/// </summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// A new folder for each test means the WAV files and PlayerPrefs.json of one test are never
    /// seen by another.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("voicechanger").FullName;
    private readonly VoiceChanger voice;
    private SavesManager saves;

    /// <summary>
    /// The microphone's input: samples of alternating sign, whose level is one step higher each second.
    /// </summary>
    private static float Input(int i) => (i % 2 == 0 ? 0.01f : -0.01f) * (1 + i / 44100);

    public JobTests()
    {
        string wav = Path.Combine(folder, "voice.wav");
        using (WaveFileWriter writer = new WaveFileWriter(wav, WaveFormat.CreateIeeeFloatWaveFormat(44100, 1)))
        {
            // These are 4 × 44100 samples, four seconds at 44100 Hz. Because i / 44100 is integer
            // division, the level is 0.01 in the first second and 0.02 in the second.
            writer.WriteSamples(Enumerable.Range(0, 4 * 44100).Select(Input).ToArray(), 0, 4 * 44100);
        }
        Environment.SetEnvironmentVariable("MICROPHONE_WAV", wav);
        // PlayerPrefs reloads whenever this path changes, so prefs set in one test do not carry
        // into the next.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        Program.BuildScene();
        Engine.Frame();
        voice = VoiceChanger.instance;
        saves = SavesManager.instance;
    }

    public void Dispose()
    {
        Engine.Clear();
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Runs ceil(seconds × 64) frames: Frames(2) runs 128 and Frames(0.5) runs 32. Sums of 1/64 are
    /// exact in float, so the count does not drift.
    /// </summary>
    private static void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += Engine.FrameTime)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Stops through GameManager, as the stop button does, so the button is also made
    /// non-interactable.
    /// </summary>
    private void Record(float seconds)
    {
        voice.StartRecording();
        Frames(seconds);
        GameManager.instance.StopTalk();
    }

    private static float[] Samples(AudioClip clip)
    {
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        return samples;
    }

    /// <summary>
    /// The tolerance covers the 16-bit rounding that SavWav applies, one step being 1/32768 ≈
    /// 3.05e-5.
    /// </summary>
    private static void AssertSameTo16Bits(float[] expected, float[] actual)
    {
        Assert.Equal(expected.Length, actual.Length);
        Assert.True(expected.Zip(actual).All(pair => Math.Abs(pair.First - pair.Second) < 1e-4f));
    }

    [Fact]
    public void RecordCountsTheSecondsFollowsTheLevelAndKeepsAllTheTimeRecorded()
    {
        voice.StartRecording();
        Frames(0.5f);
        Assert.False(voice.stopRecord.interactable);
        // After 32 frames the stop button is expected to be still off and the scale still at its
        // minimum.
        Assert.Equal(1f, voice.character.transform.localScale.x);    //too early for the character's window

        Frames(2);
        Assert.Equal("0:02", voice.timer.text);
        Assert.True(voice.stopRecord.interactable);
        // After 160 frames, 2.5 s in all, the expected scale is 1 + 0.02² × 250 = 1.1, built from
        // the second-second level 0.02.
        Assert.Equal(1 + 0.02f * 0.02f * 250, voice.character.transform.localScale.x, 4);   //the character's window lies in the second second

        GameManager.instance.StopTalk();
        Assert.False(voice.stopRecord.interactable);
        // The clip must hold exactly the 2.5 s recorded, which is 110250 samples equal to Input,
        // with nothing after it.
        Assert.Equal(Enumerable.Range(0, 2 * 44100 + 44100 / 2).Select(Input), Samples(voice.audio.clip));
    }

    [Fact]
    public void RecordingStopsPast30SecondsOnFocusLossAndOnQuitButNotWhenIdle()
    {
        voice.StartRecording();
        Frames(31);
        // The recording is expected to have stopped on its own one frame past 30 s, with the
        // squares back at their start size.
        Assert.Equal(30 + Engine.FrameTime, voice.audio.clip.length, 4);
        Assert.Equal(300, voice.circles.GetComponent<RectTransform>().sizeDelta.x);
        Assert.Equal(400, voice.circles2.GetComponent<RectTransform>().sizeDelta.x);

        AudioClip clip = voice.audio.clip;
        voice.StopRecording();
        // Stopping when nothing records must leave the clip object untouched.
        Assert.Same(clip, voice.audio.clip);

        voice.StartRecording();
        Frames(1.5f);
        // Losing focus after 1.5 s, or quitting after 2.5 s, must end the recording and keep
        // exactly the time recorded.
        Engine.Focus(false);
        Assert.Equal(1.5f, voice.audio.clip.length);

        voice.StartRecording();
        Frames(2.5f);
        Engine.Quit();
        Assert.Equal(2.5f, voice.audio.clip.length);
    }

    [Fact]
    public void PlayNormalPlaysThroughMasterAndStopsWhenPressedAgain()
    {
        Record(2);
        voice.PlayNormal();
        Assert.True(voice.audio.isPlaying);
        Assert.Same(voice.master, voice.audio.outputAudioMixerGroup);

        voice.PlayNormal();
        Assert.False(voice.audio.isPlaying);
    }

    [Fact]
    public void PlayReversePlaysFromTheEndAndTheNextEffectPlaysForwardAgain()
    {
        Record(2);
        voice.PlayReverse();
        // Reverse is expected to start at the last sample, index 2 × 44100 − 1 = 88199, with pitch
        // −1, and the next effect to go back to sample 0 and pitch 1.
        Assert.Equal((2 * 44100 - 1, -1f, true), (voice.audio.timeSamples, voice.audio.pitch, voice.audio.isPlaying));
        voice.PlayReverse();
        Assert.False(voice.audio.isPlaying);
        voice.PlayReverse();
        Assert.True(voice.audio.isPlaying);

        voice.PlayEcho();
        Assert.Equal((0, 1f, true), (voice.audio.timeSamples, voice.audio.pitch, voice.audio.isPlaying));
        Assert.Same(voice.echo, voice.audio.outputAudioMixerGroup);
    }

    [Theory]
    [InlineData("PlayEcho", "echo")]
    [InlineData("PlayReverb", "reverb")]
    [InlineData("PlayAlien", "alien")]
    [InlineData("PlayKid", "kid")]
    [InlineData("PlaySquirrel", "squirrel")]
    [InlineData("PlayRobot", "robot")]
    [InlineData("PlayDemon", "demon")]
    [InlineData("PlaySRobot", "srobot")]
    public void EachEffectPlaysThroughItsOwnGroupAndStopsWhenPressedAgain(string play, string group)
    {
        Assert.True(voice.alien.audioMixer.GetFloat("AlienEffect", out float alien));
        Assert.Equal(0.1f, alien);

        Record(2);
        // Binds the public method of that name, so one theory presses each of the eight buttons.
        // GetField then reads the VoiceChanger field named by the group.
        Action press = (Action)Delegate.CreateDelegate(typeof(Action), voice, play);
        press();
        Assert.Same(typeof(VoiceChanger).GetField(group).GetValue(voice), voice.audio.outputAudioMixerGroup);
        Assert.True(voice.audio.isPlaying);
        press();
        Assert.False(voice.audio.isPlaying);
        press();
        Assert.True(voice.audio.isPlaying);
    }

    [Fact]
    public void TheCharacterIsHiddenWhilePlayingAndShownWhenTheClipHasPlayedOut()
    {
        Record(1);
        voice.PlayNormal();
        // One frame is enough for AnimationManager.Update to see the source playing.
        Engine.Frame();
        Assert.False(voice.character.activeSelf);
        Assert.True(AnimationManager.instance.played);

        Frames(1);
        Assert.True(voice.character.activeSelf);
        Assert.False(AnimationManager.instance.played);
    }

    [Fact]
    public void SlotsShowTheSavedNameAndTimeAndTheEmptyTextElsewhereAtStart()
    {
        // These prefs are only in memory, which is enough because the path stays the same. The
        // rebuilt scene's SavesManager must show them from its Start.
        PlayerPrefs.SetInt("Save2", 1);
        PlayerPrefs.SetString("Save2Name", "second");
        PlayerPrefs.SetString("Save2Time", "10:00");
        Program.BuildScene();
        Engine.Frame();

        saves = SavesManager.instance;
        Assert.Equal(("second", "10:00"), (saves.name2.text, saves.time2.text));
        Assert.Equal(saves.unselectedColor, saves.name2.color);
        Assert.Equal(saves.unselectedColor, saves.time2.color);
        Assert.All(new[] { saves.name1, saves.name3, saves.name4, saves.name5, saves.name6 }, text => Assert.Equal((saves.textForEmpty, saves.emptyColor), (text.text, text.color)));
        Assert.All(new[] { saves.time1, saves.time3, saves.time4, saves.time5, saves.time6 }, text => Assert.Equal((saves.timeForEmpty, saves.emptyColor), (text.text, text.color)));
    }

    [Fact]
    public void SaveGoesIntoTheFirstFreeOfSixSlotsAsAWavFile()
    {
        Record(1);
        float[] first = Samples(voice.audio.clip);
        Assert.True(saves.SaveRecording("first", "10:00", voice.audio.clip));
        Record(2);
        Assert.True(saves.SaveRecording("second", "10:01", voice.audio.clip));
        Engine.Frame();

        Assert.Equal(("first", "second"), (PlayerPrefs.GetString("Save1Name"), PlayerPrefs.GetString("Save2Name")));
        using (WaveFileReader reader = new WaveFileReader(Path.Combine(folder, "Save1.wav")))
        {
            float[] saved = new float[reader.SampleCount];
            reader.ToSampleProvider().Read(saved, 0, saved.Length);
            AssertSameTo16Bits(first, saved);
        }

        // The first two saves took slots 1 and 2, so this fills slots 3 to 6, and a seventh save
        // must report that none is free.
        for (int slot = 3; slot <= 6; slot++)
        {
            Assert.True(saves.SaveRecording("more", "10:02", voice.audio.clip));
        }
        Assert.False(saves.SaveRecording("seventh", "10:03", voice.audio.clip));
    }

    [Fact]
    public void LoadMakesTheSlotsWavTheClipAndAnEmptySlotLeavesIt()
    {
        Record(1);
        float[] saved = Samples(voice.audio.clip);
        saves.SaveRecording("first", "10:00", voice.audio.clip);
        Record(2);

        // The filled slot's number comes back, along with its clip. The empty Save2 gives 0 and
        // keeps the loaded clip.
        Assert.Equal(1, saves.LoadRecording("Save1"));
        AssertSameTo16Bits(saved, Samples(voice.audio.clip));

        AudioClip loaded = voice.audio.clip;
        Assert.Equal(0, saves.LoadRecording("Save2"));
        Assert.Same(loaded, voice.audio.clip);
    }

    [Fact]
    public void DeleteEmptiesTheSlotOrSavesTheRecordingIntoIt()
    {
        Record(1);
        for (int slot = 1; slot <= 6; slot++)
        {
            saves.SaveRecording("old", "10:00", voice.audio.clip);
        }
        Record(2);
        // With the flag set, deleting Save4 must save the current two-second recording there under
        // the name and time from SetDefault, and then clear the flag.
        saves.saveAfterDelete = true;
        GameManager.instance.SetDefault("new", "10:01");
        saves.deleteSave("Save4");
        Assert.False(saves.saveAfterDelete);
        Assert.Equal(("new", "10:01"), (saves.name4.text, saves.time4.text));
        using (WaveFileReader reader = new WaveFileReader(Path.Combine(folder, "Save4.wav")))
        {
            Assert.Equal(2 * 44100, reader.SampleCount);
        }

        // Without the flag, a delete must leave the empty texts and colours and remove the WAV
        // file.
        saves.deleteSave("Save1");
        Assert.Equal((saves.textForEmpty, saves.emptyColor), (saves.name1.text, saves.name1.color));
        Assert.Equal((saves.timeForEmpty, saves.emptyColor), (saves.time1.text, saves.time1.color));
        Assert.False(File.Exists(Path.Combine(folder, "Save1.wav")));
    }

    [Fact]
    public void WaveformHasSixtyMeansASecondAndIsTheSameOnTheNextCall()
    {
        Record(2);
        FieldInfo waveForm = typeof(WaveFormTest).GetField("waveForm", BindingFlags.Instance | BindingFlags.NonPublic);
        WaveFormTest.instance.WaveForm();
        float[] first = (float[])waveForm.GetValue(WaveFormTest.instance);

        float[] samples = Samples(voice.audio.clip);
        // Two seconds at 60 values a second give 120. Each value is the mean absolute level of
        // 44100 / 60 = 735 samples.
        Assert.Equal(120, first.Length);
        for (int i = 0; i < first.Length; i++)
        {
            Assert.Equal(samples.Skip(i * 735).Take(735).Average(Math.Abs), first[i], 1e-6);
        }

        WaveFormTest.instance.WaveForm();
        Assert.Equal(first, (float[])waveForm.GetValue(WaveFormTest.instance));
    }

    [Fact]
    public void SortingOrderReachesTheRenderersOfTheObjectAndAllItsChildren()
    {
        Transform character = voice.character.transform;
        // Transform enumerates its children, and Single checks that each level has exactly one.
        Transform child = character.Cast<Transform>().Single();
        Transform grandchild = child.Cast<Transform>().Single();
        int order = voice.character.GetComponent<SortingOrder>().sortingOrder;
        Assert.All(new[] { character, child, grandchild }, transform => Assert.Equal(order, transform.GetComponent<Renderer>().sortingOrder));
    }
}
