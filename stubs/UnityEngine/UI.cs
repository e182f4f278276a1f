// Stand-in for UnityEngine.UI (Unity UI): graphics, selectables with their events, scroll view, masks and layout
// components. Nothing is drawn or laid out; values are kept and events fire as in Unity.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_defaultMaterial;

        private Color m_color = new Color(1f, 1f, 1f, 1f);
        private bool m_raycastTarget = true;
        private Material m_material;

        public RectTransform rectTransform => transform as RectTransform;

        public virtual Color color
        {
            get => m_color;
            set => m_color = value;
        }

        public virtual bool raycastTarget
        {
            get => m_raycastTarget;
            set => m_raycastTarget = value;
        }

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
        private Type m_type;
        private FillMethod m_fillMethod = FillMethod.Radial360;
        private float m_fillAmount = 1f;
        private int m_fillOrigin;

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

        public Type type
        {
            get => m_type;
            set => m_type = value;
        }

        public FillMethod fillMethod
        {
            get => m_fillMethod;
            set => m_fillMethod = value;
        }

        public float fillAmount
        {
            get => m_fillAmount;
            set => m_fillAmount = Mathf.Clamp01(value);
        }

        public int fillOrigin
        {
            get => m_fillOrigin;
            set => m_fillOrigin = value;
        }

        // Sprites carry no pixel size here, so the size is left as it is.
        public override void SetNativeSize()
        {
        }
    }

    public class Text : MaskableGraphic
    {
        private string m_text = string.Empty;
        private TextAnchor m_alignment = TextAnchor.UpperLeft;
        private HorizontalWrapMode m_horizontalOverflow = HorizontalWrapMode.Wrap;
        private bool m_alignByGeometry;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? string.Empty;
        }

        public TextAnchor alignment
        {
            get => m_alignment;
            set => m_alignment = value;
        }

        public HorizontalWrapMode horizontalOverflow
        {
            get => m_horizontalOverflow;
            set => m_horizontalOverflow = value;
        }

        public bool alignByGeometry
        {
            get => m_alignByGeometry;
            set => m_alignByGeometry = value;
        }
    }

    public class RawImage : MaskableGraphic
    {
        private Texture m_texture;

        public Texture texture
        {
            get => m_texture;
            set => m_texture = value;
        }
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
        private bool m_allowSwitchOff;
        private System.Collections.Generic.List<Toggle> m_toggles = new System.Collections.Generic.List<Toggle>();

        public bool allowSwitchOff
        {
            get => m_allowSwitchOff;
            set => m_allowSwitchOff = value;
        }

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
        private ContentType m_contentType;
        private int m_characterLimit;

        // Setting a different text fires onValueChanged (cut to characterLimit when one is set).
        public string text
        {
            get => m_text;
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

        public ContentType contentType
        {
            get => m_contentType;
            set => m_contentType = value;
        }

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
        private bool m_showMaskGraphic = true;

        public bool showMaskGraphic
        {
            get => m_showMaskGraphic;
            set => m_showMaskGraphic = value;
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained = 0,
            MinSize = 1,
            PreferredSize = 2,
        }

        private FitMode m_horizontalFit;
        private FitMode m_verticalFit;

        public FitMode horizontalFit
        {
            get => m_horizontalFit;
            set => m_horizontalFit = value;
        }

        public FitMode verticalFit
        {
            get => m_verticalFit;
            set => m_verticalFit = value;
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        private RectOffset m_padding = new RectOffset();
        private TextAnchor m_childAlignment = TextAnchor.UpperLeft;

        public RectOffset padding
        {
            get => m_padding;
            set => m_padding = value;
        }

        public TextAnchor childAlignment
        {
            get => m_childAlignment;
            set => m_childAlignment = value;
        }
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

        private Corner m_startCorner;
        private Axis m_startAxis;
        private Vector2 m_cellSize = new Vector2(100f, 100f);
        private Vector2 m_spacing;
        private Constraint m_constraint;
        private int m_constraintCount = 2;

        public Corner startCorner
        {
            get => m_startCorner;
            set => m_startCorner = value;
        }

        public Axis startAxis
        {
            get => m_startAxis;
            set => m_startAxis = value;
        }

        public Vector2 cellSize
        {
            get => m_cellSize;
            set => m_cellSize = value;
        }

        public Vector2 spacing
        {
            get => m_spacing;
            set => m_spacing = value;
        }

        public Constraint constraint
        {
            get => m_constraint;
            set => m_constraint = value;
        }

        public int constraintCount
        {
            get => m_constraintCount;
            set => m_constraintCount = value;
        }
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
