/*
 * Hands out ItemPickup contents through the master-routed interaction. Characters in monster form
 * are refused both when asking and when the pickup runs. When showCount is set and the character
 * is a player, it refuses a full inventory with a message, a sound and a Cancel. Otherwise it runs
 * the Opsive pickup into slotID, vibrates for the local player, and shows the localized message
 * with the largest item amount.
 */
using System.Linq;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.UI.Game.Messages;
using ElteVan.Mimicry.Utility;
using I2.Loc;
using Opsive.Shared.Events;
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Items;
using Opsive.UltimateCharacterController.Objects.CharacterAssist;
using Opsive.UltimateCharacterController.Traits;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive
{
    [RequireComponent(typeof(ItemPickup))]
    public class PickupInteractable : MasterInteractable, IInteractableTarget
    {
        /// <summary>
        /// Slot index passed directly to DoItemPickup.
        /// </summary>
        [SerializeField] private int slotID;
        [SerializeField] private LocalizedString message;
        [SerializeField] private bool showCount;

        private ItemPickup itemPickup;

        protected override void Start()
        {
            base.Start();
            itemPickup = gameObject.GetCachedComponent<ItemPickup>();
        }

        /// <summary>
        /// Target-side check, separate from MasterInteractable's public CanInteract, which deals
        /// only with busy flags.
        /// </summary>
        bool IInteractableTarget.CanInteract(GameObject character) =>
            !SceneSingleton<SpawnManager>.Instance.GetCharacter(character).IsMonsterForm();

        void IInteractableTarget.Interact(GameObject character)
        {
            var spawnedCharacter = SceneSingleton<SpawnManager>.Instance.GetCharacter(character);

            var monsterForm = spawnedCharacter.CharacterLocomotion.GetAbility<MonsterForm>();
            // Checked again because the character may have changed form between the request and
            // the master's broadcast.
            if (monsterForm != null && monsterForm.IsActive)
            {
                FinishInteraction(InteractableAction.Cancel);
                return;
            }

            if (spawnedCharacter.IsPlayer && showCount)
            {
                var controller = character.GetCachedComponent<ItemController>();
                // Uses the definition with the largest amount; for amounts 1 and 5 it checks the
                // definition with 5.
                var itemDefinition = itemPickup.GetItemDefinitionAmounts().OrderByDescending(x => x.Amount)
                    .First().ItemDefinition;

                // Refuses when the item is new, unusable and the inventory is full, or when the
                // usable stack for it is already full.
                if ((!controller.HasItem(itemDefinition) && controller.IsUnusableItem(itemDefinition) &&
                     controller.IsFullInventory()) || controller.IsFullUsableItems(itemDefinition))
                {
                    SceneSingleton<MessageManager>.Instance.ShowCommonMessage(controller.MessageFullInventory.mTerm);
                    controller.FullInventoryAudioClipSet.PlayAudioClip(null);
                    FinishInteraction(InteractableAction.Cancel);
                    return;
                }
            }

            var inventoryBase = character.GetCachedComponent<Opsive.UltimateCharacterController.Inventory.InventoryBase>();
            itemPickup.DoItemPickup(character, inventoryBase, slotID, true, true);

            if (spawnedCharacter.IsLocalPlayer)
            {
                PlayVibration();
            }

            // The largest amount is shown only with showCount; for amounts 2 and 4 the message
            // gets 4, otherwise it gets 0.
            var count = showCount ? itemPickup.GetItemDefinitionAmounts().Max(x => x.Amount) : 0;

            if (!string.IsNullOrEmpty(message.mTerm) && spawnedCharacter.IsPlayer)
            {
                SceneSingleton<MessageManager>.Instance.ShowCommonMessage(message.mTerm, count);
            }
        }

        private void PlayVibration()
        {
            Singleton<GameManager>.Instance.VibrationManager.PlayLightVibration();
        }
    }
}
