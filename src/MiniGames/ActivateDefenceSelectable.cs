/*
 * A segment button for the defence mini-game. Its label holds its value, and the button image and
 * the label are tinted together for the default, selected and wrong states.
 */
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class ActivateDefenceSelectable : SelectableSegment
    {
        /// <summary>
        /// Reads the live label text, which is the value ActivateDefence compares against the
        /// combination.
        /// </summary>
        public string CurrentButtonText => buttonText.text;
        
        [SerializeField]
        private TextMeshProUGUI buttonText;
        
        [SerializeField]
        private Color defaultColor;
        [SerializeField]
        private Color selectedColor;
        [SerializeField]
        private Color wrongColor;

        public void SetButtonText(string text)
        {
            buttonText.text = text;
        }
        
        public void SetDefaultColor()
        {
            Button.image.color = defaultColor;
            buttonText.color = defaultColor;
        }

        public void SetWrongColor()
        {
            Button.image.color = wrongColor;
            buttonText.color = wrongColor;
        }
        
        /// <summary>
        /// Tints both the button image and the label with the selected color.
        /// </summary>
        protected override void OnSelection()
        {
            Button.image.color = selectedColor;
            buttonText.color = selectedColor;
        }
    }
}
