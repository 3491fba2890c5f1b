/*
 * Plays stages end to end against a local server that serves a generated MIDI file, a silent WAV
 * and a content list with two tracks. Tests load the main scene, start a stage, step frames while
 * touching the screen at chosen song times, then check the score texts and the UserData saved to
 * PlayerPrefs. A few tests build a map or a visual component directly instead. The played field
 * tracks simulated song time, so TapAt calls must come in rising time order after the player
 * starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using NAudio.Midi;
using NAudio.Wave;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameplayTests : EngineTest
{
    const float Dt = 0.02f;
    /// <summary>
    /// The note times are in seconds, and the expected taps in the full-stage test land on these
    /// same times.
    /// </summary>
    static readonly float[] notes = { 1f, 1.5f, 2f, 2.5f, 3f, 3.5f, 4f, 4.5f };
    readonly TestServer server = new TestServer();
    /// <summary>
    /// Song time elapsed since the player started, advanced only by TapAt.
    /// </summary>
    float played;

    public GameplayTests()
    {
        string url = server.url;
        // The network is reported as reachable, so code that checks reachability goes on to fetch
        // content.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        // 480 ticks per quarter at 500000 µs per quarter is 960 ticks per second. So 1.5 s becomes
        // tick 1440, and each note lasts 120 ticks (0.125 s).
        var midi = new MidiEventCollection(0, 480);
        midi.AddEvent(new TempoEvent(500000, 0), 0);
        foreach (float t in notes)
        {
            var on = new NAudio.Midi.NoteOnEvent((long)(t * 960), 1, 60, 100, 120);
            midi.AddEvent(on, 0);
            midi.AddEvent(on.OffEvent, 0);
        }
        // NAudio expects PrepareForExport before Export, which sorts the events and closes the
        // track.
        midi.PrepareForExport();
        string path = Path.Combine(dataPath, "made.mid");
        NAudio.Midi.MidiFile.Export(path, midi);
        server.Add("song.mid", File.ReadAllBytes(path));
        // 8000 Hz, 16-bit mono is 16000 bytes a second, so 16000 * 8 bytes is 8 seconds of
        // silence, longer than the last note at 4.5 s.
        using (var wav = new WaveFileWriter(path = Path.Combine(dataPath, "made.wav"), new WaveFormat(8000, 16, 1)))
        {
            wav.Write(new byte[16000 * 8], 0, 16000 * 8);
        }
        server.Add("song.wav", File.ReadAllBytes(path));
        // Both tracks, with ids s0 and s1 and indexes 1 and 2, point at the same MIDI and WAV.
        server.Add("content.json", Encoding.UTF8.GetBytes(JsonUtility.ToJson(new GameContentData
        {
            tracks = new[] { "One", "Two" }.Select((n, i) => new Track { id = "s" + i, index = i + 1, name = n, urlMidi = url + "song.mid", urlAudio = url + "song.wav" }).ToList()
        })));
    }

    public override void Dispose()
    {
        server.Dispose();
        // The pause flag is static, so it is cleared here to keep one test's pause from reaching
        // the next.
        TouchPanelEventScript.isPause = false;
        base.Dispose();
    }

    /// <summary>
    /// The 5 ms real sleep per check gives the server and downloads wall-clock time while frames
    /// run in simulated time, for up to 15 simulated seconds (750 frames).
    /// </summary>
    static bool Until(Func<bool> condition) => RunUntil(() => { Thread.Sleep(5); return condition(); }, 15f, Dt);

    static string TextOf(string name) => Scenes.Find(name).GetComponent<UnityEngine.UI.Text>().text;

    void StartScene()
    {
        Scenes.contentUrl = server.url + "content.json";
        Scenes.Register();
        SceneManager.LoadScene(1);
        // The scene is ready once the second card exists and the list has stopped scrolling;
        // clicks before then could land mid-animation.
        Assert.True(Until(() => Scenes.Find("Stage1") != null && !StageListView.instance.uiListView.isChanging));
    }

    void PlayStage()
    {
        Scenes.Find("Stage0").GetComponent<StageViewSnap>().Click();
        Assert.True(Until(() => GameUIManager.GameStatus == GameStatus.PLAY));
        played = 0;
    }

    /// <summary>
    /// Frames run until played is within one frame of the target, then one touch is processed over
    /// two frames. From 0.92, TapAt(1f) steps to 0.98, touches there, and leaves played at 1.02.
    /// </summary>
    void TapAt(float time, float y = 960)
    {
        for (; played < time - Dt; played += Dt)
        {
            Engine.Frame(Dt);
        }
        // x = 540 and the default y = 960 put the touch mid-screen.
        Input.Touch(new Vector3(540, y));
        Engine.RunFrames(2, Dt);
        played += 2 * Dt;
    }

    [Fact]
    public void StagePlayedByTapsAtItsNotesIsSavedWithTheNextStageUnlocked()
    {
        StartScene();
        PlayStage();
        Assert.Equal(1, GameUIManager.UserData.totalStart);
        foreach (float t in notes)
        {
            TapAt(t);
        }
        Assert.True(RunUntil(() => GameUIManager.GameStatus == GameStatus.GAMEOVER, 3f, Dt));

        // Tapping on all eight notes earns PERFECT and a score of 8. The saved stage shows 100
        // process, 100 perfect, rank 3, best 8, and one play that passed.
        Assert.Equal("PERFECT", TextOf("PerfectToast"));
        Assert.Equal("8", TextOf("Score"));
        var saved = JsonUtility.FromJson<UserData>(PlayerPrefs.GetString("UserData"));
        Assert.Equal(new[] { 100, 100, 3, 8, 1, 1 }, new[] { saved.stages[0].process, saved.stages[0].perfect, saved.stages[0].rank, saved.stages[0].bestScore, (int)saved.stages[0].totalPlay, (int)saved.stages[0].totalPlayPass });
        Assert.Equal(1, saved.stages[1].unlock);
        // A passed stage leaves lives at the maximum and unlocks the next stage.
        Assert.Equal(GameUIManager.GameConfig.lifeMax, saved.currentLife);
        Assert.Equal(3, Resources.FindObjectsOfTypeAll<ObjectMoveEfx>().Count(x => x.name == "StarEfx(Clone)"));
    }

    [Fact]
    public void RunWithoutTapsEndsAtTheFirstTurnAndSpendsALife()
    {
        StartScene();
        PlayStage();
        float start = Time.time;
        Assert.True(RunUntil(() => GameUIManager.GameStatus == GameStatus.GAMEOVER, 3f, Dt));
        // With no taps the run ends between 0.35 s after the first note (1.35 s) and the second
        // note (1.5 s).
        Assert.InRange(Time.time - start, notes[0] + 0.35f, notes[1]);
        var saved = JsonUtility.FromJson<UserData>(PlayerPrefs.GetString("UserData"));
        // A failed run costs one life, leaves rank 0 and the next stage locked, and counts one
        // ended play.
        Assert.Equal(GameUIManager.GameConfig.lifeMax - 1, saved.currentLife);
        Assert.Equal(new[] { 0, 0, 1 }, new[] { saved.stages[0].rank, saved.stages[1].unlock, (int)saved.stages[0].totalPlayEnd });
    }

    [Fact]
    public void TapsAreJudgedByTheirGapAndIgnoredAtTheTopOrWhilePaused()
    {
        StartScene();
        // A gap within 0.1 s of a note scores 3; one within 0.4 s scores 2.
        GameUIManager.GameConfig.pointBonus = new[] { new PointBonus { type = 3, score = 3, range = 0.1f }, new PointBonus { type = 2, score = 2, range = 0.4f } };
        GameUIManager.curTrack = GameUIManager.UserData.tracks[0];
        GameUIManager.curStage = GameUIManager.UserData.stages[0];
        // The states come in pairs, each a plain piece then a turn at the same time. This gives
        // turns at 1 s, 2 s and 4 s without loading content.
        MapRegenaration.instance.Build(new List<PlayerState>
        {
            new PlayerState { atTime = 1f },
            new PlayerState { atTime = 1f, mapType = MapType.LEFTUP },
            new PlayerState { atTime = 2f },
            new PlayerState { atTime = 2f, mapType = MapType.RIGHTUP },
            new PlayerState { atTime = 4f },
            new PlayerState { atTime = 4f, mapType = MapType.UP },
        });
        GameUIManager.instance.gamePlayCanvas.SetActive(true);
        MapRegenaration.instance.player.StartGame();
        played = 0;

        // A touch 50 pixels below the top edge is ignored, and so is one made while paused. The
        // score text therefore stays empty.
        TapAt(0.8f, Screen.height - 50);
        TouchPanelEventScript.isPause = true;
        TapAt(0.9f);
        TouchPanelEventScript.isPause = false;
        Assert.Equal("", TextOf("Score"));
        // This touch lands at about 0.98 s, 0.02 s from the note at 1 s, which scores 3. The next
        // lands near 2.28 s, within 0.4 s of 2 s, which adds 2 for a total of 5.
        TapAt(1f);
        Assert.Equal("3", TextOf("Score"));
        TapAt(2.3f);
        Assert.Equal("5", TextOf("Score"));
        // No touch comes for the turn at 4 s, so the run ends. The stage keeps 50 as its perfect
        // value and 5 as its best score.
        Assert.True(RunUntil(() => GameUIManager.GameStatus == GameStatus.GAMEOVER, 3f, Dt));
        Assert.Equal(new[] { 50, 5 }, new[] { GameUIManager.curStage.perfect, GameUIManager.curStage.bestScore });
    }

    [Fact]
    public void CornerAndJumpPiecesTakeTheirSizeAndSprites()
    {
        MapChild.smallStartSprites = new Sprite();
        MapChild.smallEndSprites = new Sprite();
        MapChild.jumpEndSprites = new Sprite();
        var corner = Make<MapCorner>("Corner");
        corner.bottom = Make<Transform>("Bottom", corner.transform);
        corner.top = Make<Transform>("Top", corner.transform);
        var ends = new[] { Make<SpriteRenderer>("B", corner.bottom), Make<SpriteRenderer>("T", corner.top) };
        ends[1].size = new Vector2(2, 3);
        corner.bottom.localPosition = new Vector3(1, 5, 0);
        // SetSize puts the bottom end at local y = 0, keeping its x, and moves the top end to the
        // size. The top end takes the small-end sprite but keeps its size of (2,3).
        corner.SetSize(4.5f);
        Assert.Equal(new Vector3(1, 0, 0), corner.bottom.localPosition);
        Assert.Equal(4.5f, corner.top.localPosition.y);
        Assert.Same(MapChild.smallEndSprites, ends[1].sprite);
        Assert.Equal(new Vector2(2, 3), ends[1].size);

        var jump = Make<MapJumpBorder>("Jump");
        jump.child = Make<SpriteRenderer>("Child", jump.transform).transform;
        // Sized to the jump distance, the jump's child ends at local y = 2.85 and shows the
        // jump-end sprite.
        jump.SetSize(MidiToGame.jumpDistance);
        Assert.Equal(2.85f, jump.child.localPosition.y);
        Assert.Same(MapChild.jumpEndSprites, jump.child.GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void LatencyHelperStartsThePlayerOnceTheMusicPassesTheLatency()
    {
        StartScene();
        var latency = Scenes.Find("LatencyHelper");
        // The slider's 0.2 s is the latency the player must wait out on the music clock.
        latency.GetComponent<UnityEngine.UI.Slider>().value = 0.2f;
        var music = latency.GetComponent<AudioSource>();
        music.clip = AudioClip.FromWav("made", File.ReadAllBytes(Path.Combine(dataPath, "made.wav")));
        var helper = latency.GetComponent<LatencyHelper>();
        // StartGameAfterMusic is a private instance coroutine, so reflection finds it and
        // StartCoroutine runs it.
        helper.StartCoroutine((System.Collections.IEnumerator)typeof(LatencyHelper).GetMethod("StartGameAfterMusic", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(helper, null));
        Assert.True(Until(() => GameUIManager.GameStatus == GameStatus.PLAY));
        // The player starts once the music passes 0.2 s; the upper bound of 0.3 allows a few
        // frames of delay.
        Assert.InRange(music.time, 0.2f, 0.3f);
    }

    [Fact]
    public void StarEfxReachesItsTargetThenRecyclesAndDropsANaNTarget()
    {
        var efx = Make<TrailRenderer>("Efx").gameObject.AddComponent<Animator>().gameObject.AddComponent<ObjectMoveEfx>();
        efx.star = Make<SpriteRenderer>("Star", efx.transform);
        efx.circle = Make<SpriteRenderer>("Circle", efx.transform);
        efx.zoomClips = new[] { new AnimationClip { name = "Zoom", length = 0.4f } };
        bool done = false;
        // A star run shows the star and hides the circle.
        efx.Run(ObjectMoveType.STAR, Vector3.zero, new Vector3(3, 4, 9), 90, 5, Vector3.up, () => done = true);
        Assert.True(efx.circle.gameObject.activeSelf == false && efx.star.gameObject.activeSelf);
        Assert.True(RunUntil(() => !efx.gameObject.activeSelf, 5f));
        Assert.True(done);
        // The effect ends on the target's x and y with z at 0, fades the star to alpha 0,
        // deactivates itself and invokes the callback.
        Assert.Equal(new Vector3(3, 4, 0), efx.transform.localPosition);
        Assert.Equal(0f, efx.star.color.a);

        done = false;
        efx.gameObject.SetActive(true);
        // A NaN target deactivates the effect at once and never calls the callback.
        efx.Run(ObjectMoveType.CIRCLE, Vector3.zero, new Vector3(float.NaN, 0, 0), 0, 0, Vector3.zero, () => done = true);
        Assert.False(efx.gameObject.activeSelf || done);

        efx.gameObject.SetActive(true);
        // With a clip not named "Zoom", the run still finishes and recycles.
        efx.zoomClips = new[] { new AnimationClip { name = "Idle", length = 0.4f } };
        efx.Run(ObjectMoveType.STAR, Vector3.zero, Vector3.one, 0, 0, Vector3.zero, () => done = true);
        Assert.True(RunUntil(() => done, 5f));
        Assert.False(efx.gameObject.activeSelf);
    }

    [Fact]
    public void StarGroupGivesTheSlotsForACountAndOneStarOtherwise()
    {
        var group = Make<StarGroup>("Stars");
        group.oneStarGroup = new Transform[1];
        group.twoStarGroup = new Transform[2];
        group.threeStarGroup = new Transform[3];
        // A count of 0 falls back to the one-star slots; counts 1 to 3 map to the groups of
        // matching length.
        Assert.Equal(new[] { 1, 1, 2, 3 }, Enumerable.Range(0, 4).Select(i => group.GetStarGroup(i).Length));
    }
}
