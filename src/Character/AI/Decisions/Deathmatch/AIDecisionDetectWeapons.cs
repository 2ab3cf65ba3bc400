/*
 * Chooses a weapon or item pickup for the bot in deathmatch and stores it on the brain as the
 * interactable. Decide reuses the current choice while it stays active and usable, and otherwise
 * scans the detection zone's lists in order. TryGetInteractableItem filters each list. When the
 * bot holds a loaded weapon, it compares ranks from weaponsPriority. It then drops items the
 * inventory can't take and accepts the first one a ray of up to 10 units reaches directly.
 */
using ElteVan.Mimicry.Character.AI.Actions;

using Opsive.Shared.Inventory;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Objects;
using Opsive.UltimateCharacterController.Objects.CharacterAssist;
using Opsive.UltimateCharacterController.Traits;
using System;
using System.Linq;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Decisions.Deathmatch
{
    public class AIDecisionDetectWeapons : AIDecision
    {
        [SerializeField]
        private DetectInteractableZone interactableZone;
        [SerializeField]
        private LayerMask layerMask;
        [SerializeField]
        private WeaponPriority[] weaponsPriority;

        private UltimateCharacterLocomotion _character;

        private ItemController _itemController;
        private AIActionTakeItem _takeItem;

        public override void Initialization()
        {
            _character = GetComponentInParent<UltimateCharacterLocomotion>();
            _itemController = _character.GetComponent<ItemController>();
            _takeItem = GetComponent<AIActionTakeItem>();

            base.Initialization();
        }

        public override bool Decide()
        {
            if (_brain.Interactable == null || !_brain.Interactable.gameObject.activeSelf || !_brain.Interactable.CanInteract(_character.GameObject))
            {
                _brain.Interactable = null;

                // Lists are tried in the zone's order, and the first list that yields an
                // acceptable item wins.
                foreach (var item in interactableZone.Items)
                {
                    if (TryGetInteractableItem(item.Value, out var interactable))
                    {
                        _brain.Interactable = interactable;

                        return true;
                    }
                }
            }

            return _brain.Interactable != null;
        }

        private bool TryGetInteractableItem(System.Collections.Generic.List<Interactable> list, out Interactable interactable)
        {
            interactable = null;

            // Null, inactive and non-interactable entries are removed before any other test.
            var items = list.Where(x => x != null && x.gameObject.activeSelf && x.CanInteract(_character.GameObject)).ToList();

            var any = items.Any();

            if (!any)
            {
                return false;
            }

            var origin = _character.transform.position + 1.7f * Vector3.up;

            foreach (var item in items)
            {
                // The item that the take action marked to ignore is passed over.
                if (_takeItem.IgnoreInteractable != null && item == _takeItem.IgnoreInteractable)
                {
                    continue;
                }

                if (item.TryGetComponent(out ItemPickup itemPickup))
                {
                    // Only the pickup's first item definition is checked, which assumes it has at
                    // least one.
                    var def = itemPickup.GetItemDefinitionAmounts()[0].ItemDefinition;

                    if (_itemController.ContainsWeapon(def) && _itemController.HasWeapon() && _itemController.GetWeaponBullets() > 0)
                    {
                        // Larger numbers rank higher. With the held weapon at 3, a pickup at 2 is
                        // skipped, while one at 3 or 5 goes on to the inventory checks.
                        var priority = GetWeaponPriority(_itemController.GetActiveWeapon().ItemDefinition);
                        var priority2 = GetWeaponPriority(def);

                        // A lower-ranked weapon is skipped. An equal or higher rank
                        // falls through to the other checks.
                        if (priority > priority2)
                        {
                            continue;
                        }
                    }

                    // && binds tighter than ||, so the item is skipped when it is a new unusable
                    // item and the inventory is full, or whenever its usable slots are full.
                    if (!_itemController.HasItem(def) && _itemController.IsUnusableItem(def) && _itemController.IsFullInventory() || _itemController.IsFullUsableItems(def))
                    {
                        continue;
                    }
                }

                var offset = item.transform.position - origin;
                // This ray also hits triggers, and the pickup must be the first collider hit.
                if (Physics.Raycast(origin, offset, out var hit, 10.0f, layerMask, QueryTriggerInteraction.Collide))
                {
                    if (hit.collider.gameObject == item.gameObject)
                    {
                        interactable = item;
                        break;
                    }
                }
            }

            return interactable != null;
        }

        private int GetWeaponPriority(ItemDefinitionBase weapon)
        {
            // Single throws unless exactly one entry matches, so each weapon compared here needs
            // exactly one entry in weaponsPriority.
            return weaponsPriority.Single(x => x.weapon == weapon).priority;
        }
    }

    /// <summary>
    /// Inspector pair that maps a weapon definition to its rank; higher ranks are preferred.
    /// </summary>
    [Serializable]
    public class WeaponPriority
    {
        public ItemDefinitionBase weapon;
        public int priority;
    }
}
