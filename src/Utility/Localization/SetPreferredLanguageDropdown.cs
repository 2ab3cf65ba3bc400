/*
 * Fills a UI Dropdown with every language known to the localization sources. Each time the object
 * is enabled, it selects the entry for the language stored in settings.
 */
using ElteVan.Mimicry.User.Settings;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.Utility.Localization
{
    [RequireComponent(typeof(Dropdown))]
    public class SetPreferredLanguageDropdown : MonoBehaviour
    {
        private Dropdown dropdown;

        private SettingsManager SettingsManager => SettingsManager.Instance;

        private void Awake()
        {
            dropdown = GetComponent<Dropdown>();
            // The language list comes from the loaded sources, so they are loaded first when none
            // are present.
            if (LocalizationManager.Sources.Count == 0) {
                LocalizationManager.UpdateSources();
            }
            var languages = LocalizationManager.GetAllLanguages();
            dropdown.ClearOptions();
            dropdown.AddOptions(languages);
        }

        private void OnEnable()
        {
            var currentLanguageCode = LocalizationManager.GetLanguageFromCode(SettingsManager.PreferredLanguage);
            var languages = LocalizationManager.GetAllLanguages();
            // The options and this lookup both come from GetAllLanguages, so a list index matches
            // an option index. IndexOf returns -1 when the preferred language's name is not in the
            // list.
            dropdown.value = languages.IndexOf(currentLanguageCode);
        }
    }
}
