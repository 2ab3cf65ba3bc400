/*
 * A moving platform that runs only on the Photon master client; the component is enabled there
 * alone and re-evaluated when the master changes. Whenever the master's path update schedules the
 * next waypoint, an RPC to all clients plays the moving sound after that waypoint's delay,
 * shortened by the message's travel time. Photon callbacks are registered in Awake and removed in
 * OnDestroy.
 */
using ElteVan.Mimicry.Utility;
using Opsive.UltimateCharacterController.Objects;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Objects
{
    [RequireComponent(typeof(PhotonView))]
    public class SpaceMovingPlatform : MovingPlatform, IInRoomCallbacks
    {
        private static readonly Logger logger = Logger.Create<SpaceMovingPlatform>();

        private PhotonView photonView;
        private AudioSource audioSource;

        protected override void Awake()
        {
            base.Awake();
            photonView = GetComponent<PhotonView>();
            audioSource = GetComponentInChildren<AudioSource>();    
            PhotonNetwork.AddCallbackTarget(this);
            // Only the master client's copy is enabled.
            enabled = PhotonNetwork.IsMasterClient;
        }

        private void OnDestroy()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
        }

        protected override void UpdatePath()
        {
            // The base path update runs only while no next-waypoint event is pending.
            if (m_NextWaypointEvent == null)
            {
                base.UpdatePath();

                // If the base call left an event set, the sound RPC carries the Delay of waypoint
                // m_NextWaypoint.
                if (m_NextWaypointEvent != null)
                {
                    photonView.RPC(nameof(PlayMovingSoundRPC), RpcTarget.All, m_Waypoints[m_NextWaypoint].Delay);
                }
            }
        }

        [PunRPC]
        private void PlayMovingSoundRPC(float delay, PhotonMessageInfo info)
        {
            if (audioSource)
            {
                // Seconds since the RPC was sent; example: delay 2 and a message sent 0.15 s ago
                // gives PlayDelayed(1.85). The sender, also reached through RpcTarget.All, gets an
                // offset near zero.
                var offset = Mathf.Abs((float)(PhotonNetwork.Time - info.SentServerTime));
                
                logger.Trace(nameof(PlayMovingSoundRPC), offset, PhotonNetwork.Time, info.SentServerTime);

                audioSource.PlayDelayed(delay - offset);
            }
        }

        /// <summary>
        /// Required by IInRoomCallbacks; only OnMasterClientSwitched acts.
        /// </summary>
        public void OnPlayerEnteredRoom(Player newPlayer)
        {
        }

        public void OnPlayerLeftRoom(Player otherPlayer)
        {
        }

        public void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
        {
        }

        public void OnPlayerPropertiesUpdate(Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps)
        {
        }

        public void OnMasterClientSwitched(Player newMasterClient)
        {
            enabled = newMasterClient.IsLocal;
        }
    }
}
