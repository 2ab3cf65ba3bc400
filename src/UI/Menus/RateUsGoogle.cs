/*
 * Holds a single private handler that switches the rate-us prompt off by setting RateUsActive to
 * false in settings.
 */
using ElteVan.Mimicry.User.Settings;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus
{
    public class RateUsGoogle : MonoBehaviour
    {
        private void CompleteRate()
        {
            SettingsManager.Instance.RateUsActive = false;
        }
    }
}
