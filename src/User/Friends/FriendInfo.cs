/*
 * Joins one PlayFab friend record with the matching Photon presence record into a single read-only
 * view. Identity and display name come from PlayFab; online state and room come from Photon.
 */
using Photon.Realtime;
using PlayFabFriendInfo = PlayFab.ClientModels.FriendInfo;

namespace ElteVan.Mimicry.User.Friends
{
    public class FriendInfo
    {
        private readonly PlayFabFriendInfo playFabInfo;
        private readonly global::Photon.Realtime.FriendInfo photonInfo;

        public FriendInfo(PlayFabFriendInfo playFabInfo, global::Photon.Realtime.FriendInfo photonInfo)
        {
            this.playFabInfo = playFabInfo;
            this.photonInfo = photonInfo;
        }

        public string UserId => playFabInfo.FriendPlayFabId;
        public string DisplayName => playFabInfo.TitleDisplayName;
        /// <summary>
        /// A null Photon record means no presence data was found, and it counts as offline; RoomId
        /// is then null as well.
        /// </summary>
        public bool IsOnline => photonInfo != null && photonInfo.IsOnline;
        public string RoomId => photonInfo?.Room;
    }
}
