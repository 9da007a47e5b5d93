// Stand-in for the Unity engine: GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_Active = true, m_DontDestroy, m_Prefab;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, components.Any(t => typeof(RectTransform).IsAssignableFrom(t)))
        {
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineLoop.s_Roots.Add(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && !m_Destroyed && (m_Transform.m_Parent == null ? !m_Prefab : m_Transform.m_Parent.gameObject.activeInHierarchy);
        public bool isStatic { get; set; }
        /// <summary>
        /// This is always the active scene, whatever scene the object was made in; in Unity it is
        /// the scene the object belongs to, which can differ when several scenes are loaded.
        /// </summary>
        public UnityEngine.SceneManagement.Scene scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene();

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool before = activeInHierarchy;
            m_Active = value;
            if (before != activeInHierarchy) EngineLoop.ActiveChanged(this, !before);
        }
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            if (typeof(RectTransform).IsAssignableFrom(t) && !(m_Transform is RectTransform))
            {
                var rt = new RectTransform(); rt.m_GameObject = this;
                m_Transform.CopyTo(rt);
                m_Components[m_Components.IndexOf(m_Transform)] = rt; m_Transform = rt;
                return rt;
            }
            if (typeof(Transform).IsAssignableFrom(t)) return m_Transform;
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            var c = (Component)Activator.CreateInstance(t, true);
            c.m_GameObject = this;
            Cloner.SerializedDefaults(c);
            m_Components.Add(c);
            EngineLoop.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t) { foreach (Component c in m_Components) if (t.IsInstanceOfType(c) && !c.m_Destroyed) return c; return null; }
        public Component GetComponent(string type) => m_Components.FirstOrDefault(c => c.GetType().Name == type);
        public bool TryGetComponent<T>(out T c) { c = GetComponent<T>(); return c != null; }
        public T[] GetComponents<T>() => m_Components.Where(c => c is T && !c.m_Destroyed).Cast<T>().ToArray();
        public Component[] GetComponents(Type t) => m_Components.Where(c => t.IsInstanceOfType(c) && !c.m_Destroyed).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type t, bool includeInactive = false) => GetComponentsInChildren(t, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false)
        {
            var list = new List<Component>();
            Collect(this, t, includeInactive, list);
            return list.ToArray();
        }
        static void Collect(GameObject go, Type t, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents(t));
            foreach (Transform c in go.m_Transform.m_Children.ToArray()) Collect(c.gameObject, t, includeInactive, list);
        }
        public T GetComponentInParent<T>(bool includeInactive = false) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type t, bool includeInactive = false)
        {
            for (Transform p = m_Transform; p != null; p = p.m_Parent)
                if (includeInactive || p.gameObject.activeInHierarchy) { Component c = p.gameObject.GetComponent(t); if (c != null) return c; }
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            // includeInactive is ignored, so components on inactive ancestors are always returned;
            // Unity skips inactive GameObjects unless includeInactive is true.
            for (Transform p = m_Transform; p != null; p = p.m_Parent) list.AddRange(p.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public static GameObject Find(string path)
        {
            foreach (GameObject go in EngineLoop.AllSceneObjects())
                if (go.activeInHierarchy && (go.name == path || Transform.PathOf(go.m_Transform).EndsWith("/" + path.TrimStart('/')) && path.Contains("/"))) return go;
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineLoop.AllSceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().mesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            // Every primitive except the sphere gets a BoxCollider, and each gets an empty Mesh
            // named after its type; Unity gives capsules and cylinders a CapsuleCollider and
            // planes and quads a MeshCollider, and fills in real mesh geometry.
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>(); else go.AddComponent<BoxCollider>();
            return go;
        }

        public void SendMessage(string method) => SendMessage(method, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string method, object value) => SendMessage(method, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string method, SendMessageOptions options) => SendMessage(method, null, options);
        public void SendMessage(string method, object value, SendMessageOptions options)
        {
            if (!Deliver(method, value) && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
        }
        public void SendMessageUpwards(string method) => SendMessageUpwards(method, null, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string method, object value) => SendMessageUpwards(method, value, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string method, SendMessageOptions options) => SendMessageUpwards(method, null, options);
        public void SendMessageUpwards(string method, object value, SendMessageOptions options)
        {
            bool any = false;
            for (Transform p = m_Transform; p != null; p = p.m_Parent) any |= p.gameObject.Deliver(method, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
        }
        public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (Transform t in m_Transform.GetComponentsInChildren<Transform>()) any |= t.gameObject.Deliver(method, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + method + " has no receiver!");
        }
        bool Deliver(string method, object value)
        {
            if (!activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                MethodInfo m = EngineLoop.FindMethod(c.GetType(), method, value);
                if (m == null) continue;
                any = true;
                EngineLoop.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            return any;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal bool m_Awoken, m_Enabled, m_Started;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string t) => m_GameObject.tag == t;
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type t) => m_GameObject.GetComponent(t);
        public bool TryGetComponent<T>(out T c) => m_GameObject.TryGetComponent(out c);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string m) => m_GameObject.SendMessage(m);
        public void SendMessage(string m, object v) => m_GameObject.SendMessage(m, v);
        public void SendMessage(string m, object v, SendMessageOptions o) => m_GameObject.SendMessage(m, v, o);
        public void SendMessage(string m, SendMessageOptions o) => m_GameObject.SendMessage(m, o);
        public void SendMessageUpwards(string m) => m_GameObject.SendMessageUpwards(m);
        public void SendMessageUpwards(string m, object v) => m_GameObject.SendMessageUpwards(m, v);
        public void SendMessageUpwards(string m, object v, SendMessageOptions o) => m_GameObject.SendMessageUpwards(m, v, o);
        public void SendMessageUpwards(string m, SendMessageOptions o) => m_GameObject.SendMessageUpwards(m, o);
        public void BroadcastMessage(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => m_GameObject.BroadcastMessage(m, v, o);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_EnabledFlag = true;
        public bool enabled
        {
            get { return m_EnabledFlag; }
            set { if (m_EnabledFlag == value) return; m_EnabledFlag = value; EngineLoop.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled => m_EnabledFlag && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout = true;
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string method) => StartCoroutine(method, null);
        public Coroutine StartCoroutine(string method, object value)
        {
            MethodInfo m = EngineLoop.FindMethod(GetType(), method, value);
            var e = m?.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
            return e == null ? null : EngineLoop.StartCoroutine(this, e, method);
        }
        public void StopCoroutine(Coroutine c) => EngineLoop.StopCoroutines(this, x => x == c);
        public void StopCoroutine(IEnumerator e) => EngineLoop.StopCoroutines(this, x => x.m_Root == e);
        public void StopCoroutine(string method) => EngineLoop.StopCoroutines(this, x => x.m_Method == method);
        public void StopAllCoroutines() => EngineLoop.StopCoroutines(this, x => true);
        public void Invoke(string method, float time) => EngineLoop.Invoke(this, method, time, -1);
        public void InvokeRepeating(string method, float time, float rate) => EngineLoop.Invoke(this, method, time, rate);
        public void CancelInvoke() => EngineLoop.CancelInvoke(this, null);
        public void CancelInvoke(string method) => EngineLoop.CancelInvoke(this, method);
        public bool IsInvoking(string method) => EngineLoop.IsInvoking(this, method);
        public static void print(object message) => Debug.Log(message);
    }
}
