/*
 * Main page of the fallback menu shown when asset-pack delivery is disabled. On enable it wires
 * the play, rate-us and our-games buttons to show their alerts. It also makes the settings and
 * rules buttons push routes through the router, using the subscription list and router that the
 * base menu provides.
 */
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.Preloading
{
    public class PreloadingMenu : BaseMenu
    {
        [SerializeField] private Button playButton;
        [SerializeField] private Alert playAlert;

        [SerializeField] private Button rateUsButton;
        [SerializeField] private Alert rateUsAlert;

        [SerializeField] private Button ourGamesButton;
        [SerializeField] private Alert ourGamesAlert;

        [SerializeField] private Button settingsButton;
        [SerializeField] private Button rulesButton;

        private void OnEnable()
        {
            subscriptions
                .Add(playButton.onClick.Subscribe(playAlert.Show))
                .Add(rateUsButton.onClick.Subscribe(rateUsAlert.Show))
                .Add(ourGamesButton.onClick.Subscribe(ourGamesAlert.Show))
                .Add(settingsButton.onClick.Subscribe(() => { router.Push("/settings", SettingsMenu.CreateArguments(false)); }))
                .Add(rulesButton.onClick.Subscribe(() => { router.Push("/rules", RulesMenu.WithMode(GameMode.Default)); }));
        }
    }
}
