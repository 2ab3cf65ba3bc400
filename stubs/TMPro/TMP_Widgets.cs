// Stand-in for TextMesh Pro's TMP_InputField and TMP_Dropdown (working replacement: text, options, value
// and their events as the library keeps them; the host types and selects through them).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected string m_Text = "";
        [SerializeField] protected int m_CharacterLimit;

        public TMP_Text textComponent;
        public Graphic placeholder;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public SelectionEvent onDeselect = new SelectionEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public bool isFocused { get; private set; }

        public int characterLimit
        {
            get => m_CharacterLimit;
            set => m_CharacterLimit = value;
        }

        public string text
        {
            get => m_Text;
            set => Set(value, true);
        }

        public void SetTextWithoutNotify(string input) => Set(input, false);

        private void Set(string input, bool sendCallback)
        {
            var next = input ?? "";
            if (m_CharacterLimit > 0 && next.Length > m_CharacterLimit)
            {
                next = next.Substring(0, m_CharacterLimit);
            }
            if (next == m_Text)
            {
                return;
            }
            m_Text = next;
            if (textComponent != null)
            {
                textComponent.text = next;
            }
            if (sendCallback)
            {
                onValueChanged.Invoke(next);
            }
        }

        public void ActivateInputField()
        {
            if (!isFocused && IsInteractable())
            {
                isFocused = true;
                onSelect.Invoke(m_Text);
            }
        }

        public void DeactivateInputField()
        {
            if (isFocused)
            {
                isFocused = false;
                onEndEdit.Invoke(m_Text);
                onDeselect.Invoke(m_Text);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();

        public virtual void OnSubmit(BaseEventData eventData)
        {
            onSubmit.Invoke(m_Text);
            isFocused = true;
            DeactivateInputField();
        }
    }

    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public OptionData(string text, Sprite image)
            {
                this.text = text;
                this.image = image;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private int m_Value;

        public TMP_Text captionText;
        public Image captionImage;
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
            var next = options.Count == 0 ? 0 : Mathf.Clamp(input, 0, options.Count - 1);
            if (next == m_Value)
            {
                return;
            }
            m_Value = next;
            RefreshShownValue();
            if (sendCallback)
            {
                onValueChanged.Invoke(next);
            }
        }

        public void RefreshShownValue()
        {
            var option = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;
            if (captionText != null)
            {
                captionText.text = option?.text ?? "";
            }
            if (captionImage != null)
            {
                captionImage.sprite = option?.image;
            }
        }

        public void AddOptions(List<OptionData> items)
        {
            options.AddRange(items);
            RefreshShownValue();
        }

        public void AddOptions(List<string> items) => AddOptions(items.ConvertAll(text => new OptionData(text)));

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
        }
    }
}
