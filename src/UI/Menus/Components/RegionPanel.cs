/*
 * Shows the current region and language codes as text. Both are refreshed when the panel is
 * enabled and whenever a RegionChanged or PreferredLanguageChanged event arrives on the EventBus.
 * The subscriptions are made once in Awake and released in OnDestroy, so they also fire while the
 * panel is disabled.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.User.Settings.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using I2.Loc;
using Photon.Pun;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Components
{
	public class RegionPanel : MonoBehaviour
	{
		[SerializeField] private TMP_Text language;
		[SerializeField] private TMP_Text region;
		
		/// <summary>
		/// Maps region codes to display labels, so "us" is shown as "NA". Only the codes listed
		/// here have a label.
		/// </summary>
		private readonly Dictionary<string, string> regionsAlias = new ()
			{ { "eu", "EU" }, { "ru", "RU" }, { "us", "NA" }, { "sa", "SA" }, { "asia", "AS" }, { "in", "IN" } };

		private readonly Subscriptions subscriptions = new Subscriptions();
		
		private SettingsManager SettingsManager => SettingsManager.Instance;

		private void Awake()
		{
			subscriptions.
				Add(EventBus.Subscribe<RegionChanged>(UpdateRegion)).
				Add(EventBus.Subscribe<PreferredLanguageChanged>(UpdateLanguage));
		}

		private void OnEnable()
		{
			UpdateRegion();
			UpdateLanguage();
		}

		/// <summary>
		/// The label comes from the connected cloud region when in a room, and from the saved
		/// setting otherwise. Nothing is written while the saved setting is empty, even in a room.
		/// </summary>
		private async void UpdateRegion()
		{
			// Hack: wait a while for PhotonNetwork to update CloudRegion at startup
			await Task.Delay(300);
			
			if (!string.IsNullOrEmpty(SettingsManager.Region))
				region.text = regionsAlias[PhotonNetwork.InRoom ? PhotonNetwork.CloudRegion : SettingsManager.Region];
		}

		/// <summary>
		/// When no preference is saved, the current localization language code is stored as the
		/// preference, so later reads see it too.
		/// </summary>
		private void UpdateLanguage()
		{
			if (string.IsNullOrEmpty(SettingsManager.PreferredLanguage))
				SettingsManager.PreferredLanguage = LocalizationManager.CurrentLanguageCode;
			
			language.text = SettingsManager.PreferredLanguage.ToUpper();
		}

		private void OnDestroy()
		{
			subscriptions.UnsubscribeAll();
		}
	}
}
