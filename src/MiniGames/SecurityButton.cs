/*
 * Keypad button that reports its number through OnButtonPressed when it is clicked.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class SecurityButton : MonoBehaviour
    {
        public event Action<int> OnButtonPressed;
        [SerializeField]
        private TextMeshProUGUI buttonText;
        [SerializeField]
        private Button button;
        [SerializeField]
        private int currentNumber;

        private void OnEnable()
        {
            // The lambda reads currentNumber at click time, so SetNumber takes effect without
            // registering the listener again.
            button.onClick.AddListener(() => OnButtonPressed?.Invoke(currentNumber));
        }

        private void OnDisable()
        {
            // Removes every listener on the button, including any added elsewhere.
            button.onClick.RemoveAllListeners();
        }

        public void SetNumber(int number)
        {
            currentNumber = number;
            buttonText.text = number.ToString();
        }
    }
}
