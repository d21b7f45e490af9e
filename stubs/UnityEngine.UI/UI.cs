// Stand-in for UnityEngine.UI (uGUI): the components hold their values and raise their events as Unity's do;
// nothing is drawn. Graphic and Selectable are the bases; a click reaches a Button through IPointerClickHandler.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        public virtual Material material { get; set; }

        public RectTransform rectTransform => GetComponent<RectTransform>();

        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }

        /// <summary>
        /// Uses the sprite's pixel size and keeps the anchors; Unity's Image divides by its pixels
        /// per unit and sets anchorMax to anchorMin.
        /// </summary>
        public override void SetNativeSize()
        {
            if (sprite != null && sprite.rect.width > 0f)
            {
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            }
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public bool interactable { get; set; } = true;

        public virtual bool IsInteractable() => interactable;

        /// <summary>
        /// Empty here; Unity's Selectable updates its selection state and plays its transition on
        /// these events.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A left click on an active, interactable button invokes onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool _isOn;
        private ToggleGroup _group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get => _group;
            set
            {
                _group = value;
                if (_group != null && _isOn)
                {
                    _group.NotifyToggleOn(this);
                }
            }
        }

        public bool isOn
        {
            get => _isOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        private void Set(bool value, bool notify)
        {
            if (_isOn == value)
            {
                return;
            }
            if (!value && _group != null && !_group.allowSwitchOff && _group.ActiveToggles().All(t => t == this))
            {
                return;
            }
            _isOn = value;
            if (value)
            {
                _group?.NotifyToggleOn(this, notify);
            }
            if (notify)
            {
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    /// <summary>Keeps at most one of its toggles (those of its hierarchy whose group it is) on.</summary>
    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }

        /// <summary>
        /// Unity's ToggleGroup keeps the toggles registered through Toggle.group; this stub
        /// searches the group's root hierarchy, inactive objects included, so a toggle under
        /// another root is not counted.
        /// </summary>
        private IEnumerable<Toggle> Toggles => transform.root.GetComponentsInChildren<Toggle>(true).Where(t => t.group == this);

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle other in Toggles.Where(t => t != toggle && t.isOn).ToArray())
            {
                if (sendCallback)
                {
                    other.isOn = false;
                }
                else
                {
                    other.SetIsOnWithoutNotify(false);
                }
            }
        }

        public IEnumerable<Toggle> ActiveToggles() => Toggles.Where(t => t.isOn);
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float _value;
        private float _minValue;
        private float _maxValue = 1f;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        private RectTransform _fillRect;

        /// <summary>The fill's RectTransform; a placeholder slider grows Unity's default "Fill Area/Fill" for it.</summary>
        public RectTransform fillRect
        {
            get
            {
                if (_fillRect == null && gameObject.grows)
                {
                    _fillRect = (RectTransform)transform.Find("Fill Area/Fill");
                }
                return _fillRect;
            }
            set => _fillRect = value;
        }

        /// <summary>
        /// A plain property: Unity's Slider sets the value again when wholeNumbers changes,
        /// rounding it at once; here rounding waits for the next set.
        /// </summary>
        public bool wholeNumbers { get; set; }

        public float minValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                Set(_value, true);
            }
        }

        public float maxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                Set(_value, true);
            }
        }

        /// <summary>Clamped to the range (and rounded when whole numbers); a change raises onValueChanged.</summary>
        public float value
        {
            get => _value;
            set => Set(value, true);
        }

        private void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, _minValue, _maxValue);
            if (wholeNumbers)
            {
                v = Mathf.Round(v);
            }
            if (_value == v)
            {
                return;
            }
            _value = v;
            if (notify)
            {
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        private float _value;

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

        /// <summary>
        /// Unity clamps size to 0..1 and redraws the handle; this stub stores any number.
        /// </summary>
        public float size { get; set; } = 0.2f;

        public float value
        {
            get => _value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (_value != v)
                {
                    _value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string _text = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public int characterLimit { get; set; }

        /// <summary>Setting the text raises onValueChanged; the host's typing ends with onEndEdit.</summary>
        public string text
        {
            get => _text;
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit)
                {
                    v = v.Substring(0, characterLimit);
                }
                if (_text == v)
                {
                    return;
                }
                _text = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        private int _value;

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public int value
        {
            get => _value;
            set
            {
                int v = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (_value != v)
                {
                    _value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content { get; set; }

        public RectTransform viewport { get; set; }

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        public Vector2 velocity { get; set; }

        private RectTransform ViewRect => viewport != null ? viewport : (RectTransform)transform;

        /// <summary>Where the content stands in its scrollable range, 0 to 1 on each axis.</summary>
        public Vector2 normalizedPosition
        {
            get => new Vector2(Normalized(0), Normalized(1));
            set
            {
                SetNormalized(0, value.x);
                SetNormalized(1, value.y);
            }
        }

        private float Hidden(int axis) => content == null ? 0f : content.rect.size[axis] - ViewRect.rect.size[axis];

        private float Normalized(int axis)
        {
            float hidden = Hidden(axis);
            if (hidden <= 0f)
            {
                return 0f;
            }
            float offset = content.anchoredPosition[axis];
            return Mathf.Clamp01(axis == 0 ? -offset / hidden : 1f - offset / hidden);
        }

        private void SetNormalized(int axis, float value)
        {
            float hidden = Hidden(axis);
            if (content == null || hidden <= 0f)
            {
                return;
            }
            Vector2 pos = content.anchoredPosition;
            pos[axis] = axis == 0 ? -value * hidden : (1f - value) * hidden;
            content.anchoredPosition = pos;
        }

        /// <summary>Moves the content by its velocity, kept within the scrollable range.</summary>
        protected virtual void LateUpdate()
        {
            if (content == null || velocity == Vector2.zero)
            {
                return;
            }
            // Velocity never decays here; Unity's ScrollRect with inertia reduces it by its
            // deceleration rate each frame, and elastic movement may overshoot the edges.
            Vector2 pos = content.anchoredPosition + velocity * Time.unscaledDeltaTime;
            if (!horizontal)
            {
                pos.x = content.anchoredPosition.x;
            }
            if (!vertical)
            {
                pos.y = content.anchoredPosition.y;
            }
            content.anchoredPosition = new Vector2(Mathf.Clamp(pos.x, -Math.Max(0f, Hidden(0)), 0f), Mathf.Clamp(pos.y, 0f, Math.Max(0f, Hidden(1))));
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            // Adds the raw delta for any button; Unity's ScrollRect drags only with the left
            // button, measuring the pointer in the view's local space.
            if (content != null)
            {
                Vector2 d = eventData.delta;
                content.anchoredPosition += new Vector2(horizontal ? d.x : 0f, vertical ? d.y : 0f);
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }

    public class Mask : UIBehaviour
    {
        public RectTransform rectTransform => GetComponent<RectTransform>();

        /// <summary>
        /// Ignores the point: Unity's Mask returns true when inactive and otherwise tests whether
        /// the point lies in its rect.
        /// </summary>
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => isActiveAndEnabled;
    }

    public class RectMask2D : UIBehaviour
    {
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
    }
}
