// Stand-in for TextMeshPro's TMP_InputField. TypeText is the host's keyboard: each typed character
// goes through onValidateInput ('\0' drops it); Enter leaves the field.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [SerializeField] protected string m_Text = "";
        [NonSerialized] TextEditing edit = new TextEditing();

        protected TMP_InputField() { }

        public OnValidateInput onValidateInput { get; set; }

        /// <summary>Setting the text drops '\0' characters (onValidateInput is for typing only).</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value = (value ?? "").Replace("\0", "");
                if (m_Text == value) return;
                m_Text = value;
                edit.caret = Math.Min(edit.caret, value.Length);
                edit.anchor = Math.Min(edit.anchor, value.Length);
            }
        }

        /// <summary>Focuses the field with the whole text selected.</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable() || edit.focused) return;
            edit.focused = true;
            edit.caret = m_Text.Length;
            edit.anchor = 0;
        }

        public void DeactivateInputField() => edit.focused = false;

        public void MoveTextEnd(bool shift) => edit.Move(m_Text.Length, shift);

        /// <summary>The host's keyboard: types the characters one by one into the field (focusing it
        /// first); '\b' deletes, '\n' (Enter) leaves the field.</summary>
        public void TypeText(string input)
        {
            foreach (var ch in input ?? "")
            {
                if (ch == '\n' || ch == '\r') { DeactivateInputField(); continue; }
                ActivateInputField();
                if (!edit.focused) continue;
                var validate = onValidateInput;
                edit.Type(ref m_Text, ch, validate == null ? null : (t, i, c) => validate(t, i, c));
            }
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
