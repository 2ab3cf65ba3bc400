// Stand-in for TextMesh Pro's TMP_InputField and TMP_Dropdown (working replacement: text, options, value
// and their events as the library keeps them).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected string m_Text = "";

        /// <summary>
        /// Nothing in this stub ever invokes onEndEdit or onSubmit, as it has no editing or focus
        /// handling; in TextMesh Pro they fire when editing ends and when the text is submitted.
        /// </summary>
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get => m_Text;
            set => Set(value, true);
        }

        public void SetTextWithoutNotify(string input) => Set(input, false);

        private void Set(string input, bool sendCallback)
        {
            var next = input ?? "";
            if (next == m_Text)
            {
                return;
            }
            m_Text = next;
            if (sendCallback)
            {
                onValueChanged.Invoke(next);
            }
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private int m_Value;

        public TMP_Text captionText;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || options.Count == 0)
            {
                return;
            }
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback)
            {
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)].text ?? "" : "";
            }
        }

        public void AddOptions(List<OptionData> items)
        {
            options.AddRange(items);
            RefreshShownValue();
        }
    }
}
