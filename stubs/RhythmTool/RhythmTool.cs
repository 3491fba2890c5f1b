// Stand-in for the RhythmTool audio-analysis asset (RhythmTool, AnalysisData, Beat, Onset): plays a clip through two AudioSources and finds onsets per band and beats from the clip's samples.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DG.Tweening;
using UnityEngine;

public struct Beat
{
    public float length;
    public float bpm;
    public int index;

    public Beat(float length, float bpm, int index)
    {
        this.length = length;
        this.bpm = bpm;
        this.index = index;
    }
}

public struct Onset
{
    public int index;
    public float strength;
    public int rank;

    public Onset(int index, float strength, int rank)
    {
        this.index = index;
        this.strength = strength;
        this.rank = rank;
    }
}

public class AnalysisData
{
    public readonly Dictionary<int, Onset> onsets = new Dictionary<int, Onset>();
    internal readonly List<float> flux = new List<float>();
    internal readonly float minHz, maxHz;

    internal AnalysisData(float minHz, float maxHz)
    {
        this.minHz = minHz;
        this.maxHz = maxHz;
    }
}

public class RhythmTool : MonoBehaviour
{
    const int hop = 1024, size = 2048, framesPerUpdate = 300;
    static readonly int[] rankRadii = { 2, 4, 8, 16, 32 };

    public AudioSource audioSourceReal;
    public AudioSource audioSourceFake;
    public bool preAnalyze;
    public bool songLoaded;
    public AnalysisData low = new AnalysisData(30, 250);
    public AnalysisData mid = new AnalysisData(250, 2000);
    public AnalysisData high = new AnalysisData(2000, 8000);
    public readonly Dictionary<int, Beat> beats = new Dictionary<int, Beat>();

    public event Action SongLoaded;
    public event Action<float> AnalyzeProcess;

    AudioClip clip;
    float[] mono;
    double[] previous;
    int analyzed, totalFrames, lastFrame;
    bool analyzing, running, paused, realPending;
    float realDelay, startTime, targetVolume, playFade, pitchValue = 1f;
    Action<bool> playDone;
    Ramp volumeRamp, pitchRamp;

    class Ramp
    {
        readonly float from, to, duration;
        readonly Action<float> apply;
        readonly Action done;
        float elapsed;

        public Ramp(float from, float to, float duration, Action<float> apply, Action done)
        {
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.apply = apply;
            this.done = done;
        }

        public bool Step(float dt)
        {
            elapsed += dt;
            float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1f;
            apply(Mathf.Lerp(from, to, t));
            if (t < 1f) return false;
            done?.Invoke();
            return true;
        }
    }

    AnalysisData[] Bands => new[] { low, mid, high };
    public bool isPlaying => audioSourceFake != null && audioSourceFake.isPlaying;

    public AudioClip audioClip
    {
        get => clip;
        set => Load(value);
    }

    void Awake()
    {
        if (audioSourceReal == null) audioSourceReal = gameObject.AddComponent<AudioSource>();
        if (audioSourceFake == null) audioSourceFake = gameObject.AddComponent<AudioSource>();
    }

    public float getFrameLength() => clip != null && clip.frequency > 0 ? (float)hop / clip.frequency : 0f;

    public void Init(AudioClip audioClip, float fadeTime)
    {
        if (isPlaying) Stop(() => Load(audioClip), false, fadeTime);
        else Load(audioClip);
    }

    void Load(AudioClip audioClip)
    {
        FreeMemory();
        audioSourceReal.Stop();
        audioSourceFake.Stop();
        running = paused = realPending = false;
        clip = audioClip;
        audioSourceReal.clip = audioSourceFake.clip = clip;
        if (clip == null) return;
        int channels = Math.Max(1, clip.channels);
        mono = new float[clip.samples];
        for (int i = 0; i < mono.Length; i++)
        {
            float sum = 0;
            for (int c = 0; c < channels; c++) sum += clip.data[i * channels + c];
            mono[i] = sum / channels;
        }
        totalFrames = mono.Length > 0 ? (mono.Length - 1) / hop + 1 : 0;
        previous = new double[size / 2];
        analyzed = 0;
        analyzing = true;
        if (!preAnalyze) Loaded();
    }

    public void FreeMemory()
    {
        foreach (AnalysisData band in Bands)
        {
            band.onsets.Clear();
            band.flux.Clear();
        }
        beats.Clear();
        mono = null;
        previous = null;
        analyzing = false;
        songLoaded = false;
    }

    void Loaded()
    {
        songLoaded = true;
        SongLoaded?.Invoke();
        GetComponent<RhythmEventProvider>()?.RaiseSongLoaded();
    }

    void Update()
    {
        if (analyzing) Analyze();
        float dt = Time.unscaledDeltaTime;
        if (realPending && !paused && !AudioListener.pause && (realDelay -= dt) <= 0) StartReal();
        Ramp r = volumeRamp;
        if (r != null && r.Step(dt) && volumeRamp == r) volumeRamp = null;
        r = pitchRamp;
        if (r != null && r.Step(dt) && pitchRamp == r) pitchRamp = null;
    }

    void Analyze()
    {
        double[] window = new FftSharp.Windows.Hanning().Create(size);
        var buffer = new double[size];
        int until = Math.Min(totalFrames, analyzed + framesPerUpdate);
        for (; analyzed < until; analyzed++)
        {
            int start = analyzed * hop - size / 2;
            for (int i = 0; i < size; i++) buffer[i] = start + i >= 0 && start + i < mono.Length ? mono[start + i] * window[i] : 0;
            Complex[] spectrum = FftSharp.FFT.ForwardReal(buffer);
            var magnitude = new double[size / 2];
            for (int k = 0; k < magnitude.Length; k++) magnitude[k] = spectrum[k].Magnitude;
            foreach (AnalysisData band in Bands) band.flux.Add(Flux(band, magnitude));
            previous = magnitude;
        }
        AnalyzeProcess?.Invoke(totalFrames > 0 ? (float)analyzed / totalFrames : 1f);
        if (analyzed < totalFrames) return;
        analyzing = false;
        foreach (AnalysisData band in Bands) FindOnsets(band);
        FindBeats();
        if (preAnalyze) Loaded();
    }

    float Flux(AnalysisData band, double[] magnitude)
    {
        int from = Math.Max(1, (int)(band.minHz * size / clip.frequency));
        int to = Math.Min(magnitude.Length - 1, (int)(band.maxHz * size / clip.frequency));
        double sum = 0;
        for (int k = from; k <= to; k++) sum += Math.Max(0, magnitude[k] - previous[k]);
        return (float)sum;
    }

    static void FindOnsets(AnalysisData band)
    {
        List<float> f = band.flux;
        float mean = f.Count > 0 ? f.Average() : 0f;
        if (mean <= 0) return;
        var peaks = new List<int>();
        for (int i = 0; i < f.Count; i++)
        {
            if (f[i] <= 0 || f[i] < 1.5f * LocalMean(f, i, 10) + 0.3f * mean) continue;
            bool max = true;
            for (int j = Math.Max(0, i - 2); j <= Math.Min(f.Count - 1, i + 2) && max; j++)
                max = j == i || (j < i ? f[j] < f[i] : f[j] <= f[i]);
            if (max) peaks.Add(i);
        }
        for (int n = 0; n < peaks.Count; n++)
        {
            int i = peaks[n];
            int rank = 0;
            foreach (int radius in rankRadii)
            {
                bool max = true;
                for (int m = n - 1; m >= 0 && peaks[m] >= i - radius && max; m--) max = f[peaks[m]] < f[i];
                for (int m = n + 1; m < peaks.Count && peaks[m] <= i + radius && max; m++) max = f[peaks[m]] <= f[i];
                if (max) rank++;
            }
            band.onsets[i] = new Onset(i, f[i] / mean, rank);
        }
    }

    static float LocalMean(List<float> f, int i, int radius)
    {
        int from = Math.Max(0, i - radius), to = Math.Min(f.Count - 1, i + radius);
        float sum = 0;
        for (int j = from; j <= to; j++) sum += f[j];
        return sum / (to - from + 1);
    }

    void FindBeats()
    {
        int count = low.flux.Count;
        var odf = new double[count];
        foreach (AnalysisData band in Bands)
        {
            double mean = band.flux.Count > 0 ? band.flux.Average() : 0;
            if (mean > 0) for (int i = 0; i < count; i++) odf[i] += band.flux[i] / mean;
        }
        double odfMean = count > 0 ? odf.Average() : 0;
        for (int i = 0; i < count; i++) odf[i] -= odfMean;

        float frameLength = getFrameLength();
        int minLag = Math.Max(2, Mathf.FloorToInt(60f / (180f * frameLength)));
        int maxLag = Math.Min(Mathf.FloorToInt(60f / (60f * frameLength)), count / 2);
        if (maxLag <= minLag) return;
        var ac = new double[maxLag + 2];
        for (int lag = minLag - 1; lag <= maxLag + 1 && lag < count; lag++)
        {
            double sum = 0;
            for (int i = 0; i + lag + 1 < count; i++) sum += odf[i] * Math.Max(odf[i + lag], Math.Max(odf[i + lag - 1], odf[i + lag + 1]));
            ac[lag] = sum / (count - lag);
        }
        int best = -1;
        double bestScore = 0;
        for (int lag = minLag; lag <= maxLag; lag++)
        {
            double octaves = Math.Log(60.0 / (lag * frameLength) / 120.0, 2);
            double score = ac[lag] * Math.Exp(-0.5 * octaves * octaves);
            if (score > bestScore)
            {
                bestScore = score;
                best = lag;
            }
        }
        if (best < 0) return;
        double curve = ac[best - 1] - 2 * ac[best] + ac[best + 1];
        double period = best + (curve < 0 ? 0.5 * (ac[best - 1] - ac[best + 1]) / curve : 0);

        int phase = 0;
        double phaseScore = double.MinValue;
        for (int p = 0; p < best; p++)
        {
            double sum = 0;
            for (double t = p; t < count; t += period) sum += odf[(int)Math.Round(t) < count ? (int)Math.Round(t) : count - 1];
            if (sum > phaseScore)
            {
                phaseScore = sum;
                phase = p;
            }
        }
        float bpm = (float)(60.0 / (period * frameLength));
        for (double t = phase; Math.Round(t) < count; t += period)
        {
            int index = (int)Math.Round(t);
            beats[index] = new Beat((float)(period * frameLength), bpm, index);
        }
    }

    void LateUpdate()
    {
        if (!running || analyzing || clip == null) return;
        float frameLength = getFrameLength();
        if (!audioSourceFake.isPlaying && !paused)
        {
            Raise(lastFrame + 1, totalFrames - 1);
            running = false;
            GetComponent<RhythmEventProvider>()?.RaiseSongEnded();
            return;
        }
        int current = Mathf.FloorToInt(audioSourceFake.time / frameLength);
        if (current < lastFrame)
        {
            Raise(lastFrame + 1, totalFrames - 1);
            lastFrame = -1;
        }
        Raise(lastFrame + 1, current);
        lastFrame = current;
    }

    void Raise(int from, int to)
    {
        RhythmEventProvider provider = GetComponent<RhythmEventProvider>();
        if (provider == null) return;
        for (int i = from; i <= to; i++)
        {
            if (beats.TryGetValue(i, out Beat beat)) provider.RaiseBeat(beat);
            if (low.onsets.TryGetValue(i, out Onset onset)) provider.RaiseOnset(OnsetType.Low, onset);
            if (mid.onsets.TryGetValue(i, out onset)) provider.RaiseOnset(OnsetType.Mid, onset);
            if (high.onsets.TryGetValue(i, out onset)) provider.RaiseOnset(OnsetType.High, onset);
        }
    }

    public void Play(Action<bool> onDone, bool loop, float time, float volume, float fadeTime, float delayRealAudio)
    {
        if (clip == null)
        {
            onDone?.Invoke(false);
            return;
        }
        volumeRamp = null;
        foreach (AudioSource source in new[] { audioSourceReal, audioSourceFake })
        {
            source.Stop();
            source.clip = clip;
            source.loop = loop;
            source.pitch = pitchValue;
            source.time = time;
        }
        audioSourceFake.mute = true;
        audioSourceFake.Play();
        running = true;
        paused = false;
        lastFrame = Mathf.FloorToInt(time / getFrameLength()) - 1;
        startTime = time;
        targetVolume = volume;
        playFade = fadeTime;
        playDone = onDone;
        realDelay = delayRealAudio;
        realPending = true;
        if (realDelay <= 0) StartReal();
    }

    void StartReal()
    {
        realPending = false;
        audioSourceReal.time = startTime;
        audioSourceReal.Play();
        if (playFade > 0)
        {
            audioSourceReal.volume = 0;
            volumeRamp = new Ramp(0, targetVolume, playFade, v => audioSourceReal.volume = v, null);
        }
        else audioSourceReal.volume = targetVolume;
        Action<bool> done = playDone;
        playDone = null;
        done?.Invoke(true);
    }

    public void Stop(Action actionOnDone, bool pitch, float fadeTime)
    {
        realPending = false;
        playDone = null;
        float restorePitch = pitchValue;
        Action finish = () =>
        {
            audioSourceReal.Stop();
            audioSourceFake.Stop();
            running = paused = false;
            pitchRamp = null;
            SetSourcesPitch(restorePitch);
            actionOnDone?.Invoke();
        };
        if (fadeTime <= 0)
        {
            volumeRamp = null;
            finish();
            return;
        }
        volumeRamp = new Ramp(audioSourceReal.volume, 0, fadeTime, v => audioSourceReal.volume = v, finish);
        if (pitch) pitchRamp = new Ramp(restorePitch, 0, fadeTime, SetSourcesPitch, null);
    }

    public void Pause()
    {
        paused = true;
        audioSourceReal.Pause();
        audioSourceFake.Pause();
    }

    public void UnPause()
    {
        paused = false;
        audioSourceReal.UnPause();
        audioSourceFake.UnPause();
    }

    public void SetPitch(float pitch, float timeAnim, TweenCallback<float> onUpdate)
    {
        if (timeAnim <= 0)
        {
            pitchRamp = null;
            SetSourcesPitch(pitch);
            onUpdate?.Invoke(pitch);
            return;
        }
        pitchRamp = new Ramp(pitchValue, pitch, timeAnim, v =>
        {
            SetSourcesPitch(v);
            onUpdate?.Invoke(v);
        }, null);
    }

    public void FadeIn(Action onDone, float volume, float time)
    {
        volumeRamp = new Ramp(audioSourceReal.volume, volume, time, v => audioSourceReal.volume = v, onDone);
    }

    public void FadeOut(Action onDone, float time)
    {
        volumeRamp = new Ramp(audioSourceReal.volume, 0, time, v => audioSourceReal.volume = v, onDone);
    }

    void SetSourcesPitch(float pitch)
    {
        pitchValue = pitch;
        audioSourceReal.pitch = pitch;
        audioSourceFake.pitch = pitch;
    }
}
