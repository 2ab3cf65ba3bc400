/*
 * On start, loads user settings and initializes the game's volume manager before pushing the
 * preloading route, so the menu opens with settings already applied.
 */
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;

namespace ElteVan.Mimicry.Preloading
{
    public class PreloadingStartup : BaseMenu
    {
        private static SettingsManager SettingsManager => SettingsManager.Instance;

        private void Start()
        {
            SettingsManager.Load();
            Singleton<GameManager>.Instance.VolumeManager.Init();

            router.Push("/preloading");
        }
    }
}
