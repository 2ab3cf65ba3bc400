// Stand-in for UnityEngine.UI's ScrollRect, Dropdown and InputField (working replacement: state and events
// as the engine keeps them; nothing is laid out or drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        /// <summary>0..1 per axis (y = 1 is the top); setting it moves the content and fires onValueChanged.</summary>
        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            set
            {
                if (value == m_NormalizedPosition)
                {
                    return;
                }
                m_NormalizedPosition = value;
                if (content != null)
                {
                    var hidden = Hidden();
                    content.anchoredPosition = new Vector2(-hidden.x * value.x, hidden.y * (1f - value.y));
                }
                // Fires at once in this stub; Unity raises onValueChanged from LateUpdate once it
                // sees that the content has moved.
                onValueChanged.Invoke(value);
            }
        }

        private Vector2 Hidden()
        {
            var view = (viewport != null ? viewport : UIHelper.Rect(this)).rect.size;
            var size = content.rect.size;
            return new Vector2(Mathf.Max(0f, size.x - view.x), Mathf.Max(0f, size.y - view.y));
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Turns the drag delta straight into a clamped normalized position in this stub, with none
        /// of the elasticity or inertia of Unity's ScrollRect.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null)
            {
                return;
            }
            var hidden = Hidden();
            var next = m_NormalizedPosition;
            if (horizontal && hidden.x > 0f)
            {
                next.x = Mathf.Clamp01(next.x - eventData.delta.x / hidden.x);
            }
            if (vertical && hidden.y > 0f)
            {
                next.y = Mathf.Clamp01(next.y - eventData.delta.y / hidden.y);
            }
            normalizedPosition = next;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }

    public class Dropdown : Selectable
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

        public Text captionText;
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

        public void AddOptions(List<string> items) => AddOptions(items.Select(text => new OptionData(text)).ToList());

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";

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

        /// <summary>
        /// Does nothing in this stub; Unity gives the field focus and starts editing.
        /// </summary>
        public void ActivateInputField()
        {
        }
    }
}
