// Stand-in for UnityEngine.UI (Unity UI): graphics, selectables with their events, scroll view, masks and layout
// components. Nothing is drawn or laid out; values are kept and events fire as in Unity.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_defaultMaterial;

        private Material m_material;

        public RectTransform rectTransform => transform as RectTransform;

        public virtual Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public virtual bool raycastTarget { get; set; } = true;

        // Never null: a shared default material when none is assigned, as in Unity.
        public virtual Material material
        {
            get => m_material != null ? m_material : (s_defaultMaterial ??= new Material(Shader.Find("UI/Default")));
            set => m_material = value;
        }

        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3,
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Vertical = 1,
            Radial90 = 2,
            Radial180 = 3,
            Radial360 = 4,
        }

        private Sprite m_sprite;
        private Sprite m_overrideSprite;
        private float m_fillAmount = 1f;

        public Sprite sprite
        {
            get => m_sprite;
            set => m_sprite = value;
        }

        public Sprite overrideSprite
        {
            get => m_overrideSprite != null ? m_overrideSprite : m_sprite;
            set => m_overrideSprite = value;
        }

        public Type type { get; set; }

        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;

        public float fillAmount
        {
            get => m_fillAmount;
            set => m_fillAmount = Mathf.Clamp01(value);
        }

        public int fillOrigin { get; set; }

        // Sprites carry no pixel size here, so the size is left as it is.
        public override void SetNativeSize()
        {
        }
    }

    public class Text : MaskableGraphic
    {
        private string m_text = string.Empty;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? string.Empty;
        }

        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

        public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;

        public bool alignByGeometry { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        private bool m_interactable = true;
        private Graphic m_targetGraphic;

        public bool interactable
        {
            get => m_interactable;
            set => m_interactable = value;
        }

        // Defaults to the Graphic on the same object, as Unity's editor sets it up.
        public Graphic targetGraphic
        {
            get => m_targetGraphic != null ? m_targetGraphic : gameObject?.GetComponent<Graphic>();
            set => m_targetGraphic = value;
        }

        public Image image
        {
            get => targetGraphic as Image;
            set => targetGraphic = value;
        }

        // Active, enabled, interactable, and no parent CanvasGroup forbidding interaction.
        internal bool CanBeUsed()
        {
            if (!isActiveAndEnabled || !m_interactable)
            {
                return false;
            }
            // Every CanvasGroup from this object up to the root is checked. In Unity, a group with
            // ignoreParentGroups set ends the walk, so groups above it no longer count.
            for (Transform t = transform; !(t is null); t = t.m_parent)
            {
                CanvasGroup group = t.m_gameObject.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent m_onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_onClick;
            set => m_onClick = value;
        }

        /// <summary>
        /// eventData is not read, so a click with any pointer button presses the button; Unity's
        /// Button answers only the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (CanBeUsed())
            {
                m_onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        private ToggleGroup m_group;
        private bool m_isOn;

        public bool isOn
        {
            get => m_isOn;
            set => Set(value, true);
        }

        public ToggleGroup group
        {
            get => m_group;
            set
            {
                if (m_group == value)
                {
                    return;
                }
                m_group?.Unregister(this);
                m_group = value;
                if (value != null)
                {
                    value.Register(this);
                    if (m_isOn && isActiveAndEnabled)
                    {
                        value.NotifyToggleOn(this, true);
                    }
                }
            }
        }

        internal void SetInitial(bool on) => m_isOn = on;

        // Turning on switches the group's other toggles off; the last one on stays on when the group forbids switch-off.
        internal void Set(bool value, bool notify)
        {
            if (m_isOn == value)
            {
                return;
            }
            m_isOn = value;
            if (m_group != null && m_group.isActiveAndEnabled && isActiveAndEnabled)
            {
                if (m_isOn || (!m_group.AnyTogglesOn() && !m_group.allowSwitchOff))
                {
                    m_isOn = true;
                    m_group.NotifyToggleOn(this, notify);
                }
            }
            if (notify)
            {
                onValueChanged.Invoke(m_isOn);
            }
        }

        /// <summary>
        /// As with Button, the pointer button in eventData is not checked here, while Unity's
        /// Toggle flips only on a left click.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (CanBeUsed())
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        private System.Collections.Generic.List<Toggle> m_toggles = new System.Collections.Generic.List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void Register(Toggle toggle)
        {
            if (!m_toggles.Contains(toggle))
            {
                m_toggles.Add(toggle);
            }
        }

        internal void Unregister(Toggle toggle) => m_toggles.Remove(toggle);

        internal bool AnyTogglesOn()
        {
            foreach (Toggle toggle in m_toggles)
            {
                if (toggle != null && toggle.group == this && toggle.isOn)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A toggle that was never registered in this group is accepted here; Unity's ToggleGroup
        /// throws an ArgumentException for such a toggle.
        /// </summary>
        internal void NotifyToggleOn(Toggle on, bool notify)
        {
            foreach (Toggle toggle in m_toggles.ToArray())
            {
                if (toggle != null && toggle != on && toggle.group == this && toggle.isOn)
                {
                    toggle.Set(false, notify);
                }
            }
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard = 0,
            Autocorrected = 1,
            IntegerNumber = 2,
            DecimalNumber = 3,
            Alphanumeric = 4,
            Name = 5,
            EmailAddress = 6,
            Password = 7,
            Pin = 8,
            Custom = 9,
        }

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string m_text = string.Empty;
        private OnChangeEvent m_onValueChanged = new OnChangeEvent();
        private Graphic m_placeholder;
        private int m_characterLimit;

        // Setting a different text fires onValueChanged (cut to characterLimit when one is set).
        public string text
        {
            get => m_text;
            // The only change made to the text is cutting it to characterLimit, and contentType is
            // not applied. Unity's InputField drops the characters its content type refuses, such
            // as letters in an IntegerNumber field.
            set
            {
                string next = value ?? string.Empty;
                if (m_characterLimit > 0 && next.Length > m_characterLimit)
                {
                    next = next.Substring(0, m_characterLimit);
                }
                if (next == m_text)
                {
                    return;
                }
                m_text = next;
                m_onValueChanged.Invoke(m_text);
            }
        }

        public OnChangeEvent onValueChanged
        {
            get => m_onValueChanged;
            set => m_onValueChanged = value;
        }

        public Graphic placeholder
        {
            // The inspector reference: without one, the child named Placeholder, as Unity's InputField is made.
            get
            {
                if (m_placeholder == null)
                {
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        if (transform.GetChild(i).name == "Placeholder")
                        {
                            m_placeholder = transform.GetChild(i).GetComponent<Graphic>();
                        }
                    }
                }
                return m_placeholder;
            }
            set => m_placeholder = value;
        }

        public ContentType contentType { get; set; }

        public int characterLimit
        {
            get => m_characterLimit;
            set => m_characterLimit = value;
        }
    }

    public class ScrollRect : UIBehaviour
    {
        private static RectTransform FindContent(Transform root)
        {
            if (root.childCount == 0)
            {
                return null;
            }
            for (int i = 0; i < root.childCount; i++)
            {
                Transform child = root.GetChild(i);
                if (string.Equals(child.name, "Content", System.StringComparison.OrdinalIgnoreCase))
                {
                    return child as RectTransform;
                }
            }
            return root.GetChild(0) as RectTransform;
        }

        private RectTransform m_content;
        private float m_horizontalNormalizedPosition;
        private float m_verticalNormalizedPosition = 1f;

        public RectTransform content
        {
            // The inspector reference: without one, the child named Content, else the first child.
            get => m_content != null ? m_content : (m_content = FindContent(transform));
            set => m_content = value;
        }

        /// <summary>
        /// Scroll positions are plain stored values: nothing clamps them, setting them moves no
        /// content, and they do not follow the content's size. Unity's ScrollRect reads and sets
        /// them through the content's position within the viewport.
        /// </summary>
        public float horizontalNormalizedPosition
        {
            get => m_horizontalNormalizedPosition;
            set => m_horizontalNormalizedPosition = value;
        }

        public float verticalNormalizedPosition
        {
            get => m_verticalNormalizedPosition;
            set => m_verticalNormalizedPosition = value;
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(m_horizontalNormalizedPosition, m_verticalNormalizedPosition);
            set
            {
                m_horizontalNormalizedPosition = value.x;
                m_verticalNormalizedPosition = value.y;
            }
        }
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained = 0,
            MinSize = 1,
            PreferredSize = 2,
        }

        public FitMode horizontalFit { get; set; }

        public FitMode verticalFit { get; set; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();

        public TextAnchor childAlignment { get; set; } = TextAnchor.UpperLeft;
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner
        {
            UpperLeft = 0,
            UpperRight = 1,
            LowerLeft = 2,
            LowerRight = 3,
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1,
        }

        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2,
        }

        public Corner startCorner { get; set; }

        public Axis startAxis { get; set; }

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);

        public Vector2 spacing { get; set; }

        public Constraint constraint { get; set; }

        public int constraintCount { get; set; } = 2;
    }

    public class LayoutElement : UIBehaviour
    {
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }

    // Nothing is laid out: rebuilding does nothing, and sizes are the rect's own.
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

    public static class LayoutUtility
    {
        /// <summary>
        /// The minimum size is the same as the preferred one, both read from sizeDelta; Unity's
        /// LayoutUtility takes them from the layout elements and groups on the object.
        /// </summary>
        public static float GetMinSize(RectTransform rect, int axis) => GetPreferredSize(rect, axis);

        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            if (rect == null)
            {
                return 0f;
            }
            return axis == 0 ? rect.sizeDelta.x : rect.sizeDelta.y;
        }
    }
}
