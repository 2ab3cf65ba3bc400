/*
 * Relays respawns across the PUN room. When the local character respawns, Respawn sends the
 * position, rotation and transform flag to every other client, and each receiver replays them on
 * its own Respawner. Awake must run before either method so that both cached components exist.
 */
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Traits;
using Opsive.UltimateCharacterController.Networking.Traits;
using Photon.Pun;
using UnityEngine;
using RpcTarget = Photon.Pun.RpcTarget;

namespace ElteVan.Mimicry.Game.Spawn
{
    /// <summary>
    /// Connects the UCC's Respawner to PUN.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class PunRespawnerMonitor : MonoBehaviour, INetworkRespawnerMonitor
    {
        private Respawner m_Respawner;
        private PhotonView m_PhotonView;

        /// <summary>
        /// Initializes the default values.
        /// </summary>
        private void Awake()
        {
            m_Respawner = gameObject.GetCachedComponent<Respawner>();
            m_PhotonView = gameObject.GetCachedComponent<PhotonView>();
        }

        /// <summary>
        /// Respawns the character with the right values.
        /// </summary>
        /// <param name="position">The position of the character.</param>
        /// <param name="rotation">The rotation of the character.</param>
        /// <param name="transformChange">Does the respawn change the transform?</param>
        public void Respawn(Vector3 position, Quaternion rotation, bool transformChange)
        {
            // RpcTarget.Others excludes the sending client, so only remote copies receive
            // RespawnRPC, and this method never respawns the local character itself.
            m_PhotonView.RPC(nameof(RespawnRPC), RpcTarget.Others, position, rotation, transformChange);
        }

        /// <summary>
        /// Respawns the character when the RPC is received.
        /// </summary>
        /// <param name="position">The position that the respawn is being requested with.</param>
        /// <param name="rotation">The rotation that the respawn is being requested with.</param>
        /// <param name="transformChange">Does the respawn change the transform?</param>
        [PunRPC]
        private void RespawnRPC(Vector3 position, Quaternion rotation, bool transformChange)
        {
            // Runs on each receiving client with the sender's values, applying the same respawn to
            // that client's copy of the character.
            m_Respawner.Respawn(position, rotation, transformChange);
        }
    }
}
