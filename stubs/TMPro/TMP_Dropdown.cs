// Stand-in for TextMeshPro's TMP_Dropdown: the options, the chosen value and its change event. No
// caption or list is shown; a player's pick in the list is a set of its value.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;

            public OptionData() { }

            public OptionData(string text) => m_Text = text;

            public string text => m_Text;
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        protected TMP_Dropdown() { }

        public List<OptionData> options => m_Options;

        /// <summary>Raised with the new value when it changes (not by SetValueWithoutNotify).</summary>
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public int value
        {
            get => m_Value;
            set => SetValue(value, true);
        }

        public void SetValueWithoutNotify(int input) => SetValue(input, false);

        void SetValue(int input, bool sendCallback)
        {
            if (input == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }

        /// <summary>Nothing to show: the stand-in has no caption.</summary>
        public void RefreshShownValue() { }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }
    }
}
