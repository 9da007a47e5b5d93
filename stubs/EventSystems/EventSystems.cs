// Stand-in for Unity's UnityEngine.EventSystems: selection, pointer event data, handler interfaces and ExecuteEvents dispatch.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerMoveHandler : IEventSystemHandler { void OnPointerMove(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        [SerializeField] GameObject m_CurrentSelected;
        bool m_SelectionGuard;

        public static EventSystem current
        {
            get
            {
                // When no event system exists, this getter builds one on a new GameObject, unlike
                // Unity, whose getter then returns null. The setter here only replaces the field,
                // where Unity moves the given system to the front of its list.
                if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
            set { s_Current = value; }
        }

        /// <summary>
        /// The latest system to be enabled becomes current, and disabling it leaves none. Unity
        /// keeps a list in which the earliest enabled system stays current, and the next one takes
        /// over when it is disabled.
        /// </summary>
        void OnEnable() { s_Current = this; }
        void OnDisable() { if (s_Current == this) s_Current = null; }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool alreadySelecting { get { return m_SelectionGuard; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        // As Unity: the old selection gets OnDeselect, the new one OnSelect; a nested call while selecting is ignored.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A nested call returns silently here, while Unity also logs an error for it.
            if (m_SelectionGuard) return;
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_SelectionGuard = false; }
        }
    }

    public class BaseEventData
    {
        protected EventSystem m_EventSystem;
        public bool used;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public void Use() { used = true; }
        public void Reset() { used = false; }
        public GameObject selectedObject
        {
            // Without an event system, this getter gives null and the setter does nothing. Unity's
            // version goes straight through the event system without that check.
            get { return m_EventSystem == null ? null : m_EventSystem.currentSelectedGameObject; }
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public int index;
        public int depth;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        /// <summary>
        /// Valid as soon as gameObject is set, whereas Unity's RaycastResult also requires a
        /// raycaster module, a field this stub lacks.
        /// </summary>
        public bool isValid { get { return gameObject != null; } }
        public void Clear() { this = default(RaycastResult); }
        public override string ToString()
        {
            return isValid ? "Name: " + gameObject.name + "\nscreenPosition: " + screenPosition + "\nworldPosition: " + worldPosition + "\ndistance: " + distance + "\nindex: " + index + "\ndepth: " + depth : "";
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public enum FramePressState { Pressed, Released, PressedAndReleased, NotChanged }

        public int pointerId = -1;
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public Vector2 scrollDelta;
        public InputButton button;
        public int clickCount;
        public float clickTime;
        public bool dragging;
        public bool eligibleForClick;
        public bool useDragThreshold = true;
        public RaycastResult pointerCurrentRaycast;
        public RaycastResult pointerPressRaycast;
        public GameObject pointerEnter;
        public GameObject pointerPress;
        public GameObject rawPointerPress;
        public GameObject pointerDrag;
        public GameObject lastPress;
        public List<GameObject> hovered = new List<GameObject>();

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
        public bool IsScrolling() { return scrollDelta.sqrMagnitude > 0f; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        static T P<T>(BaseEventData d) where T : class { return d as T; }

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return (h, d) => h.OnPointerEnter(P<PointerEventData>(d)); } }
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return (h, d) => h.OnPointerExit(P<PointerEventData>(d)); } }
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, d) => h.OnPointerDown(P<PointerEventData>(d)); } }
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, d) => h.OnPointerUp(P<PointerEventData>(d)); } }
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, d) => h.OnPointerClick(P<PointerEventData>(d)); } }
        public static EventFunction<IPointerMoveHandler> pointerMoveHandler { get { return (h, d) => h.OnPointerMove(P<PointerEventData>(d)); } }
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get { return (h, d) => h.OnInitializePotentialDrag(P<PointerEventData>(d)); } }
        public static EventFunction<IBeginDragHandler> beginDragHandler { get { return (h, d) => h.OnBeginDrag(P<PointerEventData>(d)); } }
        public static EventFunction<IDragHandler> dragHandler { get { return (h, d) => h.OnDrag(P<PointerEventData>(d)); } }
        public static EventFunction<IEndDragHandler> endDragHandler { get { return (h, d) => h.OnEndDrag(P<PointerEventData>(d)); } }
        public static EventFunction<IDropHandler> dropHandler { get { return (h, d) => h.OnDrop(P<PointerEventData>(d)); } }
        public static EventFunction<IScrollHandler> scrollHandler { get { return (h, d) => h.OnScroll(P<PointerEventData>(d)); } }
        public static EventFunction<ISelectHandler> selectHandler { get { return (h, d) => h.OnSelect(d); } }
        public static EventFunction<IDeselectHandler> deselectHandler { get { return (h, d) => h.OnDeselect(d); } }

        static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            List<T> list = new List<T>();
            if (target == null || !target.activeInHierarchy) return list;
            foreach (Component c in target.GetComponents<Component>())
            {
                if (!(c is T)) continue;
                Behaviour b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                list.Add((T)(object)c);
            }
            return list;
        }

        // Calls the function on every active and enabled component of target that implements T; true if any did.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler { return Handlers<T>(go).Count > 0; }

        // The first object from root upwards through its parents that handles T.
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject go = GetEventHandler<T>(root);
            if (go != null) Execute(go, eventData, callbackFunction);
            return go;
        }
    }

    /// <summary>
    /// Unity's enum also has UpdateSelected, Submit, Cancel and Move, and its EventTrigger handles
    /// them, so the numbers these names get here differ from Unity's.
    /// </summary>
    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, PointerMove, InitializePotentialDrag, BeginDrag, Drag, EndDrag, Drop, Scroll, Select, Deselect }

    // Hands each event it receives to the entries wired for that type; it takes every kind, as it
    // stands in the hierarchy whether or not an entry uses the kind.
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerMoveHandler,
        IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IScrollHandler, ISelectHandler, IDeselectHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers = new List<Entry>();

        void Fire(EventTriggerType id, BaseEventData d) { foreach (Entry e in triggers.ToArray()) if (e.eventID == id) e.callback.Invoke(d); }
        public virtual void OnPointerEnter(PointerEventData d) => Fire(EventTriggerType.PointerEnter, d);
        public virtual void OnPointerExit(PointerEventData d) => Fire(EventTriggerType.PointerExit, d);
        public virtual void OnPointerDown(PointerEventData d) => Fire(EventTriggerType.PointerDown, d);
        public virtual void OnPointerUp(PointerEventData d) => Fire(EventTriggerType.PointerUp, d);
        public virtual void OnPointerClick(PointerEventData d) => Fire(EventTriggerType.PointerClick, d);
        public virtual void OnPointerMove(PointerEventData d) => Fire(EventTriggerType.PointerMove, d);
        public virtual void OnInitializePotentialDrag(PointerEventData d) => Fire(EventTriggerType.InitializePotentialDrag, d);
        public virtual void OnBeginDrag(PointerEventData d) => Fire(EventTriggerType.BeginDrag, d);
        public virtual void OnDrag(PointerEventData d) => Fire(EventTriggerType.Drag, d);
        public virtual void OnEndDrag(PointerEventData d) => Fire(EventTriggerType.EndDrag, d);
        public virtual void OnDrop(PointerEventData d) => Fire(EventTriggerType.Drop, d);
        public virtual void OnScroll(PointerEventData d) => Fire(EventTriggerType.Scroll, d);
        public virtual void OnSelect(BaseEventData d) => Fire(EventTriggerType.Select, d);
        public virtual void OnDeselect(BaseEventData d) => Fire(EventTriggerType.Deselect, d);
    }
}
