// Stand-in for UnityEngine.UI's controls: Selectable (interactable, selection), Button, Toggle,
// Slider, ScrollRect and the legacy InputField, whose TypeText is the host's keyboard.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
    }

    /// <summary>A control: interactable when its own flag is on and no enclosing enabled CanvasGroup
    /// says otherwise; a press selects it. The transition and sprite state are kept, not shown.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        [SerializeField] Transition m_Transition = Transition.ColorTint;
        [SerializeField] SpriteState m_SpriteState;
        [SerializeField] bool m_Interactable = true;

        public Transition transition
        {
            get => m_Transition;
            set => m_Transition = value;
        }

        public SpriteState spriteState
        {
            get => m_SpriteState;
            set => m_SpriteState = value;
        }

        /// <summary>The object's own graphic (what the editor fills in when the control is added).</summary>
        public Graphic targetGraphic => GetComponent<Graphic>();

        public Image image => targetGraphic as Image;

        /// <summary>The control's own flag (see <see cref="IsInteractable"/> for the CanvasGroups).</summary>
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                var system = EventSystem.current;
                if (!value && system != null && system.currentSelectedGameObject == gameObject) system.SetSelectedGameObject(null);
            }
        }

        public virtual bool IsInteractable() => m_Interactable && UIRuntime.GroupsAllow(transform, g => g.interactable);

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            var system = EventSystem.current;
            if (IsInteractable() && system != null) system.SetSelectedGameObject(gameObject, eventData);
        }

        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        protected Button() { }

        public ButtonClickedEvent onClick => m_OnClick;

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;

        protected Toggle() { }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    /// <summary>A slider: the value is kept within its serialized range (0 to 1 unless the scene says
    /// otherwise), rounded when it takes whole numbers; a change calls the handlers that the scene wires
    /// to onValueChanged.</summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;

        protected Slider() { }

        public virtual float value
        {
            get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set
            {
                var v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_WholeNumbers) v = Mathf.Round(v);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>A scroll view. The normalized positions move the content when it is larger than the
    /// view; otherwise the values set are kept and read back.</summary>
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] Vector2 m_KeptPosition = new Vector2(0f, 1f);

        protected ScrollRect() { }

        public RectTransform content { get => m_Content; set => m_Content = value; }

        RectTransform viewRect => transform as RectTransform;

        public float horizontalNormalizedPosition
        {
            get => GetNormalizedPosition(0);
            set => SetNormalizedPosition(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => GetNormalizedPosition(1);
            set => SetNormalizedPosition(value, 1);
        }

        /// <summary>The view's rectangle and the content's, both in the view's local space.</summary>
        bool GetBounds(out Rect view, out Rect contentRect)
        {
            view = contentRect = default;
            var vr = viewRect;
            if (m_Content == null || vr == null) return false;
            view = vr.rect;
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            var min = new Vector2(float.MaxValue, float.MaxValue);
            var max = new Vector2(float.MinValue, float.MinValue);
            foreach (var c in corners)
            {
                var p = (Vector2)vr.InverseTransformPoint(c);
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
            contentRect = new Rect(min, max - min);
            return true;
        }

        float GetNormalizedPosition(int axis)
        {
            if (!GetBounds(out var view, out var c)) return m_KeptPosition[axis];
            var hidden = c.size[axis] - view.size[axis];
            return hidden <= 0.001f ? m_KeptPosition[axis] : (view.min[axis] - c.min[axis]) / hidden;
        }

        void SetNormalizedPosition(float value, int axis)
        {
            m_KeptPosition[axis] = value;
            if (GetBounds(out var view, out var c))
            {
                var hidden = c.size[axis] - view.size[axis];
                if (hidden > 0.001f)
                {
                    var delta = Vector2.zero;
                    delta[axis] = view.min[axis] - value * hidden - c.min[axis];
                    MoveContent(delta);
                }
            }
        }

        void MoveContent(Vector2 viewDelta)
        {
            var vr = viewRect;
            m_Content.position += vr.TransformPoint(viewDelta) - vr.TransformPoint(Vector3.zero);
        }
    }

    /// <summary>The legacy input field.</summary>
    public class InputField : TextInput
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        protected InputField() { }

        public OnValidateInput onValidateInput { get; set; }

        /// <summary>Setting the text runs each character through onValidateInput, as Unity's legacy
        /// field does.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                if (onValidateInput != null)
                {
                    var validated = "";
                    foreach (var ch in value)
                    {
                        var c = onValidateInput(validated, validated.Length, ch);
                        if (c != '\0') validated += c;
                    }
                    value = validated;
                }
                SetText(value);
            }
        }

        protected override char Validate(string text, int charIndex, char addedChar)
            => onValidateInput == null ? addedChar : onValidateInput(text, charIndex, addedChar);
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>What the legacy and the TextMeshPro input fields share: the text, the caret and
    /// selection, and typing. <see cref="TypeText"/> is the host's keyboard.</summary>
    public abstract class TextInput : Selectable, IPointerClickHandler
    {
        [SerializeField] protected string m_Text = "";
        [NonSerialized] bool focused;
        [NonSerialized] int caret;
        [NonSerialized] int anchor;

        /// <summary>The field's onValidateInput for a typed character; '\0' drops it.</summary>
        protected abstract char Validate(string text, int charIndex, char addedChar);

        protected void SetText(string value)
        {
            m_Text = value;
            caret = Math.Min(caret, value.Length);
            anchor = Math.Min(anchor, value.Length);
        }

        /// <summary>Focuses the field with the whole text selected.</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable() || focused) return;
            focused = true;
            caret = m_Text.Length;
            anchor = 0;
        }

        public void DeactivateInputField() => focused = false;

        public void MoveTextEnd(bool shift)
        {
            caret = m_Text.Length;
            if (!shift) anchor = caret;
        }

        /// <summary>The host's keyboard: types the characters one by one into the field (focusing it
        /// first); '\b' deletes, '\n' (Enter) leaves the field.</summary>
        public void TypeText(string input)
        {
            foreach (var ch in input ?? "")
            {
                if (ch == '\n' || ch == '\r') { DeactivateInputField(); continue; }
                ActivateInputField();
                if (focused) Type(ch);
            }
        }

        /// <summary>Types one character: '\b' deletes the selection or the character before the caret;
        /// any other character replaces the selection after onValidateInput ('\0' drops it).</summary>
        void Type(char ch)
        {
            var start = Math.Min(Math.Min(caret, anchor), m_Text.Length);
            var end = Math.Min(Math.Max(caret, anchor), m_Text.Length);
            if (ch == '\b')
            {
                if (start == end && start == 0) return;
                if (start == end) start--;
                m_Text = m_Text.Remove(start, end - start);
                caret = anchor = start;
                return;
            }
            if (char.IsSurrogate(ch)) return;
            ch = Validate(m_Text, start, ch);
            if (ch == '\0') return;
            m_Text = m_Text.Remove(start, end - start).Insert(start, ch.ToString());
            caret = anchor = start + 1;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }
    }
}
