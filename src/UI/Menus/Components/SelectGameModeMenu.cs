/*
 * Menu of game mode cells sharing one toggle group. The cell for the saved mode starts on, turning
 * a cell on saves its mode, and its rules button pushes "/rules" with that mode. Back pops the
 * router.
 */
using System;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace ElteVan.Mimicry.UI.Menus.Components
{
	public class SelectGameModeMenu : BaseMenu
	{
		[SerializeField] private Button backButton;

		[SerializeField] private ToggleGroup cellsGroup;
		[SerializeField] private GameModeCell[] cells;
		
		private void OnEnable()
		{
			subscriptions.Add(backButton.onClick.Subscribe(router.Back));

			var currentMode = SettingsManager.Instance.GameMode;
			foreach (var cell in cells)
			{
				// Set without notification, so initialising the cells does not write the mode back
				// to settings.
				cell.toggle.SetIsOnWithoutNotify(cell.mode == currentMode);
				cell.toggle.group = cellsGroup;
				// Each lambda captures its own cell, so each handler reports that cell's mode.
				subscriptions.
				Add(cell.toggle.onValueChanged.Subscribe(selected => OnModeCellSelected(cell.mode, selected))).
				Add(cell.rulesButton.onClick.Subscribe(() => OnModeRulesClicked(cell.mode)));
			}
		}

		private void OnModeCellSelected(GameMode mode, bool selected)
		{
			logger.Trace("OnModeCellSelected", mode, selected);
			
			// Cells also report being switched off; only the cell turned on changes the setting.
			if (selected)
				SettingsManager.Instance.GameMode = mode;
		}

		private void OnModeRulesClicked(GameMode mode)
		{
			router.Push("/rules", RulesMenu.WithMode(mode));
		}
	}
}
