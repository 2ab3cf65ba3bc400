/*
 * Lets a human player escape through a hatch once it has been switched on and the room is in the
 * hatch phase. Hatches start disabled, and the component's enabled flag serves only as the switch
 * that lets interaction happen. An interaction by the local player's own character turns off that
 * character's gameplay input, waits escapeDelay seconds, and then marks the player as escaped only
 * if they are still a living human.
 */
using System.Collections;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility.Events;
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.AddOns.Multiplayer.PhotonPun.Traits;
using Opsive.UltimateCharacterController.Traits;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Game.Hatches
{
    [RequireComponent(typeof(PhotonView))]
    [RequireComponent(typeof(PunInteractableMonitor))]
    public class Hatch : MonoBehaviour, IInteractableTarget
    {
        /// <summary>
        /// Seconds between the start of the interaction and the escape being recorded.
        /// </summary>
        [SerializeField] private float escapeDelay = 1f;

        /// <summary>
        /// Hatches begin closed so that CanInteract fails until HatchesManager enables some of
        /// them.
        /// </summary>
        private void Awake() => enabled = false;

        bool IInteractableTarget.CanInteract(GameObject character)
        {
            var photonView = character.GetCachedComponent<PhotonView>();

            // Every condition must hold: the hatch is enabled, the character belongs to this
            // client, its owner is human, and the room is in the hatch phase.
            return
                enabled &&
                photonView.IsMine &&
                photonView.Owner.IsHuman() &&
                PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.Hatch);
        }

        void IInteractableTarget.Interact(GameObject character)
        {
            var photonView = character.GetCachedComponent<PhotonView>();

            // Only the client that owns the character runs the escape, so each player's escape is
            // recorded once.
            if (photonView.IsMine == false)
                return;
            
            StartCoroutine(EscapeRoutine(character, photonView.Owner));
        }

        private IEnumerator EscapeRoutine(GameObject character, global::Photon.Realtime.Player player)
        {
            EventBus.Dispatch(new GameplayInputChanged(character, active: false));

            yield return new WaitForSeconds(escapeDelay);

            // The player's state is checked again after the delay, so a player who dies during the
            // wait does not escape.
            if (player.IsAliveHuman())
                player.SetHatchEscaped();
        }
    }
}
