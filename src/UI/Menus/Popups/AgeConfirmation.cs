/*
 * Lets the player pick an age on a slider, writes each value to SettingsManager.Age, and closes
 * its Alert when confirmed.
 */
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    [RequireComponent(typeof(Alert))]
    public class AgeConfirmation : MonoBehaviour
    {
        [SerializeField] private Slider ageSlider;
        [SerializeField] private TMP_Text ageTitle;
        [SerializeField] private Button confirmButton;

        private readonly Subscriptions subscriptions = new Subscriptions();

        private SettingsManager SettingsManager => SettingsManager.Instance;

        private void OnEnable()
        {
            // The slider is reset before the change handler is subscribed, so the age and title
            // are set here directly rather than through the handler.
            SettingsManager.Age = (int)ageSlider.minValue;
            ageSlider.value = ageSlider.minValue;
            ageTitle.text = ageSlider.value.ToString(CultureInfo.InvariantCulture);

            subscriptions.Add(confirmButton.onClick.Subscribe(GetComponent<Alert>().Hide))
                .Add(ageSlider.onValueChanged.Subscribe((float value) =>
                {
                    SettingsManager.Age = (int)value;

                    ageTitle.text = SettingsManager.Age.ToString();

                    // The top slider value gets a plus sign, so a maximum of 18 would read "18+".
                    if (value == ageSlider.maxValue)
                        ageTitle.text += "+";
                }));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
