/*
 * Exercises the download, file, MIDI and music helpers against a local TestServer and the scene's
 * UI and Audio parts. WWWHelper answers through callbacks with an int code, 1 on success and 401
 * to 408 on the failures tested here. Get and Run wrap its callback and coroutine forms and block
 * with Until until a result arrives. Wav, Clicks and Midi build test audio in memory with NAudio,
 * which the tests feed to the helpers or serve over HTTP. Each test owns its server, which is
 * disposed with the test, and network reachability is reset so a test that cuts it doesn't affect
 * the next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using MidiCS;
using NAudio.Midi;
using NAudio.Wave;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AudioTests : EngineTest
{
    /// <summary>
    /// Public fields on a Serializable class let JsonUtility fill name and score from a reply such
    /// as {"name":"ann","score":7}.
    /// </summary>
    [Serializable]
    public class Reply
    {
        public string name;
        public int score;
    }

    readonly TestServer server = new TestServer();

    public AudioTests()
    {
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Scenes.LoadParts("UI", "Audio");
        // One frame after loading lets the scene's components start before any test calls their
        // static helpers.
        Engine.Frame(0.02f);
    }

    public override void Dispose()
    {
        server.Dispose();
        // Reachability is set back because one test switches it to NotReachable.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        base.Dispose();
    }

    /// <summary>
    /// Steps the engine 0.02 s at a time, with a 10 ms real sleep between frames, until the
    /// condition holds or the wall-clock limit passes; the final check decides, so a condition met
    /// on the last frame still counts.
    /// </summary>
    static bool Until(Func<bool> condition, float seconds = 10f)
    {
        var clock = Stopwatch.StartNew();
        while (!condition() && clock.Elapsed.TotalSeconds < seconds)
        {
            Engine.Frame(0.02f);
            Thread.Sleep(10);
        }
        return condition();
    }

    /// <summary>
    /// Code 0 means no answer yet, so this relies on WWWHelper never reporting 0; the tuple carries
    /// both code and value, even on failure.
    /// </summary>
    static (int code, T value) Get<T>(string url, string file, float timeOut = 5f) where T : class
    {
        int code = 0;
        T value = null;
        WWWHelper.GetContent<T>((c, v) => { code = c; value = v; }, url, file, timeOut);
        Assert.True(Until(() => code != 0));
        return (code, value);
    }

    /// <summary>
    /// Runs a coroutine on the WWWHelper object in the scene, so the scene parts must be loaded;
    /// the job gets a setter that stores its value and marks it done, and a null value is returned
    /// as null.
    /// </summary>
    static T Run<T>(Func<Action<T>, System.Collections.IEnumerator> job) where T : class
    {
        bool done = false;
        T value = null;
        Scenes.Find("WWWHelper").GetComponent<WWWHelper>().StartCoroutine(job(v => { value = v; done = true; }));
        Assert.True(Until(() => done));
        return value;
    }

    /// <summary>
    /// Builds a 16-bit mono WAV of seconds × rate samples from a function of time, e.g. 1 s at
    /// 44100 Hz gives 44100 samples. ToArray runs after the writer is disposed, when its header
    /// lengths are written, and MemoryStream.ToArray still works on the closed stream.
    /// </summary>
    static byte[] Wav(float seconds, Func<double, float> sample, int rate = 44100)
    {
        var stream = new MemoryStream();
        using (var writer = new WaveFileWriter(stream, new WaveFormat(rate, 16, 1)))
            for (int i = 0; i < seconds * rate; i++) writer.WriteSample(sample((double)i / rate));
        return stream.ToArray();
    }

    /// <summary>
    /// Produces 30 ms bursts of a 1 kHz tone that fade linearly, starting at first and repeating
    /// every "every" seconds; e.g. with first 0.25 and every 0.5, t = 0.26 gives since 0.01 and
    /// amplitude 0.9 × (1 − 0.01/0.03) = 0.6.
    /// </summary>
    static float Clicks(double t, double first, double every)
    {
        double since = t - first;
        if (since < 0) return 0;
        since %= every;
        return since < 0.03 ? (float)(Math.Sin(t * 2 * Math.PI * 1000) * 0.9 * (1 - since / 0.03)) : 0f;
    }

    /// <summary>
    /// Writes a format-1 MIDI file at 480 ticks per quarter with a tempo of 500000 µs per quarter
    /// (120 bpm), so 480 ticks are 0.5 s; track 0 holds the tempo, and each argument array becomes
    /// track i+1 with notes at those ticks.
    /// </summary>
    static byte[] Midi(params long[][] tracks)
    {
        var events = new MidiEventCollection(1, 480);
        events.AddEvent(new TempoEvent(500000, 0), 0);
        for (int i = 0; i < tracks.Length; i++)
        {
            for (int n = 0; n < tracks[i].Length; n++)
            {
                // Each note lasts 120 ticks at velocity 100 on channel 1, with pitch alternating
                // between 60 and 64 by index.
                var on = new NAudio.Midi.NoteOnEvent(tracks[i][n], 1, 60 + n % 2 * 4, 100, 120);
                events.AddEvent(on, i + 1);
                events.AddEvent(on.OffEvent, i + 1);
            }
        }
        // PrepareForExport sorts the events and adds the end-of-track markers that Export writes.
        events.PrepareForExport();
        var stream = new MemoryStream();
        NAudio.Midi.MidiFile.Export(stream, events);
        return stream.ToArray();
    }

    [Fact]
    public void GetContentDownloadsIntoTheDataFolderThenServesTheCacheWithoutTheServer()
    {
        byte[] midi = Midi(new long[] { 0, 480 });
        byte[] wav = Wav(1f, t => (float)Math.Sin(t * 2 * Math.PI * 440) * 0.5f);
        server.Add("notes.mid", midi);
        server.Add("content.json", Encoding.UTF8.GetBytes("{\"name\":\"x\"}"));
        server.Add("song.wav", wav);

        // Pass 0 downloads from the server and writes notes.mid into dataPath; the server is
        // disposed at the end of each pass, so pass 1 can only succeed from the saved copies.
        for (int pass = 0; pass < 2; pass++)
        {
            var bytes = Get<byte[]>(server.url + "notes.mid", "notes.mid");
            Assert.Equal(1, bytes.code);
            Assert.Equal(midi, bytes.value);
            Assert.Equal(midi, File.ReadAllBytes(Path.Combine(dataPath, "notes.mid")));
            Assert.Equal((1, "{\"name\":\"x\"}"), Get<string>(server.url + "content.json", "content.json"));
            var clip = Get<AudioClip>(server.url + "song.wav", "song.wav");
            Assert.Equal(1, clip.code);
            // The one-second WAV must decode to a clip of length 1 to two decimal places.
            Assert.Equal(1f, clip.value.length, 2);
            server.Dispose();
        }
    }

    [Fact]
    public void GetContentAnswersItsErrorCodes()
    {
        server.Add("empty.json", Encoding.UTF8.GetBytes("x"));
        server.Stall("stall.json");
        server.Add("broken.json", new byte[0], 500);
        // A zero-byte local copy makes the first request answer 407 and delete it, after which the
        // same request downloads and answers 1.
        File.WriteAllBytes(Path.Combine(dataPath, "empty.json"), new byte[0]);

        // Codes seen here: 404 for an empty url, 402 when the stalled reply outlasts the 0.5 s
        // timeout, 406 for a server error or a missing file, 408 when the target folder doesn't
        // exist, and 401 while offline.
        Assert.Equal(404, Get<string>("", "none.json").code);
        Assert.Equal(402, Get<string>(server.url + "stall.json", "stall.json", 0.5f).code);
        Assert.Equal(406, Get<string>(server.url + "broken.json", "broken.json").code);
        Assert.Equal(406, Get<string>(server.url + "missing.json", "missing.json").code);
        Assert.Equal(407, Get<string>(server.url + "empty.json", "empty.json").code);
        Assert.False(File.Exists(Path.Combine(dataPath, "empty.json")));
        Assert.Equal(1, Get<string>(server.url + "empty.json", "empty.json").code);
        // The failed save also posts a message in the UIMesBox.
        Assert.Equal(408, Get<string>(server.url + "empty.json", "no/folder.json").code);
        Assert.Contains("couldn't save content", Scenes.Find("UIMesBox").transform.Find("Messages").GetComponent<Text>().text);
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.Equal(401, Get<string>(server.url + "content.json", "content.json").code);
    }

    [Fact]
    public void PostParsesTheJsonReplyAndAnswers403OnUnauthorized()
    {
        server.Add("score", Encoding.UTF8.GetBytes("{\"name\":\"ann\",\"score\":7}"));
        server.Add("denied", new byte[0], 401);
        server.Add("none", Encoding.UTF8.GetBytes("null"));
        var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
        var results = new List<(int, Reply)>();
        // The three replies may come back in any order, so results are matched by code rather than
        // by position.
        WWWHelper.Post<Reply>(server.url + "score", Encoding.UTF8.GetBytes("{}"), headers, (c, r) => results.Add((c, r)));
        WWWHelper.Post<Reply>(server.url + "denied", Encoding.UTF8.GetBytes("{}"), headers, (c, r) => results.Add((c, r)));
        WWWHelper.Post<Reply>(server.url + "none", Encoding.UTF8.GetBytes("{}"), headers, (c, r) => results.Add((c, r)));
        Assert.True(Until(() => results.Count == 3));
        // A body of null parses to no object and answers 405; a 401 status answers 403.
        Assert.Contains(results, r => r.Item1 == 405 && r.Item2 == null);

        var ok = results.Single(r => r.Item1 == 1).Item2;
        Assert.Equal(("ann", 7), (ok.name, ok.score));
        Assert.Contains(results, r => r.Item1 == 403 && r.Item2 == null);
    }

    [Fact]
    public void DownloadsJsonTextAndImage()
    {
        byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 40, 0, 0, 0, 30, 8, 6, 0, 0, 0 };
        server.Add("reply.json", Encoding.UTF8.GetBytes("{\"name\":\"bob\",\"score\":2}"));
        server.Add("icon.png", png);

        Assert.Equal("bob", Run<Reply>(r => WWWHelper.DoDownloadJson(r, server.url + "reply.json")).name);
        Assert.Equal("{\"name\":\"bob\",\"score\":2}", Run<string>(r => WWWHelper.DoDownloadText(r, server.url + "reply.json")));
        // A missing file gives null from both the JSON and the text download.
        Assert.Null(Run<Reply>(r => WWWHelper.DoDownloadJson(r, server.url + "gone.json")));
        Assert.Null(Run<string>(r => WWWHelper.DoDownloadText(r, server.url + "gone.json")));
        // The image download must yield a 40 × 30 sprite with its pivot at the centre, (20, 15),
        // and a missing file gives null.
        var sprite = Run<Sprite>(r => WWWHelper.DoDownloadImg(server.url + "icon.png", r));
        Assert.Equal((40f, 30f, 20f, 15f), (sprite.rect.width, sprite.rect.height, sprite.pivot.x, sprite.pivot.y));
        Assert.Null(Run<Sprite>(r => WWWHelper.DoDownloadImg(server.url + "gone.png", r)));
    }

    [Fact]
    public void LoadFileAnswersEmptyOrUnknownContentAndResourcesGiveBytes()
    {
        string path = Path.Combine(dataPath, "empty.txt");
        File.WriteAllText(path, "");
        var codes = new List<int>();
        // An empty text file and Localization.json read as Reply both answer 407, and, unlike with
        // GetContent, the empty file is kept.
        WWWHelper.LoadFile<string>((c, v) => codes.Add(c), path);
        WWWHelper.LoadFile<Reply>((c, v) => codes.Add(c), Path.Combine(ProjectPath("Resources"), "Localization.json"));
        Assert.True(Until(() => codes.Count == 2));
        Assert.Equal(new[] { 407, 407 }, codes);
        Assert.True(File.Exists(path));

        byte[] localization = File.ReadAllBytes(Path.Combine(ProjectPath("Resources"), "Localization.json"));
        // Both the coroutine and the async resource load return the same bytes as the file under
        // Resources.
        Assert.Equal(localization, Run<byte[]>(r => WWWHelper.DoLoadResource<byte[]>((c, v) => r(v), "Localization")));
        Assert.Equal(localization, Run<byte[]>(r => WWWHelper.DoLoadResourceAsync<byte[]>((c, v) => r(v), "Localization")));
    }

    [Fact]
    public void LoadMidiReadsNotesFromResourcesByDifficulty()
    {
        string root = Resources.root;
        // Resources.root is redirected to a folder under dataPath for the test MIDI and restored
        // in finally, so later tests read the real resources.
        Resources.root = Path.Combine(dataPath, "Resources");
        Directory.CreateDirectory(Resources.root);
        File.WriteAllBytes(Path.Combine(Resources.root, "audio_test_song.bytes"), Midi(new long[] { 480, 960, 1440 }, new long[] { 240, 240, 720 }));
        var loads = new Dictionary<int, (float status, List<NoteData> notes)>();
        try
        {
            // The default call reads the first note track: ticks 480, 960 and 1440 give 0.5, 1 and
            // 1.5 s with status 1. The call with 1 and false yields the second track, where the
            // two notes at tick 240 merge into one MULTI_NOTE at 0.25 s, followed by a SINGLE_NOTE
            // at 0.75 s. A missing file gives status −1 and null notes.
            MidiHelper.LoadMidi((s, n) => loads[-1] = (s, n), "audio_test_song");
            MidiHelper.LoadMidi((s, n) => loads[1] = (s, n), "audio_test_song", 1, false);
            MidiHelper.LoadMidi((s, n) => loads[0] = (s, n), "audio_test_missing");
            Assert.True(RunUntil(() => loads.Count == 3));
        }
        finally
        {
            Resources.root = root;
        }

        Assert.Equal(1f, loads[-1].status);
        Assert.Equal(new[] { 0.5f, 1f, 1.5f }, loads[-1].notes.Select(n => n.atTime).ToArray());
        Assert.Equal(new[] { 0.25f, 0.75f }, loads[1].notes.Select(n => n.atTime).ToArray());
        Assert.Equal(new[] { NoteDataType.MULTI_NOTE, NoteDataType.SINGLE_NOTE }, loads[1].notes.Select(n => n.type).ToArray());
        Assert.Equal((-1f, (List<NoteData>)null), loads[0]);
    }

    [Fact]
    public void AudioClipToMidiFileWritesNotesOnTheBeats()
    {
        // Clicks start at 0.25 s and repeat every 0.5 s for 4 s, eight in all. The test expects
        // seven notes, at 0.75 s plus 0.5 s steps within ±0.05 s, so the first click yields no
        // note, and a bpm near 120, matching the 0.5 s spacing.
        var clip = AudioClip.FromWav("beats", Wav(4f, t => Clicks(t, 0.25, 0.5)));
        string path = Path.Combine(dataPath, "beats.mid");
        bool? written = null;
        MidiHelper.AudioClipToMidiFile(ok => written = ok, clip, path);
        Assert.True(RunUntil(() => written != null, 10f));

        Assert.True(written);
        var track = MidiFileReader.FromBytes(File.ReadAllBytes(path)).Tracks.Single(t => t.Messages.Any());
        var times = MidiUtils.MidiToNoteData(track, new float[0]).Select(n => n.atTime).ToArray();
        Assert.Equal(7, times.Length);
        for (int i = 0; i < times.Length; i++) Assert.InRange(times[i], 0.75f + i * 0.5f - 0.05f, 0.75f + i * 0.5f + 0.05f);
        Assert.InRange(MidiHelper.bpm, 115, 125);
    }

    [Fact]
    public void MusicControllerPlaysPausesAndStops()
    {
        var clip = AudioClip.FromWav("tone", Wav(3f, t => (float)Math.Sin(t * 2 * Math.PI * 440) * 0.5f));
        bool loaded = false, stopped = false;
        // Init calls its callback before returning; RunUntil with a never-true condition is used
        // only to let 0.6 s of engine time pass.
        MusicController.Init(() => loaded = true, clip, true, false);
        Assert.True(loaded);
        RunUntil(() => false, 0.6f);
        Assert.True(MusicController.IsRealPlaying);
        Assert.InRange(MusicController.TimeReal, 0.5f, 0.7f);

        // While paused, TimeReal stays fixed; after resuming, it moves past the paused value.
        MusicController.Pause(true);
        float paused = MusicController.TimeReal;
        RunUntil(() => false, 0.3f);
        Assert.Equal((false, paused), (MusicController.IsRealPlaying, MusicController.TimeReal));
        MusicController.Pause(false);
        RunUntil(() => false, 0.3f);
        Assert.True(MusicController.TimeReal > paused);

        // Stop fades over 0.2 s and calls back when done, after which nothing is playing.
        MusicController.Stop(() => stopped = true, false, 0.2f);
        Assert.True(RunUntil(() => stopped));
        Assert.False(MusicController.IsRealPlaying);
    }

    [Fact]
    public void MusicControlsSaveTheChoicesAndFadeTheMusic()
    {
        var controller = Scenes.Find("MusicController").GetComponent<MusicController>();
        MusicController.Init(null, AudioClip.FromWav("tone", Wav(3f, t => (float)Math.Sin(t * 2 * Math.PI * 440) * 0.5f)), true, true);
        RunUntil(() => false, 0.6f);
        Assert.Equal(1f, controller.AudioSourceReal.volume);

        // Turning MusicToggle off saves 0 under musicToggle, clears musicIsOn and fades the volume
        // to 0 within 0.2 s.
        Scenes.Find("MusicToggle").GetComponent<Toggle>().isOn = false;
        RunUntil(() => false, 0.2f);
        Assert.Equal((0, 0f, false), (PlayerPrefs.GetInt("musicToggle", 1), controller.AudioSourceReal.volume, MusicController.musicIsOn));

        // The latency slider sets MusicController.latency and saves the same value to PlayerPrefs
        // at once.
        Scenes.Find("LatencySlider").GetComponent<Slider>().value = 0.2f;
        Assert.Equal((0.2f, 0.2f), (MusicController.latency, PlayerPrefs.GetFloat("latency")));
        var controls = Scenes.Find("RhythmControls");
        Assert.False(controls.activeSelf);
        Scenes.Find("ControlsToggle").GetComponent<Toggle>().isOn = true;
        Assert.True(controls.activeSelf);

        // With the controlsToggle field cleared, LateUpdate is invoked through reflection; the
        // test passes as long as it runs without throwing.
        Scenes.Set(controller, "controlsToggle", null);
        typeof(MusicController).GetMethod("LateUpdate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(controller, null);
    }

    [Fact]
    public void RhythmHelperFiresOnALoudBeatOnly()
    {
        // 100 × 44100 / 4096 ≈ 1076.7 Hz; the clip is silent except for this tone between 1.5 and
        // 2 s.
        double bin = 100 * 44100 / 4096.0;
        var clip = AudioClip.FromWav("beat", Wav(2.5f, t => t > 1.5 && t < 2 ? (float)Math.Sin(t * 2 * Math.PI * bin) * 0.9f : 0f));
        var fired = new List<float>();
        Action<float> onRhythm = v => fired.Add(MusicController.TimeReal);
        RhythmHelper.OnRhythmHandle += onRhythm;
        try
        {
            MusicController.Init(null, clip, false, false);
            MusicController.Play(0, false, 0f);
            RunUntil(() => false, 2.2f);
        }
        finally
        {
            // The handler is removed in finally because OnRhythmHandle is static and would
            // otherwise keep calling into this test's list during later tests.
            RhythmHelper.OnRhythmHandle -= onRhythm;
        }

        Assert.NotEmpty(fired);
        // Every beat must land between 1.5 and 2.1 s, that is, inside the loud span plus 0.1 s of
        // slack, never during silence.
        Assert.All(fired, t => Assert.InRange(t, 1.5f, 2.1f));
    }
}
