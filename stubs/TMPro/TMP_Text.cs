// Stand-in for TextMesh Pro's texts (TMP_Text, TextMeshProUGUI, TextMeshPro) and font asset (plain
// stand-in: text, colour and style are kept for the host's screen; nothing is laid out or drawn).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }

    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }

        public float preferredWidth => m_text.Length * m_fontSize * 0.5f;

        public float preferredHeight => m_fontSize * 1.2f * m_text.Split('\n').Length;

        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
