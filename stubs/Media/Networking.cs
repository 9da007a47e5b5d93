// Stand-in for UnityEngine.Networking (UnityWebRequest, UnityWebRequestTexture/Multimedia, download handlers): file:// URLs and local paths read the file, http(s) goes through HttpClient with a host map.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        // Host names the code names (lobby.example, ...) mapped to "address:port" on this machine;
        // also read from CARPET_HOSTS="host=127.0.0.1:port,...".
        public static Dictionary<string, string> HostMap = ReadHosts();
        static readonly HttpClient s_Http = new HttpClient();

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone => result != Result.InProgress;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(Uri uri) : this(uri.OriginalString) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Get(Uri uri) => Get(uri.OriginalString);

        static Dictionary<string, string> ReadHosts()
        {
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string env = Environment.GetEnvironmentVariable("CARPET_HOSTS");
            if (!string.IsNullOrEmpty(env))
                foreach (string pair in env.Split(','))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0) map[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
                }
            return map;
        }

        // The file path a URL names, or null for http(s).
        internal static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url)) return "";
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri u))
            {
                if (u.IsFile) return u.LocalPath;
                if (u.Scheme == Uri.UriSchemeHttp || u.Scheme == Uri.UriSchemeHttps) return null;
            }
            return url;
        }

        internal static async Task<(byte[] data, int code, string reason, string err)> Fetch(string url, string method)
        {
            try
            {
                var u = new Uri(url);
                var b = new UriBuilder(u);
                bool mapped = HostMap.TryGetValue(u.Authority, out string to) || HostMap.TryGetValue(u.Host, out to);
                // Only this machine is reached: a host that no setting maps here is not looked up.
                if (!mapped && !u.IsLoopback) return (null, 0, null, "Cannot resolve destination host");
                if (mapped)
                {
                    if (to.Contains("://")) { b.Scheme = to.Substring(0, to.IndexOf("://")); to = to.Substring(to.IndexOf("://") + 3); } // "http://..." serves an https URL over plain http
                    to = to.TrimEnd('/');
                    int colon = to.LastIndexOf(':');
                    if (colon > 0) { b.Host = to.Substring(0, colon); b.Port = int.Parse(to.Substring(colon + 1)); } else b.Host = to;
                }
                using (var req = new HttpRequestMessage(new HttpMethod(method ?? "GET"), b.Uri))
                {
                    using (HttpResponseMessage resp = await s_Http.SendAsync(req).ConfigureAwait(false))
                        return (await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false), (int)resp.StatusCode, resp.ReasonPhrase, null);
                }
            }
            catch (TaskCanceledException) { return (null, 0, null, "Request timeout"); }
            catch (HttpRequestException e) when (e.InnerException is SocketException s && s.SocketErrorCode == SocketError.HostNotFound) { return (null, 0, null, "Cannot resolve destination host"); }
            catch (Exception) { return (null, 0, null, "Cannot connect to destination host"); }
        }

        // Blocking fetch for worker threads (VideoPlayer.Prepare).
        internal static byte[] FetchBytes(string url, out string error)
        {
            var r = Fetch(url, "GET").GetAwaiter().GetResult();
            error = r.err ?? (r.code >= 400 ? "HTTP/1.1 " + r.code + " " + r.reason : null);
            return error == null ? r.data : null;
        }

        // Local files are read at once, http(s) on a worker; the result is applied on the main thread at the next frame.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Only the method and URL are sent: this stub has no upload handler, request headers
            // or timeout as Unity's request has.
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            string path = LocalPath(url);
            if (path != null)
            {
                byte[] data = null;
                try { data = File.ReadAllBytes(path); } catch (Exception) { }
                EngineLoop.Post(() => Finish(op, data, 200, null, data == null ? "Cannot connect to destination host" : null));
            }
            else Task.Run(async () =>
            {
                var r = await Fetch(url, method).ConfigureAwait(false);
                EngineLoop.Post(() => Finish(op, r.data, r.code, r.reason, r.err));
            });
            return op;
        }

        void Finish(UnityWebRequestAsyncOperation op, byte[] data, int code, string reason, string err)
        {
            if (err != null) { result = Result.ConnectionError; error = err; }
            else if (code >= 400) { result = Result.ProtocolError; error = "HTTP/1.1 " + code + " " + reason; downloadHandler?.Receive(data, url, false); }
            else
            {
                string bad = downloadHandler?.Receive(data, url, true);
                if (bad != null) { result = Result.DataProcessingError; error = bad; } else result = Result.Success;
            }
            op.Complete();
        }

        /// <summary>
        /// Does nothing, whereas Unity's Dispose frees the request and by default also disposes its
        /// download handler.
        /// </summary>
        public void Dispose() { }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] m_Data;
        public byte[] data => m_Data;
        /// <summary>
        /// Always decodes as UTF-8, while Unity uses the charset named in the response's
        /// Content-Type when there is one.
        /// </summary>
        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);
        public bool isDone { get; private set; }
        public string error { get; private set; }
        // Keeps the bytes and, when decode is set, decodes them; returns the decoding error or null.
        internal string Receive(byte[] d, string url, bool decode)
        {
            m_Data = d; isDone = true;
            error = decode ? Decode(d, url) : null;
            return error;
        }
        internal virtual string Decode(byte[] d, string url) => null;
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        public DownloadHandlerTexture() { }
        /// <summary>
        /// The readable flag is ignored here; in Unity a false value leaves the texture unreadable
        /// from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        internal override string Decode(byte[] d, string url)
        {
            var t = new Texture2D(2, 2);
            if (!t.LoadImage(d)) return "Failed to decode texture";
            texture = t;
            return null;
        }
        /// <summary>
        /// A request without a texture handler gives null here, where Unity throws.
        /// </summary>
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly AudioType m_Type;
        public AudioClip audioClip { get; private set; }
        /// <summary>
        /// The URL argument is unused in both constructors.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType) { m_Type = audioType; }
        public DownloadHandlerAudioClip(Uri uri, AudioType audioType) { m_Type = audioType; }
        internal override string Decode(byte[] d, string url)
        {
            // Only AudioType.MPEG is decoded; every other type, including WAV or OGGVORBIS that
            // Unity decodes, fails with this error.
            audioClip = m_Type == AudioType.MPEG ? AudioClip.DecodeMp3(d, Path.GetFileNameWithoutExtension(UnityWebRequest.LocalPath(url) ?? new Uri(url).AbsolutePath)) : null;
            return audioClip == null ? "Failed to decode audio" : null;
        }
        /// <summary>
        /// A missing or different handler gives null here, where Unity throws.
        /// </summary>
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(Uri uri) => GetTexture(uri.OriginalString, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture(!nonReadable) };
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
        public static UnityWebRequest GetAudioClip(Uri uri, AudioType audioType) => GetAudioClip(uri.OriginalString, audioType);
    }
}
