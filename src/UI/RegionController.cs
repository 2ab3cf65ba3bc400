/*
 * Chooses the Photon region and reports region pings. The stored handler pings the regions when
 * Photon delivers the region list or when GetPingOfRegions is called. On completion, a saved
 * region that is missing or no longer enabled is replaced with the best region. The client then
 * connects to the saved region if it is at the name server, and any pending task completes with
 * the enabled regions.
 */
#nullable enable
using System.Collections.Generic;
using System.Threading.Tasks;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace ElteVan.Mimicry.UI
{
    public class RegionController : SceneSingleton<RegionController>
    {
        [SerializeField]
        private Sprite goodPingIcon;
        [SerializeField]
        private Sprite mediumPingIcon;
        [SerializeField]
        private Sprite badPingIcon;
        [SerializeField]
        private int maxGoodPing;
        [SerializeField]
        private int maxMediumPing;

        private RegionHandler regionHandler;
        private TaskCompletionSource<List<Region>> regionCompletionPromise;

        private SettingsManager SettingsManager => SettingsManager.Instance;

        private void Awake()
        {
            if (PhotonNetwork.NetworkingClient.RegionHandler != null)
                regionHandler = PhotonNetwork.NetworkingClient.RegionHandler;
        }

        public override void OnRegionListReceived(RegionHandler regionHandler)
        {
            this.regionHandler = regionHandler;
            regionHandler.PingMinimumOfRegions(OnRegionPingCompleted, null);
        }

        public Task<List<Region>> GetPingOfRegions()
        {
            // Each call replaces the stored completion source, and a ping completion resolves only
            // the latest one. regionHandler must already be set by Awake or OnRegionListReceived,
            // otherwise this throws NullReferenceException.
            regionCompletionPromise = new TaskCompletionSource<List<Region>>();
            regionHandler.PingMinimumOfRegions(OnRegionPingCompleted, null);
            return regionCompletionPromise.Task;
        }

        public Sprite GetPingIcon(int ping)
        {
            // With maxGoodPing 80 and maxMediumPing 150, pings of 50, 80 and 150 pick the good,
            // medium and bad icons.
            return ping < maxGoodPing
                ? goodPingIcon
                : ping >= maxMediumPing
                    ? badPingIcon
                    : mediumPingIcon;
        }

        private void OnRegionPingCompleted(RegionHandler regionHandler)
        {
            if (string.IsNullOrEmpty(SettingsManager.Region) ||
                regionHandler.EnabledRegions.Exists(region => region.Code == SettingsManager.Region) == false)
                SettingsManager.Region = regionHandler.BestRegion.Code;

            if (PhotonNetwork.NetworkClientState == ClientState.ConnectedToNameServer)
                PhotonNetwork.ConnectToRegion(SettingsManager.Region);

            regionCompletionPromise?.TrySetResult(regionHandler.EnabledRegions);
        }
    }
}
