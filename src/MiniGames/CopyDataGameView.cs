/*
 * Shows a value-over-maximum counter through a localization parameter, colours it by how the value
 * compares with the maximum, and plays the completion pop-up. SetMaxValue has to run before
 * SetValue, because SetValue formats against the stored maximum.
 */
using I2.Loc;
using System.Collections;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class CopyDataGameView : MonoBehaviour
    {
        [SerializeField]
        private MiniGamePopUp popUp;
        [SerializeField]
        private TextMeshProUGUI text;
        [SerializeField]
        private LocalizationParamsManager localize;
        [SerializeField]
        private LocalizedString complete;
        [SerializeField]
        private Color defaultColoor;
        [SerializeField]
        private Color wrongColor;
        [SerializeField]
        private Color completeColor;
        private decimal maxValue;

        public void ToDefault()
        {
            popUp.Hide();
            popUp.ClearProgress();
        }

        public void SetMaxValue(decimal value)
        {
            maxValue = value;
        }

        public void SetValue(decimal value)
        {
            // The counter goes into localization parameter "0" as text such as "3/5".
            localize.SetParameterValue("0", $"{value}/{maxValue}", true);

            // An exact match uses the complete colour and anything above the maximum uses the
            // wrong colour. For example, 5 of 5 is complete, 6 of 5 is wrong, and 3 of 5 keeps the
            // default colour.
            if (value == maxValue)
                text.color = completeColor;
            else if (value > maxValue)
                text.color = wrongColor;
            else
                text.color = defaultColoor;

        }

        public IEnumerator Complete()
        {
            popUp.SetLocalize(complete);
            // The fade-in finishes before the completion animation starts.
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
        }
    }
}
