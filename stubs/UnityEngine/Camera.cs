// Stand-in for the Unity engine: Camera (real projection maths, no rendering), Animator, scenes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5, depth;
        public bool orthographic;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        public int cullingMask = -1;
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        public static Camera current => main;
        public int pixelWidth => targetTexture ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture ? targetTexture.height : Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;
        public Rect pixelRect => new Rect(0, 0, pixelWidth, pixelHeight);
        /// <summary>
        /// Draws nothing in this stub, while Unity renders the camera's view when this is called.
        /// </summary>
        public void Render() { }

        public Ray ViewportPointToRay(Vector3 v)
        {
            if (orthographic)
            {
                Vector3 o = transform.TransformPoint(new Vector3((v.x - 0.5f) * 2 * orthographicSize * aspect, (v.y - 0.5f) * 2 * orthographicSize, nearClipPlane));
                return new Ray(o, transform.forward);
            }
            float h = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            Vector3 dir = new Vector3((v.x * 2 - 1) * h * aspect, (v.y * 2 - 1) * h, 1);
            return new Ray(transform.position, transform.TransformDirection(dir));
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            if (orthographic) return new Vector3(l.x / (2 * orthographicSize * aspect) + 0.5f, l.y / (2 * orthographicSize) + 0.5f, l.z);
            float h = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            if (Math.Abs(l.z) < 1e-6f) l.z = 1e-6f;
            return new Vector3(l.x / (l.z * h * aspect) / 2 + 0.5f, l.y / (l.z * h) / 2 + 0.5f, l.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
        public Vector3 ViewportToWorldPoint(Vector3 v) => ViewportPointToRay(v).GetPoint(v.z);
        public Vector3 ScreenToWorldPoint(Vector3 p) { Vector3 v = ScreenToViewportPoint(p); Ray r = ViewportPointToRay(v); return orthographic ? r.origin + r.direction * (p.z - nearClipPlane) : transform.position + Quaternion.Inverse(Quaternion.identity) * (r.direction / Vector3.Dot(r.direction, transform.forward)) * p.z; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        public bool applyRootMotion;
        public void SetBool(string n, bool v) => m_Params[n] = v;
        public bool GetBool(string n) => m_Params.TryGetValue(n, out object v) && (bool)v;
        public void SetFloat(string n, float v) => m_Params[n] = v;
        public float GetFloat(string n) => m_Params.TryGetValue(n, out object v) ? (float)v : 0;
        public void SetInteger(string n, int v) => m_Params[n] = v;
        public int GetInteger(string n) => m_Params.TryGetValue(n, out object v) ? (int)v : 0;
        public void SetTrigger(string n) => m_Params[n] = true;
        public void ResetTrigger(string n) => m_Params.Remove(n);
        public void Play(string state) => m_Params["@state"] = state;
        /// <summary>
        /// This uses string.GetHashCode, which .NET may vary between runs and which gives other
        /// numbers than Unity's hash. Compare hashes only against values made by this same method.
        /// </summary>
        public static int StringToHash(string n) => n.GetHashCode();
    }
    public class RuntimeAnimatorController : Object { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public string path => "Assets/Scenes/" + name + ".unity";
        /// <summary>
        /// This is always true in this stub, while Unity reports whether the scene is actually
        /// loaded.
        /// </summary>
        public bool isLoaded => true;
        public bool IsValid() => name != null;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() => EngineLoop.s_Roots.Where(g => !g.m_Prefab && !g.m_Destroyed).ToArray();
    }

    public static class SceneManager
    {
        /// <summary>The build's scenes in order, each with the builder that makes its objects (the player fills this).</summary>
        public static readonly List<KeyValuePair<string, Action>> Scenes = new List<KeyValuePair<string, Action>>();
        static Scene s_Active;
        static int s_Pending = -1;
        static bool s_Hooked;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCountInBuildSettings => Scenes.Count;
        public static int sceneCount => 1;
        public static Scene GetActiveScene() => s_Active;
        public static Scene GetSceneByBuildIndex(int i) => new Scene { name = Scenes[i].Key, buildIndex = i };

        public static void LoadScene(string name) => LoadScene(IndexOf(name));
        /// <summary>
        /// The mode is ignored here, so Additive still unloads the current scene through LoadNow,
        /// unlike Unity, which keeps it loaded.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode) => LoadScene(IndexOf(name));
        public static void LoadScene(int index)
        {
            if (index < 0 || index >= Scenes.Count) { Debug.LogError("Scene '" + index + "' couldn't be loaded because it has not been added to the build settings"); return; }
            s_Pending = index;
            if (!s_Hooked) { s_Hooked = true; EngineLoop.EndOfFrame += LoadPending; }
        }
        public static AsyncOperation LoadSceneAsync(string name) { var op = new AsyncOperation(); LoadScene(name); EngineLoop.Post(op.Complete); return op; }
        public static AsyncOperation LoadSceneAsync(int index) { var op = new AsyncOperation(); LoadScene(index); EngineLoop.Post(op.Complete); return op; }
        static int IndexOf(string name)
        {
            name = System.IO.Path.GetFileNameWithoutExtension(name);
            return Scenes.FindIndex(s => s.Key == name);
        }
        static void LoadPending()
        {
            if (s_Pending < 0) return;
            int i = s_Pending; s_Pending = -1;
            LoadNow(i);
        }
        /// <summary>Destroys the current scene (not DontDestroyOnLoad objects) and builds scene i at once.</summary>
        public static void LoadNow(int i)
        {
            EngineLoop.UnloadScene();
            s_Active = new Scene { name = Scenes[i].Key, buildIndex = i };
            EngineLoop.Building = true;
            try { Scenes[i].Value(); }
            finally { EngineLoop.FinishBuild(); }
            Time.LevelLoaded();
            sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single);
        }
        public static void LoadNow(string name) { int i = IndexOf(name); if (i < 0) throw new ArgumentException("no scene " + name); LoadNow(i); }
    }
}

namespace UnityEngine
{
    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int i) => i >= 0 && i < SceneManagement.SceneManager.Scenes.Count ? "Assets/Scenes/" + SceneManagement.SceneManager.Scenes[i].Key + ".unity" : "";
    }
}
