/*
 * Clamp button that shows its place in a click order as a 1-based number and switches the clamp
 * and indicator images between the selected and default colours.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class ClampButton : SelectionButton
    {
        [SerializeField] private Image clampImage;
        [SerializeField] private Image indicatorImage;
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private Color selectedColor;
        [SerializeField] private Color defaultColor;
        /// <summary>
        /// -1 means the button has no place in the order, and such a button shows no number.
        /// </summary>
        private int index = -1;
        public int Index
        {
            get => index;
            set
            {
                index = value;
                // Shows the index 1-based, so Index = 0 displays 1.
                text.text = (index + 1).ToString();
            }
        }

        public void Initialize( Vector3 indicatorPosition )
        {
            indicatorImage.transform.position = indicatorPosition;
            ToDefault();
        }

        public void Select()
        {
            clampImage.color = selectedColor;
            indicatorImage.color = selectedColor;
        }

        public void Unselect()
        {
            clampImage.color = defaultColor;
            indicatorImage.color = defaultColor;
        }

        public void ToDefault()
        {
            // Writes the field rather than the property, so the label becomes empty instead of
            // showing 0.
            index = -1;
            text.text = string.Empty;
            Unselect();
        }
    }
}
