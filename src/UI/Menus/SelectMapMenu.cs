/*
 * Shows a set of map-and-mode cells that save the chosen pair to the user settings, plus buttons
 * for going back, reading mode rules and reading map descriptions. Cells are collected once in
 * Awake. Each OnEnable checks the cell that matches the stored settings and adds every toggle and
 * button handler to the shared subscriptions collection. Picking a cell stores its mode and map.
 * The info buttons open the rules route or show the map's description in an alert.
 */
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;
using ElteVan.Mimicry.Utility;

namespace ElteVan.Mimicry.UI.Menus
{
    public class SelectMapMenu : BaseMenu
    {
        [SerializeField] private Button backButton;
        [SerializeField] private ToggleGroup cellsGroup;
        [SerializeField] private Alert mapInfoAlert;
        [SerializeField] private Button classicModeInfoButton;
        [SerializeField] private Button deathmatchModeInfoButton;
        
        private SettingsManager SettingsManager => SettingsManager.Instance;
        private LevelManager LevelManager => GameManager.Instance.LevelManager;
        private MapModeCell[] cells;
        
        protected override void Awake()
        {
            base.Awake();
            
            // Collected only once, so cells added later are never wired up; Unity's default
            // overload also skips inactive children.
            cells = GetComponentsInChildren<MapModeCell>();
            logger.Trace("Found", cells.Length, "map cells");
        }
        
        private void OnEnable()
        {
            subscriptions
                .Add(backButton.onClick.Subscribe(router.Back))
                .Add(EscHandler.Instance.Subscribe(router.Back))
                .Add(classicModeInfoButton.onClick.Subscribe(() => OnModeInfoButtonClicked(GameMode.Default)))
                .Add(deathmatchModeInfoButton.onClick.Subscribe(() => OnModeInfoButtonClicked(GameMode.Deathmatch)));

            var currentMap = SettingsManager.SelectedMap;
            var currentMode = SettingsManager.GameMode;
            
            foreach (var cell in cells)
            {
                // Set without notify, so restoring the saved choice does not call
                // OnMapModeCellSelected and rewrite the settings. The map must match only in the
                // default mode; with Deathmatch stored, for example, a Deathmatch cell is checked
                // whatever its map.
                cell.toggle.SetIsOnWithoutNotify(cell.mode == currentMode && (cell.map == currentMap || currentMode != GameMode.Default));
                cell.toggle.group = cellsGroup;
                subscriptions
                    .Add(cell.toggle.onValueChanged.Subscribe(
                        (bool selected) => OnMapModeCellSelected(cell, selected)
                    ))
                    .Add(cell.infoButton.onClick.Subscribe(
                        () => OnMapInfoButtonClicked(cell)
                    ));
            }
        }
        
        private void OnModeInfoButtonClicked(GameMode mode)
        {
            logger.Trace("OnModeInfoButtonClicked", mode);
            router.Push("/rules", RulesMenu.WithMode(mode));
        }
        
        private async void OnMapInfoButtonClicked(MapModeCell cell)
        {
            logger.Trace("OnMapInfoButtonClicked", cell.map);
            
            var mapInfo = LevelManager.GetMapInfo(cell.map);
            await mapInfoAlert.Show(mapInfo.description);
        }
        
        private void OnMapModeCellSelected(MapModeCell cell, bool selected)
        {
            logger.Trace("OnMapModeCellSelected", cell.map, cell.mode, selected);
            // The toggle group also reports the cell being unchecked with false, so only the newly
            // selected cell writes the settings.
            if (!selected) return;
            
            SettingsManager.GameMode = cell.mode;
            SettingsManager.SelectedMap = cell.map;
        }
    }
}
