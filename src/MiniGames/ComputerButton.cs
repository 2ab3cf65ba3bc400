/*
 * Drives one colored button of a click puzzle: each accepted click rerolls the button to a random
 * color other than its current one and then reports the click to listeners. Initialize sets either
 * a fixed or a random starting color and enables input, while StopInput freezes the button.
 * SetColor is the one place that maps a color to the image tint, picks the on sprite only for
 * Green, makes Gray buttons non-interactable and records CurrentColor.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static ElteVan.Mimicry.Utility.Extensions.EnumerableExtension;


namespace ElteVan.Mimicry.MiniGames
{
    public class ComputerButton : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private Image buttonImage;
        [SerializeField] private Sprite onSprite;
        [SerializeField] private Sprite offSprite;
        [SerializeField] private Color grayColor;
        [SerializeField] private Color yellowColor;
        [SerializeField] private Color orangeColor;
        [SerializeField] private Color redColor;
        [SerializeField] private Color blueColor;
        [SerializeField] private Color greenColor;

        private bool input;
        
        public event Action<ComputerButton> OnButtonClicked;
        
        public ButtonColor CurrentColor {get; private set;}


        private void OnEnable()
        {
            button.onClick.AddListener(ButtonClicked);
        }

        private void OnDisable()
        {
            // Removes every listener on the Unity button, not just ButtonClicked, so anything else
            // attached to its onClick is dropped as well when the component is disabled.
            button.onClick.RemoveAllListeners();
        }

        public void Initialize(ButtonColor buttonColor)
        {
            SetColor(buttonColor);
            input = true;
        }

        public void Initialize()
        {
            RandomNewColor();
            input = true;
        }

        public void SetColor(ButtonColor color)
        {
            // Gray buttons cannot be clicked; any other color makes the button interactable again,
            // even after StopInput.
            button.interactable = color != ButtonColor.Gray;
            switch (color)
            {
                case ButtonColor.Gray:
                    buttonImage.color = grayColor;
                    break;
                case ButtonColor.Yellow:
                    buttonImage.color = yellowColor;
                    break;
                case ButtonColor.Orange:
                    buttonImage.color = orangeColor;
                    break;
                case ButtonColor.Red:
                    buttonImage.color = redColor;
                    break;
                case ButtonColor.Blue:
                    buttonImage.color = blueColor;
                    break;
                case ButtonColor.Green:
                    buttonImage.color = greenColor;
                    break;
            }

            buttonImage.sprite = color == ButtonColor.Green ? onSprite : offSprite;
            CurrentColor = color;
        }

        public void StopInput()
        {
            input = false;
            button.interactable = false;
        }

        private void ButtonClicked()
        {
            // After StopInput, any click that still arrives is ignored, so the color stays put and
            // no event fires.
            if (input == false) return;
            // The color changes before the event is raised, so listeners reading CurrentColor
            // already see the new color.
            RandomNewColor();
            OnButtonClicked?.Invoke(this);
        }
        
        private void RandomNewColor()
        {
            var cur = (int) CurrentColor;
            // Range(1, 5) yields 1 to 5, which is Yellow through Green, so Gray (0) is never
            // picked; removing the current value prevents a repeat. Example: current Red (3)
            // leaves {1, 2, 4, 5}; current Gray removes nothing and leaves all five.
            var range = Enumerable.Range(1, 5).ToList();
            range.Remove(cur);
            SetColor((ButtonColor) range.Random());
        }

        public enum ButtonColor
        {
            Gray,
            Yellow,
            Orange,
            Red,
            Blue,
            Green
        }
    }
}
