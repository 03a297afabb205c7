// Stand-in for TextMeshPro's TMP_Dropdown: the options and the chosen value. No caption or list is
// shown; the host picks a value through the scene-wired handler instead.
using System;
using System.Collections.Generic;
using UnityEngine;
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

        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();

        protected TMP_Dropdown() { }

        public List<OptionData> options => m_Options;

        public void SetValueWithoutNotify(int input)
        {
            if (input == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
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
