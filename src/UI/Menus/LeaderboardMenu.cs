/*
 * Shows a season leaderboard with one tab per season and a fixed set of preset cells. On enable it
 * rebuilds the tabs under a loading indicator: the current season comes first unless it is
 * off-season, then the earlier seasons. Selecting a tab loads that season's leaderboard by index
 * into the preset cells, plus a separate row for the local player. Both the back button and Esc
 * route back.
 */
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.UI.ScriptableObjects;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.User.PlayFab.Financial;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.DataStructures;
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
	public class LeaderboardMenu : BaseMenu
	{
		[SerializeField] private Button backButton;
		[SerializeField] private ToggleGroup tabsContainer;
		[SerializeField] private LeaderboardTab tabPrefab;
		[SerializeField] private GameObject cellsContainer;
		[SerializeField] private LeaderboardCell[] cells;
		[SerializeField] private LeaderboardCell localCell;
		
		/// <summary>
		/// Index of the season whose board is shown. It is reset on every enable so that the first
		/// tab selection after opening triggers a load.
		/// </summary>
		private int currentTabIndex = -1;

		private Components.FlagsManager FlagsManager => GameManager.Instance.FlagsManager;
		
		private void OnEnable()
		{
			currentTabIndex = -1;
			UsingLoading(InitSeasons);
			subscriptions
				.Add(backButton.onClick.Subscribe(router.Back))
				.Add(EscHandler.Instance.Subscribe(router.Back))
				;
		}

		private async Task InitSeasons()
		{
			// Old tabs are destroyed so that reopening the menu does not duplicate them.
			tabsContainer.gameObject.DestroyChildren();

			var seasonCursor = await UserService.SeasonCursor.GetValue();
			// During the off-season no current-season tab is created and only past seasons are
			// listed.
			if (!seasonCursor.IsOffSeason())
			{
				var tab = Instantiate(tabPrefab, tabsContainer.transform);
				tab.Index = seasonCursor.index;
				tab.seasonTitleText.text = Strings.currentSeason;
				tab.toggle.group = tabsContainer;
				subscriptions.Add(tab.OnSelected(OnTabSelected));
			}

			// Keeps only seasons before the current index and reverses the returned order. If the
			// service returns indices 1, 2, 3 and the current index is 3, tabs are added for 2 and
			// then 1.
			var cursors = (await UserService.GetLeaderboardSeasonCursors())
				.Where(cursor => cursor.index < seasonCursor.index)
				.Reverse()
				.ToArray();
			
			foreach (var cursor in cursors)
			{
				var tab = Instantiate(tabPrefab, tabsContainer.transform);
				tab.Index = cursor.index;
				tab.seasonTitleText.text = string.Format(Strings.seasonFormat, cursor.number);
				tab.toggle.group = tabsContainer;
				subscriptions.Add(tab.OnSelected(OnTabSelected));
			}
			
			// Asks the ToggleGroup to settle its on/off state now that all tabs are in place.
			tabsContainer.EnsureValidState();
		}

		private void OnTabSelected(LeaderboardTab tab)
		{
			logger.Trace("OnTabSelected", tab.Index);
			// Reselecting the tab that is already shown does not fetch the board again.
			if (currentTabIndex != tab.Index)
			{
				currentTabIndex = tab.Index;
				UsingLoading(() => InitLeaderboard(tab.Index));
			}
		}

		/// <summary>
		/// Fills at most cells.Length entries, and any further entries are not shown. With 10 cells
		/// and 3 entries, cells 0 to 2 are filled and cells 3 to 9 are hidden.
		/// </summary>
		private async Task InitLeaderboard(int index)
		{
			var leaderboard = await UserService.GetLeaderboard(index);
			
			var items = leaderboard.top;
			for (var i = 0; i < cells.Length; i++)
			{
				var cell = cells[i];
				if (i < items.Count)
				{
					var item = items[i];
					cell.placeText.text = item.rank.ToString();
					cell.nameText.text = item.displayName;
					// GetOrDefault supplies a sprite even for flags it does not know.
					cell.flagImage.sprite = FlagsManager.GetOrDefault(item.flag);
					cell.xpText.text = item.xp.ToString();
					cell.gameObject.SetActive(true);
				}
				else
				{
					cell.gameObject.SetActive(false);
				}
			}

			var player = leaderboard.player;
			// A null player means the local user is not on this board, so the row shows "_" as the
			// rank, the user's own name and flag, and an empty XP field.
			if (player != null)
			{
				localCell.placeText.text = player.rank.ToString();
				localCell.nameText.text = player.displayName;
				localCell.flagImage.sprite = FlagsManager.GetOrDefault(player.flag);
				localCell.xpText.text = player.xp.ToString();
			}
			else
			{
				localCell.placeText.text = "_";
				localCell.nameText.text = await UserService.DisplayName.GetValue();
				localCell.flagImage.sprite = FlagsManager.GetOrDefault(await UserService.Flag.GetValue());
				localCell.xpText.text = "";
			}
		}
	}
}
