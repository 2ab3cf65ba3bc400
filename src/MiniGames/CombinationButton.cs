/*
 * Keypad button that reports its serialized number and itself through OnButtonPressed when
 * clicked, and switches between a pressed look and a default look.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class CombinationButton : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private Image image;
        [SerializeField] private Sprite defaultSprite;
        [SerializeField] private Sprite confirmSprite;
        [SerializeField] private RectTransform text;
        [SerializeField] private Vector3 defaultTextOffset;
        [SerializeField] private Vector3 pressedTextOffset;
        [SerializeField] private int currentNumber;
        public event System.Action<int, CombinationButton> OnButtonPressed;

        private void OnEnable()
        {
            // The listener is a lambda, so OnDisable can only clear it by removing all listeners
            // on the button.
            button.onClick.AddListener(() =>
            {
                OnButtonPressed?.Invoke(currentNumber, this);
            });
        }

        private void OnDisable()
        {
            button.onClick.RemoveAllListeners();
        }

        public void SetDefault()
        {
            image.sprite = defaultSprite;
            text.anchoredPosition = defaultTextOffset;
            button.interactable = true;
        }

        public void SetAccepted()
        {
            image.sprite = confirmSprite;
            text.anchoredPosition = pressedTextOffset;
            // Accepting also disables the button, so the same digit cannot be entered twice until
            // SetDefault.
            button.interactable = false;
        }
    }
}
