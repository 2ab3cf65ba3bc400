/*
 * Chooses an interactable for the bot. Decide keeps the brain's current interactable while it
 * stays active and usable; otherwise it scans the detection zone's lists for a new one.
 * TryGetInteractableItem filters a list and skips items that would not help the bot: a weapon it
 * already holds loaded, items the inventory can't take, and task pickups while a task item is
 * carried or the task is ignored. It accepts the first remaining item that a short ray reaches
 * directly. The chosen item is stored on the brain.
 */
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.Utility;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Objects;
using Opsive.UltimateCharacterController.Objects.CharacterAssist;
using Opsive.UltimateCharacterController.Traits;
using System;
using System.Linq;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Decisions
{
    public class AIDecisionDetectInteractableTarget : AIDecision
    {
        [SerializeField]
        private DetectInteractableZone interactableZone;
        [SerializeField]
        private LayerMask layerMask;
        [SerializeField]
        private TaskInfo[] ignoreTasks;

        private UltimateCharacterLocomotion _character;

        private ItemController _itemController;
        private Actions.AIActionTakeItem _takeItem;

        public override void Initialization()
        {
            _character = GetComponentInParent<UltimateCharacterLocomotion>();
            _itemController = _character.GetComponent<ItemController>();
            _takeItem = GetComponent<Actions.AIActionTakeItem>();

            base.Initialization();
        }

        public override bool Decide()
        {
            // A stale choice that is destroyed, deactivated or no longer usable is cleared before
            // searching, so Decide returns false when nothing new is found.
            if (_brain.Interactable == null || !_brain.Interactable.gameObject.activeSelf || !_brain.Interactable.CanInteract(_character.GameObject))
            {
                _brain.Interactable = null;

                // Lists are tried in the zone's enumeration order, and the first list that yields
                // an item wins.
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
                        // Holding this weapon with ammo left ends the search of the whole list
                        // with false, so the list's later items are not considered.
                        return false;
                    }
                    else if (!_itemController.HasItem(def) && _itemController.IsUnusableItem(def) && _itemController.IsFullInventory())
                    {
                        // A new unusable item is skipped when the inventory is full; the next
                        // branch skips an item whose usable slots are already full.
                        continue;
                    }
                    else if (_itemController.IsFullUsableItems(def))
                    {
                        continue;
                    }
                }
                else if (item is PickupSubtaskLocation subtaskLocation && (_itemController.HasAnyTaskItem() || ignoreTasks.Contains(subtaskLocation.TaskInfo)))
                {
                    // Task pickups are skipped while any task item is carried or when their task
                    // is listed in ignoreTasks.
                    continue;
                }

                var offset = item.transform.position - origin;
                // The ray from eye height reaches up to 10 units and also hits triggers. The item
                // is accepted only if it is the first collider hit, so anything in between hides
                // it.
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
    }
}
