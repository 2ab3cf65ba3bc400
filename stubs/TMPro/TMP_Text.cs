// Stand-in for TextMesh Pro's texts (TMP_Text, TextMeshProUGUI) (plain stand-in: text and colour are
// kept for the host's screen; nothing is laid out or drawn).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        /// <summary>A rough width: half the font size per character of the longest line.</summary>
        public float preferredWidth
        {
            get
            {
                var longest = 0;
                foreach (var line in m_text.Split('\n'))
                {
                    longest = Mathf.Max(longest, line.Length);
                }
                return longest * m_fontSize * 0.5f;
            }
        }

        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
