// Stand-in for Photon.Realtime client, regions and callback interfaces: working replacement (regions are this process's server).
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public class LoadBalancingClient
    {
        public RegionHandler RegionHandler { get; internal set; }

        public void Disconnect() => PhotonNetwork.Disconnect();
    }

    public class Region
    {
        internal Region(string code)
        {
            Code = code;
        }

        public string Code { get; }
        public int Ping { get; internal set; }
    }

    public class RegionHandler
    {
        internal RegionHandler(IEnumerable<string> codes)
        {
            EnabledRegions = codes.Select(code => new Region(code)).ToList();
        }

        public List<Region> EnabledRegions { get; }
        public Region BestRegion => EnabledRegions.OrderBy(region => region.Ping).FirstOrDefault();

        /// <summary>
        /// The regions are in this process, so each ping is the time a local round trip takes (0 ms).
        /// </summary>
        public bool PingMinimumOfRegions(Action<RegionHandler> onCompleteCallback, string previousSummary)
        {
            foreach (var region in EnabledRegions)
            {
                region.Ping = 0;
            }
            onCompleteCallback?.Invoke(this);
            return true;
        }
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);

        void OnPlayerLeftRoom(Player otherPlayer);

        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);

        void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps);

        void OnMasterClientSwitched(Player newMasterClient);
    }

    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }
}
