/*
 * Lets the player pick a Photon region from a list of RegionToggle rows, each showing its measured
 * ping. On enable it connects to Photon if needed, preselects the toggle for the saved region and
 * fills pings from RegionController. Rows with no ping result stay hidden because Init deactivated
 * them. Picking a toggle only records its code; the confirm button hides the Alert and writes the
 * choice to settings. Disabling the menu disconnects the Photon networking client.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
	[RequireComponent(typeof(Alert))]
	public class RegionSelectionMenu : MonoBehaviour
	{
		[SerializeField] private RegionToggle[] regionToggles;
		[SerializeField] private Button confirmButton;

		private Alert alert;
		private ISubscription confirmSubscription;

		private string selectedRegion;

		private RegionController RegionController => SceneSingleton<RegionController>.Instance;
		private SettingsManager SettingsManager => SettingsManager.Instance;

		private void Awake()
		{
			alert = GetComponent<Alert>();
			
			// Init has to run here in Awake because it fetches the Toggle that SetSelected needs
			// later in FillRegionsAsync, which runs from OnEnable.
			foreach (var toggle in regionToggles)
			{
				toggle.Init();
				toggle.onRegionSelected += OnRegionSelected;
			}
			
			confirmSubscription = confirmButton.onClick.Subscribe(OnConfirmClick);
		}

		private void OnEnable()
		{
			FillRegionsAsync();
		}
		
		private void OnDisable()
		{
			PhotonNetwork.NetworkingClient.Disconnect();
		}

		private async void FillRegionsAsync()
		{
			try
			{
				// Hidden again in the finally block, so the indicator clears even if connecting or
				// fetching pings throws.
				SceneSingleton<LoadingIndicator>.Instance.Show();

				// Connect to Photon to get region PING
				if (!PhotonNetwork.IsConnected)
					await SceneSingleton<MatchmakingController>.Instance.ConnectToPhoton();
			
				// Toggle selected region
				var selectedToggle = regionToggles.SingleOrDefault(x => x.RegionCode == SettingsManager.Region);
				// Toggles need distinct region codes, because SingleOrDefault throws on
				// duplicates. When no toggle matches the saved region, nothing is preselected.
				if (selectedToggle)
					selectedToggle.SetSelected();

				// Fill PINGs
				var regions = await RegionController.GetPingOfRegions();
				foreach (var regionToggle in regionToggles)
				{
					var region = regions.SingleOrDefault(x => x.Code == regionToggle.RegionCode);
					// Regions the controller did not report leave their toggle hidden.
					if (region != null)
						regionToggle.SetRegionPing(region.Ping, RegionController.GetPingIcon(region.Ping));
				}
			}
			finally
			{
				SceneSingleton<LoadingIndicator>.Instance.Hide();
			}
		}

		private void OnRegionSelected(string region)
		{
			selectedRegion = region;
		}

		/// <summary>
		/// selectedRegion is set only by a toggle turning on. Settings change only when the choice
		/// differs from the region currently connected.
		/// </summary>
		private void OnConfirmClick()
		{
			alert.Hide();
			
			if (PhotonNetwork.CloudRegion != selectedRegion)
				SettingsManager.Region = selectedRegion;
		}

		private void OnDestroy()
		{
			foreach (var toggle in regionToggles)
				if (toggle)
					toggle.onRegionSelected -= OnRegionSelected;
			
			confirmSubscription.Unsubscribe();
		}
	}
}
