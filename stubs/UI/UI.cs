// Stand-in for Unity's UnityEngine.UI (uGUI): graphics and selectables as plain value holders; layout groups place their children.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        [SerializeField] protected bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Texture mainTexture { get { return m_Material != null ? m_Material.mainTexture : null; } }
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        /// <summary>
        /// These do nothing here. In uGUI the first two queue the graphic for a layout or mesh
        /// rebuild, and SetNativeSize resizes the RectTransform to the pixel size of the sprite or
        /// texture.
        /// </summary>
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] protected bool m_Maskable = true;
        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField] protected Sprite m_Sprite;
        [SerializeField] protected Type m_Type = Type.Simple;
        [SerializeField] protected FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] protected float m_FillAmount = 1f;
        [SerializeField] protected bool m_PreserveAspect;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        /// <summary>
        /// overrideSprite is the same slot as sprite here, so setting it replaces the sprite. In
        /// uGUI it is a separate slot that is shown in place of sprite while set, and sprite stays
        /// unchanged.
        /// </summary>
        public Sprite overrideSprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
        public override Texture mainTexture { get { return m_Sprite != null ? m_Sprite.texture : base.mainTexture; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] protected Texture m_Texture;
        [SerializeField] protected Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
        public override Texture mainTexture { get { return m_Texture != null ? m_Texture : base.mainTexture; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] protected int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
    }

    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] protected bool m_Interactable = true;
        [SerializeField] protected Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        /// <summary>
        /// Only the field is checked. uGUI also returns false when a parent CanvasGroup has
        /// interactable off.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }
        public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] protected ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] protected bool m_IsOn;
        [SerializeField] protected ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (notify) m_OnValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] protected float m_MinValue = 0f;
        [SerializeField] protected float m_MaxValue = 1f;
        [SerializeField] protected bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] protected SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, true); } }
        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }
        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }
        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        // Clamps to the range and rounds for whole numbers; notifies only on a change, as Unity does.
        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] protected RectTransform m_Content;
        [SerializeField] protected RectTransform m_Viewport;
        /// <summary>
        /// The position is a stored value, starting at (0, 1), and is not worked out from where the
        /// content sits as it is in uGUI. There is no dragging or inertia either.
        /// </summary>
        [SerializeField] protected Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] protected ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 normalizedPosition { get { return m_NormalizedPosition; } set { SetNormalizedPosition(value); } }
        public float horizontalNormalizedPosition { get { return m_NormalizedPosition.x; } set { SetNormalizedPosition(new Vector2(value, m_NormalizedPosition.y)); } }
        public float verticalNormalizedPosition { get { return m_NormalizedPosition.y; } set { SetNormalizedPosition(new Vector2(m_NormalizedPosition.x, value)); } }

        // Moves the content by the part of it that the viewport hides, and tells the listeners of a change.
        void SetNormalizedPosition(Vector2 value)
        {
            if (value == m_NormalizedPosition) return;
            if (m_Content != null && m_Viewport != null)
            {
                Vector2 hidden = Vector2.Max(Vector2.zero, m_Content.rect.size - m_Viewport.rect.size);
                m_Content.anchoredPosition += Vector2.Scale(m_NormalizedPosition - value, hidden);
            }
            m_NormalizedPosition = value;
            m_OnValueChanged.Invoke(value);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour { }

    /// <summary>
    /// Stores its settings only. uGUI's Shadow and Outline add offset copies of the graphic's
    /// vertices to its mesh, and nothing does that here.
    /// </summary>
    public class Shadow : BaseMeshEffect
    {
        [SerializeField] protected Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] protected Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] protected bool m_UseGraphicAlpha = true;

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
        public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
        public bool useGraphicAlpha { get { return m_UseGraphicAlpha; } set { m_UseGraphicAlpha = value; } }
    }

    public class Outline : Shadow { }

    // Layout groups place their active children from the top left (no padding, upper-left alignment, children keep
    // their own size but in a grid); the engine loop lays every live group out each frame at its end, as uGUI
    // rebuilds layout before drawing.
    public abstract class LayoutGroup : UIBehaviour
    {
        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                // Children with a LayoutElement whose ignoreLayout is on are still placed, where
                // uGUI leaves them alone.
                foreach (Transform t in transform) if (t is RectTransform r && t.gameObject.activeSelf) list.Add(r);
                return list;
            }
        }

        public abstract void SetLayout();

        // As uGUI drives a child: anchored at the parent's top left, placed by its pivot at pos along the axis.
        protected static void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size = -1)
        {
            rect.anchorMin = rect.anchorMax = Vector2.up;
            if (size >= 0) { Vector2 s = rect.sizeDelta; s[axis] = size; rect.sizeDelta = s; }
            Vector2 p = rect.anchoredPosition;
            p[axis] = axis == 0 ? pos + rect.sizeDelta[axis] * rect.pivot[axis] : -pos - rect.sizeDelta[axis] * (1f - rect.pivot[axis]);
            rect.anchoredPosition = p;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        protected void SetLayout(int axis)
        {
            float pos = 0;
            foreach (RectTransform child in rectChildren)
            {
                SetChildAlongAxis(child, 1 - axis, 0);
                SetChildAlongAxis(child, axis, pos);
                pos += child.sizeDelta[axis] + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { public override void SetLayout() { SetLayout(0); } }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { public override void SetLayout() { SetLayout(1); } }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        // Row by row from the top left, as many cells a row as the width holds (at least one).
        public override void SetLayout()
        {
            float step = m_CellSize.x + m_Spacing.x;
            int columns = step <= 0 ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt((((RectTransform)transform).rect.width + m_Spacing.x + 0.001f) / step));
            List<RectTransform> children = rectChildren;
            for (int i = 0; i < children.Count; i++)
            {
                SetChildAlongAxis(children[i], 0, (i % columns) * step, m_CellSize.x);
                SetChildAlongAxis(children[i], 1, (i / columns) * (m_CellSize.y + m_Spacing.y), m_CellSize.y);
            }
        }
    }

    /// <summary>
    /// Has no members. In uGUI this component raycasts against the canvas's graphics for the
    /// EventSystem.
    /// </summary>
    public class GraphicRaycaster : UIBehaviour { }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }
    }
}
