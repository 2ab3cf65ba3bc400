using System.Linq;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.User.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The settings' quality, fps and microphone dropdowns with the options the scene lists,
        /// in the order of the values the menu indexes them by.
        /// </summary>
        private static void SettingsOptions(GameObject canvas)
        {
            var qualities = QualityHelper.AllValues.Select(quality => quality.ToString()).ToList();
            foreach (var settings in canvas.GetComponentsInChildren<SettingsMenu>(true))
            {
                foreach (var (field, options) in new[]
                {
                    ("qualityDropdown", qualities), ("qualityDropdownSteam", qualities), ("fpsDropdown", QualityHelper.FpsValues.Select(fps => fps.ToString()).ToList()),
                    ("microphoneDropdown", System.Enum.GetNames<Photon.Voice.Unity.Recorder.MicType>().ToList())
                })
                {
                    Get<Dropdown>(settings, field).AddOptions(options);
                }
            }
        }
    }
}
