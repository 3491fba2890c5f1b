// Stand-in for Unity's AudioClip, AudioSource, AudioListener and FFTWindow: clips decoded from WAV, sources whose time advances with the frames (no sound device), spectra computed from the clip's samples.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using NAudio.Wave;

namespace UnityEngine
{
    public enum FFTWindow
    {
        Rectangular,
        Triangle,
        Hamming,
        Hanning,
        Blackman,
        BlackmanHarris
    }

    public class AudioClip : Object
    {
        internal float[] data = new float[0];
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public int samples => channels > 0 ? data.Length / channels : 0;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        internal AudioClip() { }

        public static AudioClip FromWav(string name, byte[] wav)
        {
            using (var reader = new WaveFileReader(new MemoryStream(wav)))
            {
                ISampleProvider provider = reader.ToSampleProvider();
                var list = new List<float>();
                var buffer = new float[8192];
                int read;
                while ((read = provider.Read(buffer)) > 0)
                    for (int i = 0; i < read; i++) list.Add(buffer[i]);
                return new AudioClip { name = name, data = list.ToArray(), channels = reader.WaveFormat.Channels, frequency = reader.WaveFormat.SampleRate };
            }
        }

        public bool GetData(float[] buffer, int offsetSamples)
        {
            if (data.Length == 0) return false;
            int start = offsetSamples * channels;
            for (int i = 0; i < buffer.Length; i++) buffer[i] = data[(start + i) % data.Length];
            return true;
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float pitch = 1f;
        float _volume = 1f;
        double position;
        bool playing, paused;
        readonly List<float> oneShots = new List<float>();
        static readonly Dictionary<(FFTWindow, int), double[]> windows = new Dictionary<(FFTWindow, int), double[]>();

        public float volume
        {
            get => _volume;
            set => _volume = Mathf.Clamp01(value);
        }

        public bool isPlaying => playing || oneShots.Count > 0;

        public float time
        {
            get => clip != null && clip.frequency > 0 ? (float)(position / clip.frequency) : 0f;
            set => position = clip != null ? Math.Max(0, Math.Min(clip.samples, (double)value * clip.frequency)) : 0;
        }

        public int timeSamples
        {
            get => (int)position;
            set => position = clip != null ? Math.Max(0, Math.Min(clip.samples, value)) : 0;
        }

        public void Play()
        {
            if (clip == null) return;
            if (playing) position = 0;
            playing = true;
            paused = false;
        }

        /// <summary>
        /// volumeScale is ignored in this stub, where Unity scales the shot by it. The shot only
        /// keeps isPlaying true for its length, counted down at the pitch rate.
        /// </summary>
        public void PlayOneShot(AudioClip shot, float volumeScale = 1f)
        {
            if (shot != null && shot.length > 0) oneShots.Add(shot.length);
        }

        public void Stop()
        {
            playing = paused = false;
            position = 0;
            oneShots.Clear();
        }

        public void Pause()
        {
            if (!playing) return;
            playing = false;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            playing = true;
        }

        void Update()
        {
            if (AudioListener.pause) return;
            float dt = Time.unscaledDeltaTime;
            for (int i = oneShots.Count - 1; i >= 0; i--)
                if ((oneShots[i] -= dt * Math.Abs(pitch)) <= 0) oneShots.RemoveAt(i);
            if (!playing) return;
            int total = clip != null ? clip.samples : 0;
            if (total == 0)
            {
                playing = false;
                return;
            }
            position += (double)dt * pitch * clip.frequency;
            if (position >= total || position < 0)
            {
                if (loop) position = (position % total + total) % total;
                else
                {
                    playing = false;
                    position = 0;
                }
            }
        }

        /// <summary>
        /// Any array length is accepted in this stub, while Unity requires a power of two from 64
        /// to 8192 and reports an error otherwise.
        /// </summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            int n = samples.Length;
            Array.Clear(samples, 0, n);
            if (!playing || mute || AudioListener.pause || clip == null || clip.channels == 0) return;
            int size = n * 2;
            int ch = Math.Min(Math.Max(channel, 0), clip.channels - 1);
            int end = (int)position;
            double[] w = Window(window, size);
            var buffer = new Complex[size];
            for (int i = 0; i < size; i++)
            {
                int s = end - size + i;
                if (s >= 0 && s < clip.samples) buffer[i] = new Complex(clip.data[s * clip.channels + ch] * w[i] * _volume, 0);
            }
            FftSharp.FFT.Forward(buffer);
            for (int k = 0; k < n; k++) samples[k] = (float)(buffer[k].Magnitude / n);
        }

        static double[] Window(FFTWindow window, int size)
        {
            if (windows.TryGetValue((window, size), out double[] w)) return w;
            switch (window)
            {
                case FFTWindow.Triangle: w = new FftSharp.Windows.Bartlett().Create(size); break;
                case FFTWindow.Hamming: w = new FftSharp.Windows.Hamming().Create(size); break;
                case FFTWindow.Hanning: w = new FftSharp.Windows.Hanning().Create(size); break;
                case FFTWindow.Blackman: w = new FftSharp.Windows.Blackman().Create(size); break;
                case FFTWindow.BlackmanHarris:
                    w = new double[size];
                    for (int i = 0; i < size; i++)
                    {
                        double a = 2 * Math.PI * i / (size - 1);
                        w[i] = 0.35875 - 0.48829 * Math.Cos(a) + 0.14128 * Math.Cos(2 * a) - 0.01168 * Math.Cos(3 * a);
                    }
                    break;
                default: w = new FftSharp.Windows.Rectangular().Create(size); break;
            }
            return windows[(window, size)] = w;
        }
    }
}
