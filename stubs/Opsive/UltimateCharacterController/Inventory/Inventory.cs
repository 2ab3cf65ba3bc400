// Opsive UCC inventory stand-in — plain stand-in: item amounts and the character's items as simple collections, with the inventory events.
using System;
using System.Collections.Generic;
using System.Linq;
using Opsive.Shared.Events;
using Opsive.Shared.Inventory;
using Opsive.UltimateCharacterController.Items;
using UnityEngine;
using EventHandler = Opsive.Shared.Events.EventHandler;

namespace Opsive.UltimateCharacterController.Inventory
{
    [Serializable]
    public class ItemDefinitionAmount
    {
        [SerializeField] protected ItemDefinitionBase m_ItemDefinition;
        [SerializeField] protected int m_Amount;

        public ItemDefinitionAmount()
        {
        }

        public ItemDefinitionAmount(ItemDefinitionBase itemDefinition, int amount)
        {
            m_ItemDefinition = itemDefinition;
            m_Amount = amount;
        }

        public ItemDefinitionBase ItemDefinition { get => m_ItemDefinition; set => m_ItemDefinition = value; }
        public IItemIdentifier ItemIdentifier => m_ItemDefinition;
        public int Amount { get => m_Amount; set => m_Amount = value; }
    }

    public class ItemType : ItemDefinitionBase
    {
    }

    public class InventoryBase : MonoBehaviour
    {
        private readonly Dictionary<IItemIdentifier, int> amounts = new Dictionary<IItemIdentifier, int>();
        private readonly List<Item> heldItems = new List<Item>();
        private readonly Dictionary<int, Item> activeItems = new Dictionary<int, Item>();
        [NonSerialized] private Item[] characterItems;

        protected virtual void Awake()
        {
            characterItems = GetComponentsInChildren<Item>(true);
        }

        protected virtual void Start()
        {
            LoadDefaultLoadout();
        }

        public virtual void LoadDefaultLoadout()
        {
        }

        private Item FindItem(IItemIdentifier itemIdentifier)
        {
            characterItems ??= GetComponentsInChildren<Item>(true);
            var definition = itemIdentifier?.GetItemDefinition();
            return characterItems.FirstOrDefault(i => i != null && i.ItemDefinition == definition);
        }

        public int GetItemIdentifierAmount(IItemIdentifier itemIdentifier)
        {
            return itemIdentifier != null && amounts.TryGetValue(itemIdentifier, out var amount) ? amount : 0;
        }

        public List<Item> GetAllItems() => heldItems;

        public List<IItemIdentifier> GetAllItemIdentifiers() => amounts.Where(p => p.Value > 0).Select(p => p.Key).ToList();

        public Item GetActiveItem(int slotID) => activeItems.TryGetValue(slotID, out var item) ? item : null;

        public bool Pickup(IItemIdentifier itemIdentifier, int amount, int slotID, bool immediatePickup, bool forceEquip)
        {
            if (itemIdentifier == null || amount <= 0)
            {
                return false;
            }
            var total = GetItemIdentifierAmount(itemIdentifier) + amount;
            amounts[itemIdentifier] = total;
            var item = FindItem(itemIdentifier);
            if (item != null && !heldItems.Contains(item))
            {
                heldItems.Add(item);
                EventHandler.ExecuteEvent(gameObject, "OnInventoryPickupItem", item, amount, immediatePickup, forceEquip);
            }
            EventHandler.ExecuteEvent(gameObject, "OnInventoryAdjustItemIdentifierAmount", itemIdentifier, total);
            return true;
        }

        public void AdjustItemIdentifierAmount(IItemIdentifier itemIdentifier, int amount)
        {
            if (amount > 0)
            {
                Pickup(itemIdentifier, amount, -1, false, false);
            }
            else if (amount < 0)
            {
                RemoveItem(itemIdentifier, -1, -amount, false);
            }
        }

        public Item RemoveItem(IItemIdentifier itemIdentifier, int slotID, int amount, bool drop)
        {
            var current = GetItemIdentifierAmount(itemIdentifier);
            if (current <= 0 || amount <= 0)
            {
                return null;
            }
            var remaining = Math.Max(0, current - amount);
            amounts[itemIdentifier] = remaining;
            var item = FindItem(itemIdentifier);
            if (item != null && remaining == 0 && heldItems.Remove(item))
            {
                foreach (var slot in activeItems.Where(p => p.Value == item).Select(p => p.Key).ToArray())
                {
                    activeItems.Remove(slot);
                }
                item.SetVisibleObjectActive(false, true);
                if (drop && item.DropPrefab != null)
                {
                    Instantiate(item.DropPrefab, transform.position, transform.rotation);
                }
                EventHandler.ExecuteEvent(gameObject, "OnInventoryRemoveItem", item, item.SlotID);
            }
            EventHandler.ExecuteEvent(gameObject, "OnInventoryAdjustItemIdentifierAmount", itemIdentifier, remaining);
            return item;
        }

        /// <summary>
        /// Equips at once and sends no event, unlike the library, which executes
        /// OnInventoryEquipItem for the character's listeners.
        /// </summary>
        public void EquipItem(Item item)
        {
            if (item == null || !heldItems.Contains(item))
            {
                return;
            }
            GetActiveItem(item.SlotID)?.SetVisibleObjectActive(false, true);
            activeItems[item.SlotID] = item;
            item.SetVisibleObjectActive(true, true);
        }

        /// <summary>
        /// Sends no OnInventoryUnequipItem event, which the library's unequip does.
        /// </summary>
        public void UnequipItem(int slotID)
        {
            GetActiveItem(slotID)?.SetVisibleObjectActive(false, true);
            activeItems.Remove(slotID);
        }
    }

    public class Inventory : InventoryBase
    {
        [SerializeField] protected ItemDefinitionAmount[] m_DefaultLoadout = new ItemDefinitionAmount[0];

        public override void LoadDefaultLoadout()
        {
            foreach (var itemAmount in m_DefaultLoadout)
            {
                Pickup(itemAmount.ItemIdentifier, itemAmount.Amount, 0, true, false);
            }
        }
    }

    public class ItemSetManagerBase : MonoBehaviour
    {
        /// <summary>
        /// Ignores categoryIndex and checkIfValid and returns the item's position in the
        /// inventory's held list, or -1 when it is not held, where the library gives the index of
        /// the item set in that category that holds the item.
        /// </summary>
        public int GetItemSetIndex(Item item, int categoryIndex, bool checkIfValid)
        {
            return GetComponent<InventoryBase>().GetAllItems().IndexOf(item);
        }
    }

    public class ItemSetManager : ItemSetManagerBase
    {
    }
}
