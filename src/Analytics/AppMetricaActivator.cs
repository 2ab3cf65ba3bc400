/*
 * Activates AppMetrica before the first scene loads, through Unity's load hook. A launch counts as
 * the first only when no settings file exists yet. On any other launch, AppMetrica is told to
 * treat the activation as an app update rather than a new install.
 */
using ElteVan.Mimicry.User.Settings;
using Io.AppMetrica;
using UnityEngine;

namespace ElteVan.Mimicry.Analytics
{
    public class AppMetricaActivator
    {
        private static readonly string APIKey = "YOUR_APPMETRICA_API_KEY";

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Activate()
        {
            var appMetricaConfig = new AppMetricaConfig(APIKey)
            {
                FirstActivationAsUpdate = !IsFirstLaunch()
            };
            AppMetrica.Activate(appMetricaConfig);
        }

        private static bool IsFirstLaunch()
        {
            return !SettingsManager.ExistsSettingsFile();
        }
    }
}
