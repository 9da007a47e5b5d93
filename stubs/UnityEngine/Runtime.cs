// Stand-in for the Unity engine: Debug, Time, Input, Application, Screen, PlayerPrefs, Resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Static imitations of Unity's runtime services that run without an engine: logging writes to
    /// the console and raises Logged, Time moves only when Advance is called, PlayerPrefs keeps an
    /// XML file under persistentDataPath, and Resources hands every load to the Loader delegate.
    /// </summary>
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Every line logged goes here too (the player prints, tests read).</summary>
        public static event Action<LogType, string> Logged;
        static void Write(LogType t, object message)
        {
            string s = message?.ToString() ?? "Null";
            Console.Out.WriteLine(t == LogType.Log ? s : t + ": " + s);
            Logged?.Invoke(t, s);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception e) => Write(LogType.Exception, e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        /// <summary>
        /// The DrawLine and DrawRay overloads have empty bodies here, unlike Unity, which draws
        /// debug lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c, float t) { }
    }

    public static class Time
    {
        public static float time { get; private set; }
        /// <summary>
        /// In this stub, deltaTime and time ignore timeScale, and smoothDeltaTime and
        /// realtimeSinceStartup only repeat the last step and the game clock. Unity scales the
        /// first two, smooths smoothDeltaTime and reads wall-clock time for realtimeSinceStartup.
        /// </summary>
        public static float deltaTime => m_InFixed ? fixedDeltaTime : m_Delta;
        public static float unscaledDeltaTime => m_Delta;
        public static float smoothDeltaTime => m_Delta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float unscaledTime => time;
        public static float timeSinceLevelLoad => time - m_LevelStart;
        public static float realtimeSinceStartup => time;
        public static int frameCount => EngineLoop.FrameCount;
        internal static bool m_InFixed;
        static float m_Delta, m_LevelStart;
        internal static void Advance(float dt) { m_Delta = dt; time += dt; }
        internal static void LevelLoaded() { m_LevelStart = time; }
        internal static void Reset() { time = 0; fixedTime = 0; m_Delta = 0; m_LevelStart = 0; }
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "carpet");
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string dataPath { get; set; } = AppContext.BaseDirectory;
        public static string temporaryCachePath => Path.GetTempPath();
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        public static string productName => "Carpet";
        public static string companyName => "";
        public static string unityVersion => "stand-in";
        public static bool quitRequested { get; internal set; }
        public static event Action quitting;
        public static void Quit() { Quit(0); }
        public static void Quit(int code) { quitRequested = true; EngineLoop.Quit(); quitting?.Invoke(); }
        /// <summary>
        /// This stub only logs the URL, unlike Unity, which opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, LinuxPlayer, LinuxEditor, IPhonePlayer, Android, WebGLPlayer }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi => 96;
        public static bool fullScreen { get; set; }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string s_Path;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.xml");
        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null && s_Path == FilePath) return s_Values;
                s_Path = FilePath; s_Values = new Dictionary<string, string>();
                if (File.Exists(s_Path))
                    foreach (XElement e in XDocument.Load(s_Path).Root.Elements("pref")) s_Values[(string)e.Attribute("key")] = e.Value;
                return s_Values;
            }
        }
        /// <summary>
        /// Every set, delete and clear rewrites the whole XML file at once, unlike Unity, which
        /// keeps changes in memory until Save or quit.
        /// </summary>
        static void Set(string key, string v) { Values[key] = v; Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            new XDocument(new XElement("prefs", Values.Select(kv => new XElement("pref", new XAttribute("key", kv.Key), kv.Value)))).Save(FilePath);
        }
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void SetString(string key, string v) => Set(key, v ?? "");
        public static void SetInt(string key, int v) => Set(key, v.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float v) => Set(key, v.ToString("R", CultureInfo.InvariantCulture));
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string def) => Values.TryGetValue(key, out string v) ? v : def;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int def) => Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : def;
        public static float GetFloat(string key) => GetFloat(key, 0);
        public static float GetFloat(string key, float def) => Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : def;
    }

    public static class Resources
    {
        /// <summary>Makers of the assets the player ships, by name (missing art is a blank placeholder).</summary>
        public static Func<string, Type, Object> Loader;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type t) => Loader?.Invoke(path, t);
        /// <summary>
        /// Returns at most the one asset at exactly this path, unlike Unity, which loads every
        /// asset in the folder at path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { T one = Load<T>(path); return one == null ? new T[0] : new[] { one }; }
        /// <summary>
        /// Completes at once without unloading anything.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        public TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
    public enum CursorLockMode { None, Locked, Confined }
}
