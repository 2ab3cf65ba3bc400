/*
 * Route table for the preloading menu, mapping five paths under "/preloading" to menu instances
 * assigned in the inspector. A new array is built each time Routes is read.
 */
using System;
using ElteVan.Mimicry.UI.Mapping;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Routing;
using UnityEngine;

namespace ElteVan.Mimicry.Preloading
{
    [Serializable]
    public class PreloadingMenuConfig : RouterConfig
    {
        [SerializeField] private PreloadingMenu preloadingMenu;
        [SerializeField] private SettingsMenu settingsMenu;
        [SerializeField] private ControlsMenu controlsMenu;
        [SerializeField] private RulesMenu rulesMenu;
        [SerializeField] private UIMapperMenu mapperMenu;

        public override Route[] Routes => new[]
        {
            new Route("/preloading", preloadingMenu),
            new Route("/preloading/rules", rulesMenu),
            new Route("/preloading/settings", settingsMenu),
            new Route("/preloading/settings/controls", controlsMenu),
            new Route("/preloading/settings/mapper", mapperMenu),
        };
    }
}
