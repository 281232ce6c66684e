using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game scene that the host builds, run in this process on a bundled song's short chart: 28 notes
// every 0.35 s from 1 s on the song clock, lanes in turn, a 0.5 s hold on the tenth. A note is in the
// hit band from 0.11 s to 0.37 s after its time.
public class GameSceneTests
{
    /// <summary>
    /// These are the five lane keys; because the chart takes the lanes in turn, note i belongs to
    /// Lanes[i % 5].
    /// </summary>
    static readonly string[] Lanes = { "17805", "19907", "19909", "19911", "19929" };
    /// <summary>
    /// This field holds the Musica of the scene that Play built most recently.
    /// </summary>
    static Musica music;

    // What the song menu's play button and the difficulty menu save (song, bundled kind 19004, lanes),
    // then the scene.
    internal static void Play(string lanes = "18944", bool newPlayer = true)
    {
        // Passing false keeps the current data folder, so options saved before the call, or in an
        // earlier scene, are read by the new scene.
        if (newPlayer)
            Game.UseDataFolder(Game.NewDataFolder());
        SaveData.SetInt("20179", 2516);
        SaveData.SetInt("17520", 19004);
        SaveData.SetString("17712", lanes);
        Engine.Output = TextWriter.Null;
        Engine.SceneBuilder = Scenes.Build;
        Engine.LoadScene(Scenes.GameScene);
        music = GameObject.Find("controller").GetComponent<Musica>();
    }

    internal static void UntilClock(float time)
    {
        // The loop stops after 900 frames so that a clock that never reaches the time cannot hang
        // the test.
        for (int i = 0; i < 900 && !(music.GetDisplayTime() >= time); i++)
            Engine.Frame();
    }

    static void Key(string name)
    {
        // Press and release happen in separate frames, so the scene sees one key going down and
        // then one going up.
        Input.PressKey(name);
        Engine.Frame();
        Input.ReleaseKey(name);
        Engine.Frame();
    }

    // Presses each note's lane (by key, or by a touch on the lane) in the middle of its hit band.
    internal static void HitNotes(int from, int to, bool touch = false)
    {
        for (int i = from; i < to; i++)
        {
            // The wait ends in the first frame at or after 1.22 + 0.35i, about 0.22 s after note
            // i's time of 1 + 0.35i. The press lands one frame later, near the middle of the
            // 0.11–0.37 band. For example, note 3 is at 2.05 and the wait runs to 2.27.
            UntilClock(1.22f + 0.35f * i);
            if (!touch)
                Key(Lanes[i % 5]);
            else
            {
                // The touch x is 240 + 200 × lane, so lane 0 is at 240 and lane 4 is at 1040, all
                // at y 210.
                Vector2 at = new Vector2(240f + 200f * (i % 5), 210f);
                Input.SetTouch(0, at, TouchPhase.Began);
                Engine.Frame();
                Input.SetTouch(0, at, TouchPhase.Ended);
                Engine.Frame();
            }
        }
    }

    // An object by name, active or not.
    static GameObject Any(string name)
    {
        return Engine.Objects.First(o => o.name == name);
    }

    static void Tap(string name)
    {
        // The tap is at the centre of the button's screen rect. It is held for 0.1 s, and the
        // scene gets 0.3 s after the release to respond.
        Vector2 at = GameObject.Find(name).GetComponent<GUITexture>().GetScreenRect().center;
        Input.SetTouch(0, at, TouchPhase.Began);
        Engine.RunFor(0.1f);
        Input.SetTouch(0, at, TouchPhase.Ended);
        Engine.RunFor(0.3f);
    }

    static void Click(string name)
    {
        GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
        Engine.RunFor(0.3f);
    }

    static string Shown(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    // The life meter, as the track marker's depth shows it.
    static float Life()
    {
        // This undoes z = −10.65 + 0.0575 × life; for example, a life of 30 gives z = −8.925.
        // Rounding absorbs float error.
        return Mathf.Round((GameObject.Find("NSsevlongUmbraGO").transform.localPosition.z + 10.65f) / 0.0575f);
    }

    [Fact]
    public void SetupTakesLanesTiltOffsetAndLanguageFromTheSavedOptions()
    {
        Game.UseDataFolder(Game.NewDataFolder());
        // The offset saved under 20336 is what recordTX shows: 3 here, and 1 after the sync
        // buttons in the pause test.
        SaveData.SetInt("20373", 2);
        SaveData.SetInt("20336", 3);
        PlayerPrefs.SetString("16874", "16666");
        Play("18946", false);
        Engine.RunFor(0.1f);

        Assert.Equal(50f, GameObject.Find("fret5").transform.localPosition.x);
        Assert.Equal(8.125f, GameObject.Find("fret4").transform.localPosition.x);
        Assert.Equal(string.Empty, Any("20079").GetComponent<GUIText>().text);
        Assert.Equal("3", GameObject.Find("recordTX").GetComponent<GUIText>().text);
        Assert.Equal("20743", Any("21414").GetComponent<Text>().text);
    }

    [Fact]
    public void TheBundledChartLoadsAndTheSongClockRunsFromTheCountdownsEnd()
    {
        Play();
        Engine.RunFor(0.2f);
        Chart chart = GameObject.Find("controller").GetComponent<Chart>();

        Assert.Equal(28, chart.GetRowCount());
        // Row 9 is the tenth note, and its column 1 holds its 0.5 s hold.
        Assert.Equal(0.5f, chart.GetValue(9, 1));
        Assert.Equal(4f, chart.GetValue(9, 2));
        // After 0.2 s the countdown is still running and the clock has not started; 4.5 s later it
        // has just passed zero.
        Assert.Equal(0f, music.GetDisplayTime());
        Engine.RunFor(4.5f);
        Assert.InRange(music.GetDisplayTime(), 0.5f, 1.2f);
    }

    [Fact]
    public void ACountdownOfThreeTwoOneThenNotesFromThePoolMoveTowardTheFrets()
    {
        Play();
        Text countdown = GameObject.Find("regressiva").GetComponent<Text>();
        List<string> shown = new List<string>();
        for (int i = 0; i < 240; i++)
        {
            Engine.Frame();
            // Only changes of the text are recorded, so the list is the sequence of shown values.
            if (shown.LastOrDefault() != countdown.text)
                shown.Add(countdown.text);
        }
        UntilClock(0.5f);
        Transform pool = GameObject.Find("20136").transform;
        float before = pool.Find("20151" + 2).position.z;
        Engine.RunFor(0.2f);

        Assert.Equal(new[] { string.Empty, "3", "2", "1", string.Empty }, shown);
        Assert.InRange(before - pool.Find("20151" + 2).position.z, 3f, 5f);
    }

    [Fact]
    public void LaneKeysOnTheNotesRaiseStreakScoreAndTheMultiplierEveryTenHits()
    {
        Play();
        HitNotes(0, 10);
        Engine.RunFor(0.1f);

        Assert.Equal("1777110", Shown("combo"));
        Assert.Equal("200952", Shown("multiplicador"));
        Assert.Equal("50", Shown("pontos"));
        UntilClock(4.9f);
        // By 4.9 the eleventh note, at 4.5, has left its band without a press, and both texts
        // change.
        Assert.Equal("177710", Shown("combo"));
        Assert.Equal("20095", Shown("multiplicador"));
    }

    [Fact]
    public void AKeyBeforeTheHitBandIsAnEmptyPressAndOneInsideItAHit()
    {
        Play();
        UntilClock(0.9f);
        Key("17805");
        Engine.RunFor(0.1f);
        // A press at 0.9 comes before the first note's band of 1.11–1.37, so it counts as empty:
        // life drops by two from 31, and no streak is shown.
        Assert.Equal(29f, Life());
        Assert.Equal(string.Empty, Shown("combo"));

        UntilClock(1.22f);
        Key("17805");
        Engine.RunFor(0.1f);
        Assert.Equal("177711", Shown("combo"));
        // A hit inside the band brings life up by one, from 29 to 30.
        Assert.Equal(30f, Life());
    }

    [Fact]
    public void LifeFallsTwoAPressWithoutNoteAndAtZeroTheFailScreenOffersRestartAndQuit()
    {
        Play();
        UntilClock(0.1f);
        // Four rounds of all five lanes make twenty empty presses. At two each, that is enough to
        // take 31 down to zero.
        for (int round = 0; round < 4; round++)
        {
            foreach (string lane in Lanes)
                Input.PressKey(lane);
            Engine.Frame();
            foreach (string lane in Lanes)
                Input.ReleaseKey(lane);
            Engine.RunFor(0.1f);
        }
        Assert.True(GameObject.Find("21463").GetComponent<GUIText>().enabled);
        Assert.Equal(0f, GameObject.Find("21464").transform.localPosition.x);
        float stopped = music.GetDisplayTime();
        Engine.RunFor(3f);
        // After the fail, the clock stays where it stopped.
        Assert.Equal(stopped, music.GetDisplayTime());

        Tap("20209");
        // Restart sets life back to its starting 31.
        Assert.Equal(31f, Life());
        UntilClock(0.5f);
        Assert.False(Any("pauseControlGO").activeSelf);

        Key("17805");
        Engine.RunFor(0.5f);
        Assert.Equal(29f, Life());
    }

    [Fact]
    public void ThePauseButtonStopsTheClockResumeGoesOnAndTheSyncButtonsChangeTheOffsetThatOkSaves()
    {
        Play();
        UntilClock(1.2f);
        Click("gotoVideoPanel");
        float paused = music.GetDisplayTime();
        Engine.RunFor(0.5f);
        Assert.Equal(paused, music.GetDisplayTime());
        Assert.Equal(0f, GameObject.Find("21464").transform.localPosition.x);

        Tap("20164");
        Engine.RunFor(3.5f);
        // After the resume, the clock moves on again, but by less than the whole 3.5 s that
        // passed.
        Assert.InRange(music.GetDisplayTime(), paused + 0.1f, paused + 1.5f);

        Engine.Pause(true);
        Engine.Pause(false);
        Tap("gotoConfig");
        Engine.RunFor(0.5f);
        Tap("mais");
        Tap("19921");
        Tap("19885");
        // From a new player's offset, "mais" raises it by one step. After the other two taps,
        // 20336 holds 1, and 20373 holds 2.
        Assert.Equal("1", GameObject.Find("ValorInicial").GetComponent<GUIText>().text);
        Assert.Equal(1, SaveData.GetInt("20336"));
        Assert.Equal(2, SaveData.GetInt("20373"));

        // The scene is built again on the same data folder, and it shows the saved offset.
        Play(newPlayer: false);
        Engine.RunFor(0.1f);
        Assert.Equal("1", GameObject.Find("recordTX").GetComponent<GUIText>().text);
    }

    [Fact]
    public void APlayedSongEndsOnTheResultsKeepsTheBestAndAnAdRevives()
    {
        Play();
        HitNotes(0, 28, true);
        // The last note is at 1 + 0.35 × 27 = 10.45, so at 11 every note has passed. The results
        // screen then gets 5.6 s.
        UntilClock(11f);
        Engine.RunFor(5.6f);

        Assert.Equal("270", Shown("21260"));
        Assert.Equal("28", Shown("21255"));
        Assert.Equal("100", Shown("21279"));
        Assert.Equal("28", Shown("21480"));
        Assert.Equal("0", Shown("21502"));
        Assert.Equal("196723", Shown("19512"));
        // The best is kept under a key made of 17664, the song 2516 and the lanes 18944.
        Assert.Equal(270, SaveData.GetInt("17664251618944"));
        Assert.Equal(270, ErrorLogger.GetInt("17664251618944"));

        Click("myCanvasBaixo");
        Assert.Equal(5, SaveData.GetInt("16802"));
        Click("gotoConfig");
        Engine.RunFor(0.7f);
        Assert.False(GameObject.Find("finalScreenGO")?.activeSelf ?? false);
        // After the reward, gotoConfig takes the scene back to a new countdown, which starts at
        // "3".
        Assert.Equal("3", Shown("regressiva"));
    }

    [Fact]
    public void TheBestIsRaisedOnlyByTheCappedScore()
    {
        Play();
        Engine.RunFor(0.1f);
        GameController game = GameObject.Find("controller").GetComponent<GameController>();
        // With songTime set to 100 and notesHit set to 30, a submitted 120 is capped to 100 before
        // it is compared with the saved best.
        typeof(GameController).GetField("songTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, 100f);
        typeof(GameController).GetField("notesHit", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, 30);
        MethodInfo submit = typeof(GameController).GetMethod("SubmitScore", BindingFlags.NonPublic | BindingFlags.Instance);

        SaveData.SetInt("17664251618944", 110);
        submit.Invoke(game, new object[] { 120, 2516, "18944" });
        // A saved best of 110 is more than the capped 100, so it stays.
        Assert.Equal(110, SaveData.GetInt("17664251618944"));

        SaveData.SetInt("17664251618944", 90);
        submit.Invoke(game, new object[] { 120, 2516, "18944" });
        // A saved best of 90 is raised only to the capped 100, not to 120.
        Assert.Equal(100, SaveData.GetInt("17664251618944"));
    }
}
