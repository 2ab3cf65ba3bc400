/*
 * Picks up an item as soon as a player walks into its trigger, with no interact button. Overlap
 * checks go through the same busy-checked interaction and pickup rules as PickupInteractable.
 */
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Objects.CharacterAssist;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive
{
    [RequireComponent(typeof(ItemPickup))]
    public class TriggerPickupInteractable : PickupInteractable
    {
        private void OnTriggerEnter(Collider other)
        {
            var isPlayer = TryGetCharacter(other, out var player);

            // Through a class reference this calls MasterInteractable's public CanInteract (the
            // busy flags and base checks), not the explicit monster-form check.
            if (isPlayer && CanInteract(player.GameObject))
            {
                Interact(player.GameObject);
            }
        }

        /// <summary>
        /// Any collider tagged "Player" counts, and the character is found through the parent
        /// UltimateCharacterLocomotion.
        /// </summary>
        private static bool TryGetCharacter(Collider collider, out SpawnedCharacter character)
        {
            if (collider.CompareTag("Player"))
            {
                var UCL = collider.GetComponentInParent<UltimateCharacterLocomotion>();
                character = SceneSingleton<SpawnManager>.Instance.GetCharacter(UCL.gameObject);
                return true;
            }
            else
            {
                character = null;
                return false;
            }
        }
    }
}
