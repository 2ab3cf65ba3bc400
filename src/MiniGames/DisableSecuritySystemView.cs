/*
 * Displays the security game's hint text and the typed input.
 */
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class DisableSecuritySystemView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI inputText;
        [SerializeField]
        private TextMeshProUGUI hintText;
        [SerializeField]
        private GameObject inputHint;

        public void SetInputText(string value)
        {
            // The placeholder object is shown only while the input is empty, such as at level
            // start or after a failed attempt.
            inputHint.SetActive(value == string.Empty);
            inputText.text = value;
        }

        public void SetHintText(string value)
        {
            hintText.text = value;
        }
    }
}
