/*
 * Holds a bot's escape and alive flags. Escapes are sent as RPCs to every client, the sender
 * included, so each client sets its flag and dispatches a CharacterEscaped event for the character
 * with the given id. Kill and Respawn change only the local alive flag.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI
{
    [RequireComponent(typeof(PhotonView))]
    public class PunBot : MonoBehaviourPunCallbacks
    {
        private static SpawnManager SpawnManager => SceneSingleton<SpawnManager>.Instance;

        private bool _isGateEscaped;
        private bool _isHatchEscaped;
        private bool _isAlive = true;

        public bool IsGateEscaped()
        {
            return _isGateEscaped;
        }

        public bool IsHatchEscaped()
        {
            return _isHatchEscaped;
        }

        public void SetGateEscaped(string id)
        {
            // RpcTarget.All runs the handler locally as well, so the flag is set through the RPC
            // rather than here.
            photonView.RPC("SetGateEscapedRPC", RpcTarget.All, id);
        }

        [PunRPC]
        private void SetGateEscapedRPC(string id)
        {
            _isGateEscaped = true;
            
            EventBus.Dispatch(new CharacterEscaped(SpawnManager.GetCharacter(id)));
        }

        public void SetHatchEscaped(string id)
        {
            photonView.RPC("SetHatchEscapedRPC", RpcTarget.All, id);
        }

        [PunRPC]
        private void SetHatchEscapedRPC(string id)
        {
            _isHatchEscaped = true;
            
            EventBus.Dispatch(new CharacterEscaped(SpawnManager.GetCharacter(id)));
        }

        /// <summary>
        /// This is not networked, so other clients keep their own value.
        /// </summary>
        public void Kill()
        {
            _isAlive = false;
        }

        public bool IsAlive()
        {
            return _isAlive;
        }

        public void Respawn()
        {
            _isAlive = true;
        }
    }
}
