using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>Runs one scene in the player with its own persistentDataPath, and keeps what was logged.</summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "carpet-test-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> Log = new List<string>();
    protected Player.Player P;

    protected SceneTest() { Directory.CreateDirectory(Data); Debug.Logged += OnLog; }
    void OnLog(LogType t, string s) { lock (Log) Log.Add(t == LogType.Log ? s : t + ": " + s); }

    protected void Start(string scene) { P = new Player.Player(Data); P.Load(scene); }
    protected string Run(params string[] lines) { string o = ""; foreach (string l in lines) o += P.Run(l); return o; }
    protected static GameObject Find(string path) => Player.Player.Find(path);
    /// <summary>The command that moves the pointer onto the object, where a user would point at it.</summary>
    protected static string MouseOn(string path) { Vector2 p = Player.Player.ScreenPoint(Find(path)); return FormattableString.Invariant($"mouse {p.x} {p.y}"); }
    protected string File(string name, string text) { string p = Path.Combine(Data, name); System.IO.File.WriteAllText(p, text); return p; }

    public void Dispose()
    {
        Debug.Logged -= OnLog;
        if (P != null && !P.Quit) P.Run("quit");
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }
}
