/*
 * Alert-hosted menu in which the user picks a preferred language from a dropdown and confirms it
 * into the settings manager. Each dropdown change turns the option text into a language code.
 * Confirming hides the alert and stores that code.
 */
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    [RequireComponent(typeof(Alert))]
    public class PreferedLanguageSelectionMenu : MonoBehaviour
    {
        [SerializeField]
        private Dropdown languageDropdown;
        [SerializeField]
        private Button confirmButton;

        private readonly Subscriptions subscriptions = new Subscriptions();
        private SettingsManager SettingsManager => SettingsManager.Instance;
        private Alert alert;

        private string selectedLanguage;

        private void Awake()
        {
            alert = GetComponent<Alert>();

            // Listeners are added in Awake and removed only in OnDestroy, so they stay attached
            // while the object is inactive.
            subscriptions
                .Add(languageDropdown.onValueChanged.Subscribe(OnValueChanged))
                .Add(confirmButton.onClick.Subscribe(OnConfirmClick));
        }

        private void OnValueChanged(int index)
        {
            // A negative index is reset to 0. Assigning the dropdown value can raise
            // onValueChanged again, this time with 0.
            if (index < 0)
            {
                index = 0; // item with index 0 as the default item. 
                languageDropdown.value = index;
            }

            // The code is derived from the option's display text, so each option label must be a
            // language name that LocalizationManager can map to a code.
            selectedLanguage = LocalizationManager.GetLanguageCode(languageDropdown.options[index].text);
        }

        /// <summary>
        /// If the dropdown never changed, selectedLanguage is read from its current value before it is stored.
        /// </summary>
        private void OnConfirmClick()
        {
            alert.Hide();
            if (selectedLanguage == null)
                OnValueChanged(languageDropdown.value);
            SettingsManager.PreferredLanguage = selectedLanguage;
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
