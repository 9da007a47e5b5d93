// Stand-in for Unity's VideoPlayer: width, height and length come from the MP4 header (mvhd/tkhd boxes), frames stay blank, time advances while playing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        public VideoSource source = VideoSource.Url;
        public string url;
        public bool playOnAwake = true, isLooping;
        public VideoRenderMode renderMode = VideoRenderMode.RenderTexture;
        public RenderTexture targetTexture;
        public VideoAudioOutputMode audioOutputMode = VideoAudioOutputMode.AudioSource;
        [NonSerialized] AudioSource m_Audio;
        [NonSerialized] bool m_Prepared, m_Preparing, m_Playing;
        [NonSerialized] double m_Time, m_Length;
        [NonSerialized] float m_Since;
        [NonSerialized] uint m_Width, m_Height;

        static readonly HashSet<VideoPlayer> s_Playing = new HashSet<VideoPlayer>();
        static bool s_Hooked;

        public bool isPrepared => m_Prepared;
        public bool isPlaying => m_Playing && m_Prepared;
        public uint width => m_Width;
        public uint height => m_Height;
        public double length => m_Length;
        public double time
        {
            get { Advance(); return m_Time; }
            set { Advance(); m_Time = Math.Max(0, Math.Min(value, m_Length)); }
        }
        /// <summary>
        /// Only remembers the source in this stub: no sound is ever played, and trackIndex is
        /// ignored, unlike Unity, which routes the chosen audio track to that AudioSource.
        /// </summary>
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { m_Audio = source; }
        public AudioSource GetTargetAudioSource(ushort trackIndex) => m_Audio;

        // Reads the header (a URL off the main thread); prepareCompleted fires on the main thread.
        public void Prepare()
        {
            if (m_Prepared || m_Preparing) return;
            m_Preparing = true;
            string u = url;
            Action read = () =>
            {
                string err = null; double len = 0; uint w = 0, h = 0;
                try
                {
                    string path = UnityWebRequest.LocalPath(u);
                    byte[] data = path == null ? UnityWebRequest.FetchBytes(u, out err) : null;
                    if (err == null)
                        using (Stream s = path != null ? (Stream)File.OpenRead(path) : new MemoryStream(data))
                            if (!Mp4Header(s, out len, out w, out h)) err = "not an MP4 file";
                }
                catch (Exception e) { err = e.Message; }
                EngineLoop.Post(() =>
                {
                    m_Preparing = false;
                    // A failure here only logs a warning and leaves isPrepared false, unlike
                    // Unity, which reports it through the VideoPlayer's errorReceived event.
                    if (err != null) { Debug.LogWarning("VideoPlayer cannot play " + u + ": " + err); return; }
                    m_Length = len; m_Width = w; m_Height = h; m_Prepared = true;
                    if (m_Playing) { m_Since = Time.time; Hook(); }
                    prepareCompleted?.Invoke(this);
                });
            };
            // A local file's header is read at once, so the outcome never depends on the machine's load.
            if (UnityWebRequest.LocalPath(u) != null) read(); else Task.Run(read);
        }

        public void Play()
        {
            Advance();
            m_Playing = true; m_Since = Time.time;
            if (!m_Prepared) Prepare(); else Hook();
        }
        public void Pause() { Advance(); m_Playing = false; }
        public void Stop() { m_Playing = false; m_Time = 0; }

        void Hook()
        {
            s_Playing.Add(this);
            if (!s_Hooked) { s_Hooked = true; EngineLoop.EndOfFrame += () => { foreach (VideoPlayer v in new List<VideoPlayer>(s_Playing)) if (v == null) s_Playing.Remove(v); else v.Advance(); }; }
        }

        // Moves time on while playing; at the end it loops or stops as Stop does (back to 0), and loopPointReached fires.
        void Advance()
        {
            if (!m_Playing || !m_Prepared) { s_Playing.Remove(this); return; }
            double t = m_Time + (Time.time - m_Since);
            m_Since = Time.time;
            if (m_Length > 0 && t >= m_Length)
            {
                if (isLooping) t %= m_Length; else { t = 0; m_Playing = false; s_Playing.Remove(this); }
                m_Time = t;
                try { loopPointReached?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
                return;
            }
            m_Time = t;
        }

        // Walks the ISO boxes: length from moov/mvhd, size from the first tkhd with a picture.
        internal static bool Mp4Header(Stream s, out double length, out uint width, out uint height)
        {
            double len = -1; uint w = 0, h = 0;
            var b = new byte[112];
            void Walk(long pos, long end)
            {
                while (pos + 8 <= end)
                {
                    s.Position = pos;
                    if (s.Read(b, 0, 16) < 8) return;
                    long size = U32(b, 0), head = 8;
                    string type = System.Text.Encoding.ASCII.GetString(b, 4, 4);
                    if (size == 1) { size = (long)U64(b, 8); head = 16; }
                    else if (size == 0) size = end - pos;
                    if (size < head || pos + size > end) size = end - pos;
                    if (type == "moov" || type == "trak" || type == "mdia" || type == "minf" || type == "edts") Walk(pos + head, pos + size);
                    else if (type == "mvhd" || (type == "tkhd" && w == 0))
                    {
                        s.Position = pos + head;
                        int n = s.Read(b, 0, (int)Math.Min(b.Length, size - head));
                        bool v1 = b[0] == 1;
                        if (type == "mvhd" && n >= 32)
                        {
                            long scale = U32(b, v1 ? 20 : 12);
                            ulong dur = v1 ? U64(b, 24) : (ulong)U32(b, 16);
                            if (scale > 0) len = (double)dur / scale;
                        }
                        else if (type == "tkhd" && n >= (v1 ? 96 : 84))
                        {
                            int o = v1 ? 88 : 76;
                            w = (uint)(U32(b, o) >> 16); h = (uint)(U32(b, o + 4) >> 16);
                            if (h == 0) w = 0;
                        }
                    }
                    pos += size;
                }
            }
            Walk(0, s.Length);
            length = Math.Max(0, len); width = w; height = h;
            return len >= 0;
        }
        static long U32(byte[] b, int p) => ((long)b[p] << 24) | ((long)b[p + 1] << 16) | ((long)b[p + 2] << 8) | b[p + 3];
        static ulong U64(byte[] b, int p) => ((ulong)U32(b, p) << 32) | (ulong)U32(b, p + 4);
    }
}
