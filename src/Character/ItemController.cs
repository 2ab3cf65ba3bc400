/*
 * Keeps a networked character's held weapon, task items and ammo in order on top of the character
 * controller's inventory. Awake and Start hook inventory, pickup, death and consumable-use events.
 * The handlers keep at most one weapon held, re-equip a weapon when the active item goes away,
 * play vibration for the local player and ask the owner's UI to refresh. Drops go through Photon
 * RPCs. Only the master client spawns ammo pickups, while every client takes the ammo out of its
 * own inventory copy.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Vibration;
using I2.Loc;
using Opsive.Shared.Events;
using Opsive.Shared.Game;
using Opsive.Shared.Inventory;
using Opsive.UltimateCharacterController.Audio;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities.Items;
using Opsive.UltimateCharacterController.Inventory;
using Opsive.UltimateCharacterController.Items;
using Opsive.UltimateCharacterController.Items.Actions;
using Opsive.UltimateCharacterController.Networking.Game;
using Opsive.UltimateCharacterController.Objects.CharacterAssist;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Character
{
    public class ItemController : MonoBehaviourPun
    {
        /// <summary>
        /// Turned into the weapons dictionary in Awake. Two entries with the same item definition
        /// make ToDictionary throw.
        /// </summary>
        [SerializeField] private ItemDefinitionImpact[] weaponsImpact;
        /// <summary>
        /// Item definitions that DropItems drops when called with onlyWeapons false, and that stop
        /// OnInventoryRemoveItem from re-equipping a weapon while one of them is active.
        /// </summary>
        [SerializeField] private ItemDefinitionBase[] taskItems;
        /// <summary>
        /// Entries need distinct definitions and names, because the lookups use SingleOrDefault,
        /// which throws on more than one match.
        /// </summary>
        [SerializeField] private AmmoItem[] ammo;
        [SerializeField] private LocalizedString messageFullInventory;
        [SerializeField] private AudioClipSet fullInventoryAudioClipSet;
        [SerializeField] private int maxUsableCount;
        
        
        /// <summary>
        /// Maps each weapon definition to its vibration. ContainsWeapon and HasWeapon use its keys
        /// to decide what counts as a weapon.
        /// </summary>
        private Dictionary<ItemDefinitionBase, VibrationImpact> weapons = new();
        private const int CategoryIndex = 0; // Index of held item slot set
        private const int SlotId = 0; // Index within the category

        private InventoryBase inventory;
        private EquipUnequip equipUnequipAbility;
        private ItemSetManagerBase itemSetManager;
        private UltimateCharacterLocomotion characterLocomotion;
        private SpawnedCharacter spawnedCharacter;

        private VibrationManager VibrationManager => Singleton<GameManager>.Instance.VibrationManager;

        public LocalizedString MessageFullInventory => messageFullInventory;

        public AudioClipSet FullInventoryAudioClipSet => fullInventoryAudioClipSet;

        public int MaxUsableCount => maxUsableCount;
        
        /// <summary>
        /// Set when a weapon is picked up, whether or not it gets equipped.
        /// </summary>
        public Item LastActiveWeapon { get; private set; }

        /// <summary>
        /// Registers here, so these handlers are in place before Start runs. OnDestroy unregisters
        /// the same handlers with the same signatures.
        /// </summary>
        private void Awake()
        {
            weapons = weaponsImpact.ToDictionary(x => x.ItemDefinition, y => y.VibrationImpact);

            inventory = gameObject.GetCachedComponent<InventoryBase>();
            itemSetManager = gameObject.GetCachedComponent<ItemSetManagerBase>();
            
            // AddItem raises this event after its pickup, so every AddItem call refreshes the UI.
            EventHandler.RegisterEvent(gameObject, "OnItemPickupStopPickup", UpdateInventoryUI);
            EventHandler.RegisterEvent<IItemIdentifier, int>(gameObject, "OnInventoryAdjustItemIdentifierAmount", OnAdjustItemIdentifierAmount);
            EventHandler.RegisterEvent<Item, int, bool, bool>(gameObject, "OnInventoryPickupItem", OnInventoryPickupItem);
            EventHandler.RegisterEvent<Item, int>(gameObject, "OnInventoryRemoveItem", OnInventoryRemoveItem);
            EventHandler.RegisterEvent<Vector3, Vector3, GameObject>(gameObject, "OnDeath", OnDeath);
        }

        private void Start()
        {
            // Stays null if the spawn manager has no record of this object. The handlers check for
            // null before reading IsLocalPlayer.
            spawnedCharacter = SceneSingleton<SpawnManager>.Instance.GetCharacter(gameObject);
            
            characterLocomotion = gameObject.GetCachedComponent<UltimateCharacterLocomotion>();
            equipUnequipAbility = characterLocomotion.GetAbility<EquipUnequip>();
            
            // Registered in Start, after characterLocomotion is set, because the handler reads the
            // Reload ability from it.
            EventHandler.RegisterEvent<Item, IItemIdentifier, int>(gameObject, "OnItemUseConsumableItemIdentifier",
                OnUseConsumableItemIdentifier);
        }

        /// <summary>
        /// Plays feedback only for the local player while a weapon is active. A use during an
        /// active reload gets a light vibration, and any other use gets the weapon's own impact.
        /// </summary>
        private void OnUseConsumableItemIdentifier(Item item, IItemIdentifier identifier, int value)
        {
            var spawned = spawnedCharacter;
            
            if (spawned is { IsLocalPlayer: true } && characterLocomotion != null)
            {
                if (WeaponActive())
                {
                    if (characterLocomotion.GetAbility<Reload>().IsActive)
                    {
                        VibrationManager.PlayLightVibration();
                    }
                    else
                    {
                        if (weapons.TryGetValue(item.ItemDefinition, out var impact))
                            VibrationManager.PlayVibration(impact);
                    }
                }
            }
        }

        private void OnAdjustItemIdentifierAmount(IItemIdentifier itemIdentifier, int amount)
        {
            UpdateInventoryUI();
        }

        /// <summary>
        /// Picking up a weapon drops every other weapon, so at most one stays held. If the
        /// character was not holding a weapon, for example while holding a task item, the new
        /// weapon's visible object is hidden instead of being shown.
        /// </summary>
        private void OnInventoryPickupItem(Item item, int amount, bool immediatePickup, bool forceEquip)
        {
            if (ContainsWeapon(item.ItemDefinition))
            {
                LastActiveWeapon = item;
                
                var spawned = spawnedCharacter;
                if (spawned != null && spawned.IsLocalPlayer)
                {
                    VibrationManager.PlayLightVibration();
                }
                
                DropItems(true, item);
                if (!WeaponActive())
                {
                    item.SetVisibleObjectActive(false, true);
                }
            }
            
            UpdateInventoryUI();
        }

        /// <summary>
        /// Re-equips only when nothing is active or the active item is not a task item, so removing
        /// something while holding a task item leaves that item in hand.
        /// </summary>
        private void OnInventoryRemoveItem(Item item, int slotID)
        {
            var current = GetActiveItem();
            if (current == null || !taskItems.Contains(current.ItemDefinition))
            {
                EquipWeaponIfExists();
            }
            
            UpdateInventoryUI();
        }
        
        private void OnDeath(Vector3 position, Vector3 force, GameObject attacker)
        {
            DropAllAmmo();
        }

        /// <summary>
        /// Sent to all clients so every copy of the character drops the weapon from its own
        /// inventory.
        /// </summary>
        public void DropWeapon()
        {
            photonView.RPC(nameof(DropWeaponRPC), RpcTarget.All);
        }

        [PunRPC]
        private void DropWeaponRPC()
        {
            DropItems(true);
        }

        /// <summary>
        /// Weapons are always dropped. Task items are dropped only when onlyWeapons is false, and
        /// every other item is kept.
        /// </summary>
        public void DropItems(bool onlyWeapons = false, Item exceptItem = null)
        {
            var items = inventory.GetAllItems();

            // Walks backwards because removals shrink the list. The guard skips indexes left past
            // the end when more than one entry went away.
            for (var i = items.Count - 1; i >= 0; i--)
            {
                if(items.Count <= i)
                    continue;

                var item = items[i].ItemDefinition;

                if (!ContainsWeapon(item) && (onlyWeapons || !taskItems.Contains(item)))
                {
                    continue;
                }

                if (exceptItem != null && items[i] == exceptItem)
                {
                    continue;
                }
                
                // Removes one unit at a time with drop set until none are left, so a stacked
                // amount is fully dropped.
                while (GetItemIdentifierAmount(item) > 0)
                {
                    RemoveItem(item, true);
                }
            }
        }

        /// <summary>
        /// Calls the private overload directly rather than the RPC. Non-usable ammo drops as one
        /// pickup holding the whole amount, and usable ammo drops as one pickup per unit.
        /// </summary>
        public void DropAllAmmo()
        {
            foreach (var itemAmmo in ammo)
            {
                var itemAmount = GetItemIdentifierAmount(itemAmmo.itemDefinition);
                if (itemAmount <= 0)
                    continue;
                
                if (!itemAmmo.usable)
                {
                    DropAmmo(itemAmmo, itemAmount);
                    continue;
                }
                
                for (var i = 0; i < itemAmount; i++)
                {
                    DropAmmo(itemAmmo, 1);
                }
            }
        }

        public void DropAmmo(ItemDefinitionBase itemDefinition)
        {
            var itemAmount = GetItemIdentifierAmount(itemDefinition);
            DropAmmo(itemDefinition, itemAmount);
        }
        
        /// <summary>
        /// Entry point for an RPC drop. Definitions not in the ammo list and amounts of zero or
        /// less send nothing.
        /// </summary>
        public void DropAmmo(ItemDefinitionBase itemDefinition, int amount)
        {
            var itemAmmo = ammo.SingleOrDefault(x => x.itemDefinition == itemDefinition);
            if (itemAmmo == null)
                return;
            
            if (amount > 0)
            {
                photonView.RPC(nameof(DropAmmoRPC), RpcTarget.All, itemAmmo.itemDefinition.name, amount);
            }
        }

        /// <summary>
        /// Finds the entry by definition name, since the RPC sends the name rather than the object.
        /// </summary>
        [PunRPC]
        private void DropAmmoRPC(string itemName, int amount)
        {
            var itemAmmo = ammo.SingleOrDefault(x => x.itemDefinition.name == itemName);
            DropAmmo(itemAmmo, amount);
        }

        private void DropAmmo(AmmoItem ammoItem, int amount)
        {
            // Clamps to the amount actually held. For example, asking for 5 while holding 3 drops
            // and removes 3.
            var ammoAmount = Mathf.Min(GetItemIdentifierAmount(ammoItem.itemDefinition),amount);
            if (PhotonNetwork.IsMasterClient)
            {
                // Random.Range with int bounds gives whole degrees from -40 to 39. The pickup
                // lands 0.7 up and 0.4 out from the character along a direction within that arc of
                // forward, so an angle of 0 places it 0.4 straight ahead.
                var angle = Random.Range(-40, 40) * Mathf.Deg2Rad;
                var dropPostion = transform.position + transform.up * 0.7f + (transform.right * Mathf.Sin(angle) + transform.forward * Mathf.Cos(angle)) * 0.4f;
                var instance = ObjectPoolBase.Instantiate(ammoItem.dropPrefab, dropPostion, Quaternion.identity);
                var amountScript = instance.GetCachedComponent<ItemPickupBase>();
                if (amountScript != null)
                {
                    var dropItemAmount = amountScript.GetItemDefinitionAmounts();
                    var newDropItemAmount = new ItemDefinitionAmount(ammoItem.itemDefinition, ammoAmount);
                    // Overwrites the prefab's first definition amount so the pickup carries this
                    // ammo type and the clamped amount.
                    dropItemAmount[0] = newDropItemAmount;
                    amountScript.SetItemDefinitionAmounts(dropItemAmount);
                    amountScript.Initialize(true);
                }

                NetworkObjectPool.NetworkSpawn(ammoItem.dropPrefab, instance, true);
            }

            // Runs on every client, master or not, so each inventory copy loses the same amount.
            inventory.AdjustItemIdentifierAmount(ammoItem.itemDefinition.CreateItemIdentifier(), -ammoAmount);
        }

        public Item GetActiveWeapon()
        {
            var item = GetActiveItem();
            if(item != null && ContainsWeapon(item.ItemDefinition))
            {
                return item;
            }
            
            return null;
        }

        public Item GetActiveItem()
        {
            // Only the held-item category is checked.
            return inventory.GetActiveItem(CategoryIndex);
        }

        public List<IItemIdentifier> GetAllItemIdentifiers()
        {
            return inventory.GetAllItemIdentifiers();
        }

        public int GetItemIdentifierAmount(ItemDefinitionBase itemDefinition)
        {
            return inventory.GetItemIdentifierAmount(itemDefinition.CreateItemIdentifier());
        }

        public bool WeaponActive()
        {
            return GetActiveWeapon() != null;
        }

        public bool HasItem(ItemDefinitionBase itemDefinition)
        {
            var itemAmount = GetItemIdentifierAmount(itemDefinition);
            return itemAmount > 0;
        }

        public bool HasAnyTaskItem()
        {
            return taskItems.Any(HasItem);
        }
        
        public bool HasWeapon()
        {
            return weapons.Any(x => HasItem(x.Key));
        }

        /// <summary>
        /// Adds the loaded rounds to the reserve held in the inventory. For example, 5 loaded and
        /// 20 in reserve returns 25. Returns 0 when no shootable weapon is active.
        /// </summary>
        public int GetWeaponBullets()
        {
            var count = 0;
            if (GetActiveWeapon() is { } weapon && weapon.GetComponent<ShootableWeapon>() is { } shootableWeapon)
            {
                count = shootableWeapon.GetConsumableItemIdentifierAmount() + GetItemIdentifierAmount(shootableWeapon.ConsumableItemDefinition);
            }

            return count;
        }

        public bool IsUnusableItem(ItemDefinitionBase itemDefinition)
        {
            return ammo.Where(x=>!x.usable).Any(x => x.itemDefinition == itemDefinition);
        }
        
        public bool ContainsWeapon(ItemDefinitionBase weapon)
        {
            return weapons.ContainsKey(weapon);
        }
        
        public void AddItem(ItemDefinitionBase item)
        {
            // Raising the start and stop events around the pickup makes it behave like a normal
            // pickup. The stop event also triggers UpdateInventoryUI.
            EventHandler.ExecuteEvent(gameObject, "OnItemPickupStartPickup");
            inventory.Pickup(item.CreateItemIdentifier(), 1, CategoryIndex, true, true);
            EventHandler.ExecuteEvent(gameObject, "OnItemPickupStopPickup");
        }
        
        public void RemoveItem(ItemDefinitionBase item, bool drop = false)
        {
            RemoveItem(item, 1, drop);
        }
        
        public void RemoveItem(ItemDefinitionBase item, int amount, bool drop = false)
        {
            inventory.RemoveItem(item.CreateItemIdentifier(), SlotId, amount, drop);
        }

        /// <summary>
        /// True only when exactly two distinct non-usable ammo types are held.
        /// </summary>
        public bool IsFullInventory()
        {
            return ammo.Where(x => !x.usable).Count(itemAmmo => HasItem(itemAmmo.itemDefinition)) == 2;
        }

        /// <summary>
        /// Returns false for definitions that are not usable ammo, so only those are capped, at
        /// maxUsableCount.
        /// </summary>
        public bool IsFullUsableItems(ItemDefinitionBase itemDefinition)
        {
            var itemAmmo = ammo.SingleOrDefault(x => x.usable && x.itemDefinition == itemDefinition);
            if (itemAmmo == null)
                return false;
            
            var itemAmount = GetItemIdentifierAmount(itemDefinition);

            return itemAmount >= maxUsableCount;
        }

        /// <summary>
        /// On instances that are not the owner, an already active weapon stops the equip. On the
        /// owner, the first held weapon is always equipped again.
        /// </summary>
        private void EquipWeaponIfExists()
        {
            if (!photonView.IsMine)
            {
                if(WeaponActive())
                    return;   
            }
            
            var weapon = inventory.GetAllItems().FirstOrDefault(x => HasItem(x.ItemDefinition) && ContainsWeapon(x.ItemDefinition));
            if (weapon == null)
                return;

            // Passing true as the third argument lets the lookup return an item set index for this
            // weapon, which StartEquipUnequip then equips.
            var itemIndex = itemSetManager.GetItemSetIndex(weapon, CategoryIndex, true);
            equipUnequipAbility.StartEquipUnequip(itemIndex, true, true);
        }

        private void UpdateInventoryUI()
        {
            // Only the owning client dispatches, so other players' characters never refresh the
            // local UI.
            if (photonView.IsMine)
            {
                EventBus.Dispatch(new InventoryUpdated());
            }
        }

        private void OnDestroy()
        {
            EventHandler.UnregisterEvent(gameObject, "OnItemPickupStopPickup", UpdateInventoryUI);
            EventHandler.UnregisterEvent<IItemIdentifier, int>(gameObject, "OnInventoryAdjustItemIdentifierAmount", OnAdjustItemIdentifierAmount);
            EventHandler.UnregisterEvent<Item, int, bool, bool>(gameObject, "OnInventoryPickupItem", OnInventoryPickupItem);
            EventHandler.UnregisterEvent<Item, int>(gameObject, "OnInventoryRemoveItem", OnInventoryRemoveItem);
            EventHandler.UnregisterEvent<Vector3, Vector3, GameObject>(gameObject, "OnDeath", OnDeath);
            EventHandler.UnregisterEvent<Item, IItemIdentifier, int>(gameObject, "OnItemUseConsumableItemIdentifier", OnUseConsumableItemIdentifier);
        }
    }
    
    /// <summary>
    /// One configurable ammo type. Usable types are dropped one unit per pickup and capped by
    /// IsFullUsableItems. Non-usable types are dropped in bulk and counted by IsFullInventory.
    /// </summary>
    [System.Serializable]
    public class AmmoItem
    {
        public ItemDefinitionBase itemDefinition;
        public GameObject dropPrefab;
        public bool usable;
    }
}
