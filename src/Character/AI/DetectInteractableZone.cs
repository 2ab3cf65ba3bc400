/*
 * Sorts interactable objects entering a trigger into named lists that the AI reads through Items.
 * On entry, objects are filtered by layer mask, and pickups are classified by the identifier of
 * their first item amount. Box pickup locations are admitted only on a random roll against a
 * remote config chance. On exit, the object is removed from every list.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.Utility;
using Opsive.UltimateCharacterController.Objects.CharacterAssist;
using Opsive.UltimateCharacterController.Traits;
using UnityEngine;
using ItemType = Opsive.UltimateCharacterController.Inventory.ItemType;
using MathUtility = Opsive.UltimateCharacterController.Utility.MathUtility;

namespace ElteVan.Mimicry.Character.AI
{
    public class DetectInteractableZone : MonoBehaviour
    {
        /// <summary>
        /// These keys are fixed here, so code reading Items must use these exact strings.
        /// </summary>
        public Dictionary<string, List<Interactable>> Items { get; } = new()
        {
            { "Weapons", new List<Interactable>() },
            { "Ammo", new List<Interactable>() },
            { "Bandages", new List<Interactable>() },
            { "Energies", new List<Interactable>() },
            { "Boxes", new List<Interactable>() },
        };

        [SerializeField] private LayerMask detectLayerMask;
        
        [SerializeField] private ItemType[] weaponsItems;
        [SerializeField] private ItemType[] ammoItems;
        [SerializeField] private ItemType bandageItem;
        [SerializeField] private ItemType energyItem;

        private RemoteConfigManager RemoteConfig => SceneSingleton<RemoteConfigManager>.Instance;

        private void OnTriggerEnter(Collider other)
        {
            if (!MathUtility.InLayerMask(other.gameObject.layer, detectLayerMask))
            {
                return;
            }

            var pickUpItem = other.GetComponent<Interactable>();
            
            if (pickUpItem == null)
            {
                return;
            }
            
            if (other.TryGetComponent<ItemPickup>(out var itemPickup))
            {
                // Only the first item amount of a pickup decides its category.
                var itemDefinitionAmount = itemPickup.GetItemDefinitionAmounts()[0];
                var itemIdentifier = itemDefinitionAmount.ItemIdentifier;           
                
                // Categories are tried in order, so a pickup lands in at most one list, and
                // identifiers matching none are ignored.
                if (weaponsItems.Contains(itemIdentifier))
                {
                    Items["Weapons"].Add(pickUpItem);
                }
                else if (ammoItems.Contains(itemIdentifier))
                {
                    Items["Ammo"].Add(pickUpItem);
                }
                else if (bandageItem.Equals(itemIdentifier))
                {
                    Items["Bandages"].Add(pickUpItem);
                }
                else if (energyItem.Equals(itemIdentifier))
                {
                    Items["Energies"].Add(pickUpItem);
                }
            }
            else if (other.TryGetComponent<PickupSubtaskLocation>(out var subtaskLocation))
            {
                // One roll is made per entry. With takeBoxChance 30, a roll of 29.5 adds the
                // location and 30.1 does not, so roughly 30% of entries are listed.
                var chance = Random.Range(0f, 100f);

                if (chance <= RemoteConfig.CurrentConfig.takeBoxChance)
                {
                    Items["Boxes"].Add(subtaskLocation);
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (!MathUtility.InLayerMask(other.gameObject.layer, detectLayerMask))
            {
                return;
            }

            if (other.TryGetComponent<Interactable>(out var interactable))
            {
                // Every list is checked, so the object leaves whichever category it was filed
                // under.
                foreach (var pair in Items)
                {
                    if (pair.Value.Contains(interactable))
                    {
                        pair.Value.Remove(interactable);
                    }
                }
            }
        }
    }
}
