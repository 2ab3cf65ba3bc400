/*
 * Displays the word the player must find and the progress counter for the computer mini-game.
 */
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class ActivateComputerView : MonoBehaviour
    {
        [SerializeField] 
        private TextMeshProUGUI rightText;
        [SerializeField] 
        private TextMeshProUGUI currentAttemptsText;
        
        public void SetRightText(string value)
        {
            // A null word is shown as empty text.
            rightText.SetText(value ?? "");
        }

        public void SetAttemptsCount(int currentAttempts, int maxAttempts)
        {
            // Progress is shown as the current and maximum counts joined by a bar, so 2 of 3
            // appears as "2|3".
            currentAttemptsText.SetText($"{currentAttempts}|{maxAttempts}");
        }
    }
}
