// Stand-in for UnityEngine.UI's graphics: Graphic, MaskableGraphic, Image, RawImage, Text (plain stand-in:
// colour, sprite, fill and text are kept for the host's screen; nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public RectTransform rectTransform => UIHelper.Rect(this);

        public Canvas canvas => GetComponentInParent<Canvas>();
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Rect uvRect
        {
            get => m_UVRect;
            set => m_UVRect = value;
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }

    internal static class UIHelper
    {
        /// <summary>The component's RectTransform; a plain Transform is replaced by one, as a UI object has.</summary>
        internal static RectTransform Rect(Component component)
        {
            return component.transform as RectTransform ?? component.gameObject.AddComponent<RectTransform>();
        }
    }
}
