/*
 * Defines the in-game router table: the pause menu at "/pause", with its settings, controls and
 * layout editor screens nested beneath it, plus a separate "/map" screen.
 */
using UnityEngine;
using ElteVan.Mimicry.UI.Mapping;

namespace ElteVan.Mimicry.UI.Routing
{
    [System.Serializable]
    public class GameMenuConfig : RouterConfig
    {
        [SerializeField] private Menus.PauseMenu pauseMenu;
        [SerializeField] private Menus.SettingsMenu settingsMenu;
        [SerializeField] private Menus.ControlsMenu controlsMenu;
        [SerializeField] private Menus.MapMenu mapMenu;
        [SerializeField] private UIMapperMenu mapperMenu;

        /// <summary>
        /// A new array is built each time Routes is read, each Route wrapping a serialized menu
        /// reference.
        /// </summary>
        public override Route[] Routes =>
            new Route[]
            {
                new Route("/pause", pauseMenu),
                new Route("/pause/settings", settingsMenu),
                new Route("/pause/settings/controls", controlsMenu),
                new Route("/pause/settings/mapper", mapperMenu),
                new Route("/map", mapMenu)
            };
    }
}
