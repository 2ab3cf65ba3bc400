/*
 * A selectable capsule button whose background and icon share one tint: the default, selected or
 * wrong color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class CryocapsuleSelectable : SelectableSegment
    {
        [SerializeField] private Image buttonImage;
        [SerializeField] private Color defaultColor;
        [SerializeField] private Color selectedColor;
        [SerializeField] private Color wrongColor;

        public Sprite CurrentButtonSprite => buttonImage.sprite;

        public void SetButtonImage(Sprite sprite)
        {
            buttonImage.sprite = sprite;
        }

        /// <summary>
        /// Tints the capsule as wrong and disables its input, so it ignores clicks until
        /// SetSelected or SwitchInput re-enables it.
        /// </summary>
        public void SetWrong()
        {
            Button.image.color = wrongColor;
            buttonImage.color = wrongColor;

            SwitchInput(false);
        }
        

        /// <summary>
        /// Runs after SetSelected updates Selected, so the tint always matches the new state.
        /// </summary>
        protected override void OnSelection()
        {
            Button.image.color = Selected ? selectedColor : defaultColor;
            buttonImage.color = Selected ? selectedColor : defaultColor;
        }
    }
}
