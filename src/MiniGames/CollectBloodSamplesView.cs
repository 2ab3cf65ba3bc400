/*
 * Shows the volume as "current|max" text, coloured by comparing the two numbers, and plays the
 * completion popup.
 */
using UnityEngine;
using System.Collections;
using TMPro;

namespace ElteVan.Mimicry.MiniGames
{
    public class CollectBloodSamplesView : MonoBehaviour
    {
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private TextMeshProUGUI text;

        [SerializeField] private I2.Loc.LocalizedString complete;

        [SerializeField] private Color defaultColoor;
        [SerializeField] private Color wrongColor;
        [SerializeField] private Color completeColor;

        public void ToDefault()
        {
            popUp.Hide();
            popUp.ClearProgress();
        }

        public void SetVolume(float current, float max)
        {
            text.text = $"{current}|{max}";

            // E.g. 5|5 uses completeColor, 6|5 uses wrongColor and 3|5 uses the default colour.
            if (current == max)
            {
                text.color = completeColor;
            }
            else if (current > max)
            {
                text.color = wrongColor;
            }
            else
            {
                text.color = defaultColoor;
            }
        }

        public IEnumerator Complete()
        {
            popUp.SetLocalize(complete);
            yield return popUp.FadeIn();

            yield return popUp.StartCompleteAnimation(true);
        }
    }
}
