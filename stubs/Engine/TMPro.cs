// Stands in for the engine's text package: text labels, input fields and dropdowns.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        public virtual string text { get => m_text; set => m_text = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    // One input field at a time has the focus; ActivateInputField takes it.
    public class TMP_InputField : Selectable
    {
        internal static TMP_InputField s_focused;
        [SerializeField] string m_Text = "";
        /// <summary>
        /// Setting text raises no event here, unlike TMP_InputField, whose text setter invokes
        /// onValueChanged.
        /// </summary>
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public bool isFocused => s_focused == this;
        public void ActivateInputField() => s_focused = this;
        public void DeactivateInputField() { if (s_focused == this) s_focused = null; }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        public int value
        {
            get => m_Value;
            set
            {
                int v = Mathf.Clamp(value, 0, Math.Max(m_Options.Count - 1, 0));
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; }
        public void AddOptions(List<OptionData> options) => m_Options.AddRange(options);
        public void AddOptions(List<string> options) => options.ForEach(o => m_Options.Add(new OptionData(o)));
    }
}
