/*
 * Extends a special message with executioner and victim texts and an icon, and makes its fade
 * scale each element's own alpha rather than overwrite it.
 */
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Messages
{
    public class ExecutionSpecialMessageInfo : SpecialMessageInfo
    {
        [SerializeField] private TextMeshProUGUI executionerText;
        [SerializeField] private TextMeshProUGUI victimText;
        [SerializeField] private Image icon;

        /// <summary>
        /// These hold the alphas the elements have when Awake runs, so fades are relative to the
        /// designed look.
        /// </summary>
        private float killerTextAlphaChanel;
        private float victimTextAlphaChanel;
        private float iconAlphaChanel;

        protected override void Awake()
        {
            base.Awake();

            killerTextAlphaChanel = executionerText.color.a;
            victimTextAlphaChanel = victimText.color.a;
            iconAlphaChanel = icon.color.a;
        }

        public void SetMessage(string killer, string victim)
        {
            executionerText.text = killer;
            victimText.text = victim;
        }

        protected override void SetAlphaChannel(float alphaValue)
        {
            base.SetAlphaChannel(alphaValue);
            // Example: a text authored at alpha 0.8 and faded with alphaValue 0.5 gets 0.4, and
            // alphaValue 1 restores 0.8.
            executionerText.color = executionerText.color.SetAlphaChannel(alphaValue * killerTextAlphaChanel);
            victimText.color = victimText.color.SetAlphaChannel(alphaValue * victimTextAlphaChanel);
            icon.color = icon.color.SetAlphaChannel(alphaValue * iconAlphaChanel);
        }
    }
}
