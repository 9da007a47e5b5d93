// Stand-in for the Unity engine: the player loop (lifecycle messages, frames, coroutines, Invoke,
// deferred Destroy, main-thread continuations). The console player drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static List<GameObject> s_Roots = new List<GameObject>();
        internal static List<Object> s_Assets = new List<Object>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> s_Destroys = new List<(Object, float)>();
        static readonly List<(MonoBehaviour mb, string method, float at, float rate)> s_Invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly Queue<Action> s_Posted = new Queue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static MainThreadContext s_Context;
        static float s_FixedAccumulator;

        /// <summary>While true (a scene is being built) nothing is woken.</summary>
        public static bool Building { get; set; }
        /// <summary>Seconds one frame lasts.</summary>
        public static float FrameTime = 1f / 60f;
        public static int FrameCount { get; private set; }
        /// <summary>Called at each fixed step after FixedUpdate (physics).</summary>
        public static event Action FixedStep;
        /// <summary>Called at the end of each frame, after the destroys (scene loading, input reset).</summary>
        public static event Action EndOfFrame;

        public static void Post(Action a) { lock (s_Posted) s_Posted.Enqueue(a); }

        public static void InstallContext()
        {
            if (s_Context == null) s_Context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(s_Context);
        }

        /// <summary>Forgets every object (a fresh engine for a test).</summary>
        public static void Reset()
        {
            foreach (GameObject g in s_Roots.ToArray()) g.m_Destroyed = true;
            s_Roots.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Destroys.Clear(); s_Invokes.Clear();
            lock (s_Posted) s_Posted.Clear();
            Time.Reset(); FrameCount = 0; s_FixedAccumulator = 0; Building = false; Application.quitRequested = false;
        }

        public static IEnumerable<GameObject> AllSceneObjects()
        {
            foreach (GameObject r in s_Roots.ToArray())
                if (!r.m_Prefab && !r.m_Destroyed)
                    foreach (GameObject g in Walk(r)) yield return g;
        }
        static IEnumerable<GameObject> Walk(GameObject g)
        {
            yield return g;
            foreach (Transform c in g.m_Transform.m_Children.ToArray()) foreach (GameObject d in Walk(c.gameObject)) yield return d;
        }

        /// <summary>Takes a hierarchy out of the scene as a prefab template: never woken, never found.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.transform.SetParent(null, false);
            go.m_Prefab = true;
            return go;
        }

        /// <summary>Ends a scene build: every active object gets Awake then OnEnable in hierarchy order.</summary>
        public static void FinishBuild()
        {
            Building = false;
            foreach (GameObject r in s_Roots.ToArray()) if (r.activeInHierarchy) Wake(r);
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            if (!Building && c.m_GameObject.activeInHierarchy) WakeComponent(c);
        }

        static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray()) { if (!go.activeInHierarchy) return; WakeComponent(c); }
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) Wake(t.gameObject);
        }
        static void WakeComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken) { c.m_Awoken = true; Message(c, "Awake"); }
            if (c is Behaviour b && b.enabled && !c.m_Enabled && c.m_GameObject.activeInHierarchy) { c.m_Enabled = true; Message(c, "OnEnable"); }
        }
        static void Sleep(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c.m_Enabled) { c.m_Enabled = false; Message(c, "OnDisable"); }
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) Sleep(t.gameObject);
            s_Coroutines.RemoveAll(k => k.m_Owner != null && k.m_Owner.m_GameObject == go);
        }
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (Building || go.m_Prefab) return;
            if (nowActive) Wake(go); else Sleep(go);
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (Building || b.m_GameObject == null || !b.m_GameObject.activeInHierarchy) return;
            if (b.enabled) WakeComponent(b);
            else if (b.m_Enabled) { b.m_Enabled = false; Message(b, "OnDisable"); }
        }

        public static MethodInfo FindMethod(Type t, string name, object arg = null)
        {
            var key = (t, name + (arg == null ? "" : "/1"));
            if (s_Methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type k = t; k != null && m == null; k = k.BaseType)
                foreach (MethodInfo c in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (c.Name == name && !c.IsGenericMethodDefinition && (c.GetParameters().Length == 0 || (c.GetParameters().Length == 1 && (arg == null || c.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))))
                    { if (m == null || (arg != null) == (c.GetParameters().Length == 1)) m = c; }
            return s_Methods[key] = m;
        }
        internal static void Message(Component c, string name)
        {
            if (!(c is MonoBehaviour)) return;
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m != null && m.GetParameters().Length == 0) Call(c, m, null);
        }
        public static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                object r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb && m.Name == "Start") StartCoroutine(mb, e);
                return r;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }
        public static void Run(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        static bool Live(MonoBehaviour mb) => !mb.m_Destroyed && mb.enabled && mb.m_Awoken && mb.m_GameObject.activeInHierarchy;

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            InstallContext();
            Physics.Hook();
            FrameCount++;
            Time.Advance(FrameTime);
            s_FixedAccumulator += FrameTime;
            while (s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.m_InFixed = true; Time.fixedTime += Time.fixedDeltaTime;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (mb.m_Started && Live(mb)) Message(mb, "FixedUpdate");
                FixedStep?.Invoke();
                Time.m_InFixed = false;
            }
            // Start runs only after this frame's fixed steps, and FixedUpdate above needs
            // m_Started, so a new behaviour gets its first FixedUpdate a frame later. In Unity's
            // order, Start comes before FixedUpdate.
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Started && Live(mb)) { mb.m_Started = true; Message(mb, "Start"); }
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (mb.m_Started && Live(mb)) Message(mb, "Update");
            RunInvokes();
            StepCoroutines(false);
            Pump();
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (mb.m_Started && Live(mb)) Message(mb, "LateUpdate");
            StepCoroutines(true);
            RunDestroys();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            // The layout groups place their children once the frame's changes and destroys are done, as uGUI does before drawing.
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (mb is UI.LayoutGroup g && Live(mb)) Run(g.SetLayout);
            EndOfFrame?.Invoke();
        }

        public static void Pump()
        {
            while (true)
            {
                Action a;
                lock (s_Posted) { if (s_Posted.Count == 0) return; a = s_Posted.Dequeue(); }
                Run(a);
            }
        }

        // ---- Invoke ----
        internal static void Invoke(MonoBehaviour mb, string method, float time, float rate) => s_Invokes.Add((mb, method, Time.time + time, rate));
        internal static void CancelInvoke(MonoBehaviour mb, string method) => s_Invokes.RemoveAll(i => i.mb == mb && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => s_Invokes.Any(i => i.mb == mb && i.method == method);
        static void RunInvokes()
        {
            foreach (var i in s_Invokes.ToArray())
            {
                if (i.at > Time.time + 1e-5f) continue;
                s_Invokes.Remove(i);
                if (i.mb.m_Destroyed) continue;
                if (i.rate >= 0) s_Invokes.Add((i.mb, i.method, i.at + Math.Max(i.rate, 1e-3f), i.rate));
                if (i.mb.m_GameObject.activeInHierarchy) { MethodInfo m = FindMethod(i.mb.GetType(), i.method); if (m != null) Call(i.mb, m, null); }
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method = null)
        {
            if (routine == null) return null;
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_Method = method };
            c.m_Stack.Push(routine);
            if (owner != null && !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                c.m_Done = true; return c;
            }
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in s_Coroutines.Where(k => k.m_Owner == owner && which(k)).ToArray()) { c.m_Done = true; s_Coroutines.Remove(c); }
        }
        static bool Waiting(Coroutine c, bool endOfFrame)
        {
            object w = c.m_Wait;
            switch (w)
            {
                case null: return endOfFrame;
                case WaitForEndOfFrame _: return !endOfFrame;
                case WaitForSeconds s: return endOfFrame || Time.time < c.m_WaitStart + s.m_Seconds - 1e-5f;
                case Coroutine other: return !other.m_Done;
                case AsyncOperation op: return !op.isDone;
                case CustomYieldInstruction y: return y.keepWaiting;
                // Unity has no such case: a yielded Task there is treated like any unknown value
                // and waits a single frame.
                case System.Threading.Tasks.Task t: return !t.IsCompleted;
                // WaitForFixedUpdate falls here and resumes after Update like a null yield, while
                // Unity resumes it after the next FixedUpdate.
                default: return endOfFrame;
            }
        }
        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_Started == FrameCount && !(c.m_Wait is WaitForEndOfFrame)) continue;
                if (c.m_Owner != null && (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy)) { c.m_Done = true; s_Coroutines.Remove(c); continue; }
                if (Waiting(c, endOfFrame)) continue;
                Advance(c);
            }
        }
        static void Advance(Coroutine c)
        {
            c.m_Started = FrameCount;
            while (c.m_Stack.Count > 0)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; c.m_Stack.Clear(); break; }
                if (c.m_Done) return;
                if (!more) { c.m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = y; c.m_WaitStart = Time.time;
                if (y is Coroutine k && k.m_Done) continue;
                if (y is AsyncOperation op && op.isDone) { c.m_Wait = null; return; }
                return;
            }
            c.m_Done = true; s_Coroutines.Remove(c);
        }

        // ---- destroy ----
        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            // While a scene is being built, the object goes at once. Unity always defers Destroy
            // until after the current frame's updates.
            if (Building) { DestroyNow(obj); return; }
            s_Destroys.Add((obj, Time.time + t));
        }
        static void RunDestroys()
        {
            foreach (var d in s_Destroys.ToArray())
                if (d.at <= Time.time + 1e-5f) { s_Destroys.Remove(d); DestroyNow(d.obj); }
        }
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            if (obj is Transform tr) obj = tr.gameObject;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Sleep(go);
                Kill(go);
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                else s_Roots.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c.m_Enabled) { c.m_Enabled = false; Message(c, "OnDisable"); }
                if (c.m_Awoken) Message(c, "OnDestroy");
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
                s_Coroutines.RemoveAll(k => k.m_Owner == c);
            }
            else { obj.m_Destroyed = true; s_Assets.Remove(obj); }
        }
        static void Kill(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray()) { if (c.m_Awoken) Message(c, "OnDestroy"); c.m_Destroyed = true; }
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) Kill(t.gameObject);
            go.m_Destroyed = true;
            s_Coroutines.RemoveAll(k => k.m_Owner != null && k.m_Owner.m_GameObject == go);
        }

        /// <summary>Destroys the scene's objects but the DontDestroyOnLoad ones (scene change).</summary>
        public static void UnloadScene()
        {
            foreach (GameObject r in s_Roots.ToArray()) if (!r.m_DontDestroy) DestroyNow(r);
            s_Destroys.Clear();
        }

        public static void Quit()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (!mb.m_Destroyed && mb.m_Awoken) Message(mb, "OnApplicationQuit");
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => EngineLoop.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_Method;
        internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_WaitStart;
        internal bool m_Done;
        internal int m_Started = -1;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        float m_End = -1;
        public override bool keepWaiting { get { if (m_End < 0) m_End = Time.realtimeSinceStartup + waitTime; return Time.realtimeSinceStartup < m_End - 1e-5f; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        /// <summary>
        /// Setting this to false holds nothing back here, since Complete ignores it. In Unity, the
        /// load stops at 0.9 progress until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; progress = 1; completed?.Invoke(this); }
    }
}
