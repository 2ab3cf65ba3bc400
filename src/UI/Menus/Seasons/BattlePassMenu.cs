/*
 * Shows the battle pass tab with a back button wired to the router and a label counting down to
 * the end of the current season.
 */
using System;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.User.Requests;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Seasons
{
	public class BattlePassMenu : TabMenu
	{
		[SerializeField] private Button   backButton;
		[SerializeField] private TMP_Text seasonTimerText;
		

		protected override void OnEnable()
		{
			base.OnEnable();
			
			subscriptions
				.Add(backButton.onClick.Subscribe(() => router.Back()));

			SetSeasonTimer();
		}

		/// <summary>
		/// Awaits the season cursor and writes the time left until the season's finishTime,
		/// measured from UTC now; with no current season the label is left as it was.
		/// </summary>
		private async void SetSeasonTimer()
		{
			var cursor = await UserService.SeasonCursor.GetValue();
			if (cursor.season != null)
			{
				var duration = cursor.season.finishTime - DateTime.UtcNow;
				seasonTimerText.text = duration.ToSeasonTimerString();
			}
		}
	}
}
