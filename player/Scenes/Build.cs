// Helpers the scene builders share: UI objects, prefabs and inspector-style event wiring.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class Build
    {
        /// <summary>A UI object (RectTransform) of the given size under parent, with the given components.</summary>
        public static GameObject UI(string name, Transform parent, float width, float height, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>Fills the parent (anchors at its corners, no margin).</summary>
        public static RectTransform Stretch(GameObject go)
        {
            var rt = (RectTransform)go.transform;
            rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.sizeDelta = Vector2.zero; rt.anchoredPosition = Vector2.zero;
            return rt;
        }

        /// <summary>Places a UI object by its anchored position.</summary>
        public static GameObject At(GameObject go, float x, float y) { ((RectTransform)go.transform).anchoredPosition = new Vector2(x, y); return go; }

        /// <summary>The screen-space canvas: its rect is the screen, its origin the screen's corner.</summary>
        public static GameObject Canvas(string name = "Canvas")
        {
            GameObject go = UI(name, null, Screen.width, Screen.height, typeof(Canvas), typeof(GraphicRaycaster));
            go.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            return go;
        }

        public static TMP_Text Text(string name, Transform parent, string text = "", float width = 160, float height = 30)
        {
            var t = UI(name, parent, width, height, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            t.text = text;
            return t;
        }

        public static TMP_InputField Input(string name, Transform parent, float width = 160, float height = 30)
        {
            GameObject go = UI(name, parent, width, height, typeof(Image), typeof(TMP_InputField));
            var f = go.GetComponent<TMP_InputField>();
            f.textComponent = Text("Text", go.transform, "", width, height);
            return f;
        }

        public static Button Button(string name, Transform parent, string label, float width = 120, float height = 30)
        {
            GameObject go = UI(name, parent, width, height, typeof(Image), typeof(Button));
            Text("Text", go.transform, label, width, height);
            return go.GetComponent<Button>();
        }

        /// <summary>Takes the object out of the scene as a template for Instantiate.</summary>
        public static GameObject Prefab(GameObject go) => EngineLoop.MakePrefab(go);

        /// <summary>A persistent listener, as wired in the inspector.</summary>
        public static void On(UnityEventBase ev, UnityEngine.Object target, string method) => ev.AddPersistent(target, method);
        public static void On(UnityEventBase ev, UnityEngine.Object target, string method, object argument) => ev.AddPersistent(target, method, argument);

        /// <summary>An entry of go's EventTrigger (added if it has none) whose event type calls the method, as wired in the inspector.</summary>
        public static void Trigger(GameObject go, EventTriggerType type, UnityEngine.Object target, string method)
        {
            var entry = new EventTrigger.Entry { eventID = type };
            On(entry.callback, target, method);
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            (trigger != null ? trigger : go.AddComponent<EventTrigger>()).triggers.Add(entry);
        }
    }
}
