// Stand-in for UnityEngine.UI's ScrollRect, Dropdown, InputField, Mask and layout components (working
// replacement for the state and events; layout and drawing are plain).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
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

        public Vector2 velocity { get; set; }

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
                PlaceContent();
                onValueChanged.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => m_NormalizedPosition.x;
            set => normalizedPosition = new Vector2(value, m_NormalizedPosition.y);
        }

        public float verticalNormalizedPosition
        {
            get => m_NormalizedPosition.y;
            set => normalizedPosition = new Vector2(m_NormalizedPosition.x, value);
        }

        public void StopMovement() => velocity = Vector2.zero;

        private Vector2 Hidden()
        {
            if (content == null)
            {
                return Vector2.zero;
            }
            var view = (viewport != null ? viewport : UIHelper.Rect(this)).rect.size;
            var size = content.rect.size;
            return new Vector2(Mathf.Max(0f, size.x - view.x), Mathf.Max(0f, size.y - view.y));
        }

        private void PlaceContent()
        {
            if (content != null)
            {
                var hidden = Hidden();
                content.anchoredPosition = new Vector2(-hidden.x * m_NormalizedPosition.x, hidden.y * (1f - m_NormalizedPosition.y));
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData) => StopMovement();

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive())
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

        public virtual void OnScroll(PointerEventData eventData) => OnDrag(eventData);
    }

    public class Dropdown : Selectable, IPointerClickHandler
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

            public OptionData(Sprite image)
            {
                this.image = image;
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

        public Text captionText;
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

        public void AddOptions(List<string> items) => AddOptions(items.Select(text => new OptionData(text)).ToList());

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

    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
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
        [SerializeField] private int m_CharacterLimit;

        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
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
            if (sendCallback)
            {
                onValueChanged.Invoke(next);
            }
        }

        public void ActivateInputField() => isFocused = IsInteractable();

        public void DeactivateInputField()
        {
            if (isFocused)
            {
                isFocused = false;
                onEndEdit.Invoke(m_Text);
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

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    public class RectMask2D : UIBehaviour
    {
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
        public float flexibleWidth { get; set; } = -1f;
        public float flexibleHeight { get; set; } = -1f;
    }

    public class ContentSizeFitter : UIBehaviour
    {
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }
}
