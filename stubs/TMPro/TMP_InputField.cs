// Stand-in for TextMeshPro's TMP_InputField: each typed character goes through onValidateInput
// ('\0' drops it); Enter leaves the field.
using UnityEngine.StandIn;

namespace TMPro
{
    public class TMP_InputField : TextInput
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        protected TMP_InputField() { }

        public OnValidateInput onValidateInput { get; set; }

        /// <summary>Setting the text drops '\0' characters (onValidateInput is for typing only).</summary>
        public string text
        {
            get => m_Text;
            set => SetText((value ?? "").Replace("\0", ""));
        }

        protected override char Validate(string text, int charIndex, char addedChar)
            => onValidateInput == null ? addedChar : onValidateInput(text, charIndex, addedChar);
    }
}
