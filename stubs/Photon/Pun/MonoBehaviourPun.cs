// Stand-in for Photon.Pun MonoBehaviourPun and MonoBehaviourPunCallbacks: working replacement (registers for callbacks while enabled).
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class MonoBehaviourPun : MonoBehaviour
    {
        private PhotonView view;

        public PhotonView photonView
        {
            get
            {
                if (view == null)
                {
                    view = GetComponent<PhotonView>() ?? GetComponentInParent<PhotonView>();
                }
                return view;
            }
        }
    }

    /// <summary>
    /// This stub implements only IInRoomCallbacks, while PUN's class also implements the
    /// connection, matchmaking, lobby and error callback interfaces; here those other callbacks
    /// reach only subclasses of this class.
    /// </summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun, IInRoomCallbacks
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);

        public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);

        public virtual void OnRegionListReceived(RegionHandler regionHandler)
        {
        }

        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnCustomAuthenticationFailed(string debugMessage)
        {
        }

        public virtual void OnDisconnected(DisconnectCause cause)
        {
        }

        public virtual void OnRoomListUpdate(List<RoomInfo> roomList)
        {
        }

        public virtual void OnFriendListUpdate(List<FriendInfo> friendList)
        {
        }

        public virtual void OnCreateRoomFailed(short returnCode, string message)
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnJoinRoomFailed(short returnCode, string message)
        {
        }

        public virtual void OnLeftRoom()
        {
        }

        public virtual void OnErrorInfo(ErrorInfo errorInfo)
        {
        }

        public virtual void OnPlayerEnteredRoom(Player newPlayer)
        {
        }

        public virtual void OnPlayerLeftRoom(Player otherPlayer)
        {
        }

        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
        }

        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
        }

        public virtual void OnMasterClientSwitched(Player newMasterClient)
        {
        }
    }
}
