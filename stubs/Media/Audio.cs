// Stand-in for Unity's audio (AudioClip, AudioSource, Microphone, AudioSettings, AudioMixerGroup): MP3 samples decoded with NLayer, playback time kept from Time.time, no sound is played.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
    public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }

    public static class AudioSettings
    {
        /// <summary>
        /// A fixed 48000, where Unity reports the rate of the actual audio output.
        /// </summary>
        public static int outputSampleRate => 48000;
    }

    public class AudioClip : Object
    {
        // Interleaved samples, channels values per frame.
        [SerializeField] internal float[] m_Data = new float[0];
        [SerializeField] int m_Channels = 1, m_Frequency = 44100;

        internal AudioClip() { }
        public int channels => m_Channels;
        public int frequency => m_Frequency;
        public int samples => m_Channels > 0 ? m_Data.Length / m_Channels : 0;
        public float length => m_Frequency > 0 ? (float)samples / m_Frequency : 0;

        /// <summary>
        /// Channels below one become one and a negative length becomes zero frames, where Unity
        /// rejects such values. The stream flag is ignored and no streaming callbacks exist.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, m_Channels = Math.Max(1, channels), m_Frequency = frequency, m_Data = new float[Math.Max(0, lengthSamples) * Math.Max(1, channels)] };

        // Reads data.Length interleaved values from frame offsetSamples, wrapping round the clip's end.
        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0 || data == null) return false;
            int start = offsetSamples * m_Channels;
            for (int i = 0; i < data.Length; i++) data[i] = m_Data[(((start + i) % m_Data.Length) + m_Data.Length) % m_Data.Length];
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0 || data == null) return false;
            int start = offsetSamples * m_Channels;
            for (int i = 0; i < data.Length; i++) m_Data[(((start + i) % m_Data.Length) + m_Data.Length) % m_Data.Length] = data[i];
            return true;
        }

        internal float Sample(int frame, int channel) => m_Data[frame * m_Channels + Math.Min(Math.Max(channel, 0), m_Channels - 1)];

        // Null when the bytes are not MP3 audio.
        internal static AudioClip DecodeMp3(byte[] bytes, string name)
        {
            try
            {
                using (var mp3 = new NLayer.MpegFile(new MemoryStream(bytes)))
                {
                    var all = new List<float>();
                    var buf = new float[8192];
                    int n;
                    while ((n = mp3.ReadSamples(buf, 0, buf.Length)) > 0)
                        for (int i = 0; i < n; i++) all.Add(buf[i]);
                    if (all.Count == 0 || mp3.Channels <= 0) return null;
                    return new AudioClip { name = name ?? "", m_Channels = mp3.Channels, m_Frequency = mp3.SampleRate, m_Data = all.ToArray() };
                }
            }
            catch (Exception) { return null; }
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        public float volume = 1, pitch = 1;
        public bool loop, mute, playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Pos, m_Since;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; m_Playing = false; m_Pos = 0; } }

        // Brings the play position up to Time.time; a clip that is not looping stops at its end.
        void Advance()
        {
            if (!m_Playing) return;
            float len = m_Clip != null ? m_Clip.length : 0;
            // Progress is measured in Time.time, not the audio output clock Unity uses, so
            // anything that holds Time.time still also holds playback still.
            float p = m_Pos + (Time.time - m_Since) * pitch;
            m_Since = Time.time;
            if (len <= 0) { m_Playing = false; m_Pos = 0; return; }
            if (p >= len) { if (loop) p %= len; else { m_Playing = false; p = 0; } }
            m_Pos = p;
        }

        public bool isPlaying { get { Advance(); return m_Playing && isActiveAndEnabled; } }
        public float time
        {
            get { Advance(); return m_Pos; }
            set { Advance(); m_Pos = Mathf.Clamp(value, 0, m_Clip != null ? m_Clip.length : 0); }
        }
        public void Play() { Advance(); if (m_Clip == null) return; m_Playing = true; m_Since = Time.time; }
        public void Pause() { Advance(); m_Playing = false; }
        public void UnPause() { if (m_Clip != null && !m_Playing) { m_Playing = true; m_Since = Time.time; } }
        public void Stop() { m_Playing = false; m_Pos = 0; }

        // The n values of one channel that end at the current position (zeros when not playing).
        float[] Window(int n, int channel)
        {
            var w = new float[n];
            if (!isPlaying || mute) return w;
            int now = (int)(m_Pos * m_Clip.frequency), total = m_Clip.samples;
            for (int i = 0; i < n; i++)
            {
                int f = now - n + i;
                if (f < 0) { if (!loop) continue; f = ((f % total) + total) % total; }
                if (f < total) w[i] = m_Clip.Sample(f, channel) * volume;
            }
            return w;
        }

        /// <summary>
        /// Gives the clip's own samples times volume, and zeros when muted or stopped, rather than
        /// what an audio output produced as in Unity.
        /// </summary>
        public void GetOutputData(float[] samples, int channel) => Array.Copy(Window(samples.Length, channel), samples, samples.Length);

        // Magnitudes of a 2n-point FFT of the windowed output, n = samples.Length (a power of two).
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            // Unity requires a power-of-two length from 64 to 8192 and reports an error otherwise;
            // this stub checks nothing, and its transform assumes a power of two.
            int n = samples.Length, m = 2 * n;
            float[] x = Window(m, channel);
            var re = new double[m]; var im = new double[m];
            for (int i = 0; i < m; i++) re[i] = x[i] * Weight(window, i, m);
            Fft(re, im);
            for (int k = 0; k < n; k++) samples[k] = (float)(Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / n);
        }

        static double Weight(FFTWindow w, int i, int m)
        {
            double t = 2 * Math.PI * i / (m - 1);
            switch (w)
            {
                case FFTWindow.Triangle: return 1 - Math.Abs((i - (m - 1) / 2.0) / ((m - 1) / 2.0));
                case FFTWindow.Hamming: return 0.54 - 0.46 * Math.Cos(t);
                case FFTWindow.Hanning: return 0.5 - 0.5 * Math.Cos(t);
                case FFTWindow.Blackman: return 0.42 - 0.5 * Math.Cos(t) + 0.08 * Math.Cos(2 * t);
                case FFTWindow.BlackmanHarris: return 0.35875 - 0.48829 * Math.Cos(t) + 0.14128 * Math.Cos(2 * t) - 0.01168 * Math.Cos(3 * t);
                default: return 1;
            }
        }

        static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j) { (re[i], re[j]) = (re[j], re[i]); (im[i], im[j]) = (im[j], im[i]); }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double a = -2 * Math.PI / len, wr = Math.Cos(a), wi = Math.Sin(a);
                for (int i = 0; i < n; i += len)
                {
                    double cr = 1, ci = 0;
                    for (int k = 0; k < len / 2; k++)
                    {
                        int p = i + k, q = p + len / 2;
                        double tr = re[q] * cr - im[q] * ci, ti = re[q] * ci + im[q] * cr;
                        re[q] = re[p] - tr; im[q] = im[p] - ti; re[p] += tr; im[p] += ti;
                        double nr = cr * wr - ci * wi; ci = cr * wi + ci * wr; cr = nr;
                    }
                }
            }
        }
    }

    // One stand-in microphone that records silence into a clip of the asked length.
    public static class Microphone
    {
        static AudioClip s_Clip;
        static bool s_Loop;
        static float s_Start;
        /// <summary>
        /// The device name passed to each method here is ignored; one shared clip serves whichever
        /// name is given.
        /// </summary>
        public static string[] devices => new[] { "Stand-in Microphone" };

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            s_Clip = AudioClip.Create("Microphone", Math.Max(1, lengthSec) * frequency, 1, frequency, false);
            s_Loop = loop; s_Start = Time.time;
            return s_Clip;
        }
        public static void End(string deviceName) { s_Clip = null; }
        public static bool IsRecording(string deviceName) => s_Clip != null;
        public static int GetPosition(string deviceName)
        {
            if (s_Clip == null) return 0;
            int p = (int)((Time.time - s_Start) * s_Clip.frequency);
            return s_Loop ? p % s_Clip.samples : Math.Min(p, s_Clip.samples);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
