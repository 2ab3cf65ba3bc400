/*
 * Keeps the grid of inventory cells in step with the local character's item controller. Each
 * InventoryUpdated event rebuilds cell contents and counts, placing usable and non-usable items
 * into cells of the matching kind. Dragging an item or the weapon icon out of the panel drops it
 * from the character and plays a sound. While the inventory is open an outside button is shown;
 * clicking it hides the cursor and dispatches a close event, and that event in turn hides the
 * button. Subscriptions live from OnEnable to OnDisable, and enabling also refreshes the cells
 * immediately.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Opsive.Shared.Inventory;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Character.Events;

namespace ElteVan.Mimicry.UI.Game.Inventory
{
    public class InventoryController : MonoBehaviour, IResettable
    {
        /// <summary>
        /// Templates matched to the character's items by definition; each definition must appear at
        /// most once, since the lookup uses SingleOrDefault, which throws on duplicates.
        /// </summary>
        [SerializeField]
        private InventoryItem[] items;
        [SerializeField]
        private InventoryCell[] cells;
        [SerializeField]
        private InventoryIcon weaponIcon;
        [SerializeField]
        private Button outsideButton;

        private AudioSource audioSource;
        private SpawnedCharacter localCharacter;
        private SpawnedCharacter LocalCharacter
        {
            get
            {
                // Re-fetches the character when none is cached or the cached one's object has been
                // destroyed, so callers get the current character or null.
                if(localCharacter == null || localCharacter.GameObject == null)
                {
                    localCharacter = SceneSingleton<SpawnManager>.Instance.GetLocalCharacter();
                }

                return localCharacter;
            }
        }

        private readonly Subscriptions subscriptions = new Subscriptions();

        private void Awake()
        {
            audioSource = GetComponent<AudioSource>();
            // Empties all cells before the first enable.
            Reset();
        }

        private void OnEnable()
        {
            subscriptions
                .Add(EventBus.Subscribe<InventoryUpdated>((InventoryUpdated args) => UpdateInventory()))
                .Add(EventBus.Subscribe<InventoryItemEndDrag>(OnInventoryItemEndDrag))
                .Add(outsideButton.onClick.Subscribe(() => 
                {
                    CursorController.DisableCursor();
                    EventBus.Dispatch(new InventoryStateSwitched(false)); 
                }))
                .Add(EventBus.Subscribe<InventoryStateSwitched>((InventoryStateSwitched e) =>
                {
                    outsideButton.gameObject.SetActive(e.opened);

                }));
            // The weapon icon uses a plain C# event rather than the subscription list, so it is
            // removed separately in OnDisable.
            weaponIcon.onEndDrag += OnInventoryWeaponEndDrag;
            // Starts hidden; only an InventoryStateSwitched with opened set to true shows it.
            outsideButton.gameObject.SetActive(false);

            // Picks up changes to the character's items that happened while this was disabled.
            UpdateInventory();
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
            weaponIcon.onEndDrag -= OnInventoryWeaponEndDrag;
        }

        private void UpdateInventory()
        {
            if (LocalCharacter == null)
            {
                return;
            }
            var itemIdentifiers = LocalCharacter.ItemController.GetAllItemIdentifiers();
            // Definition displaced from a full cell during this pass; it is skipped for the rest
            // of the loop and dropped from the character at the end.
            ItemDefinitionBase oldAmmoItem = null;

            // First empties cells showing items the character no longer holds.
            foreach (var cell in cells.Where(x => x.IsBusy && !itemIdentifiers.Contains(x.CurrentItem.ItemDefinition.CreateItemIdentifier())))
            {
                cell.Clear();
            }

            foreach (var itemId in itemIdentifiers)
            {
                var itemDefinition = itemId.GetItemDefinition();
                var inventoryItem = items.SingleOrDefault(x => x.ItemDefinition == itemDefinition);

                if (inventoryItem == null || inventoryItem.ItemDefinition == oldAmmoItem)
                {
                    continue;
                }

                // In deathmatch, non-usable items are never shown.
                if (!inventoryItem.Usable && GameModeObjectsManager.IsDeathmatch)
                {
                    continue;
                }

                var amount = LocalCharacter.ItemController.GetItemIdentifierAmount(itemDefinition);
                var cell = cells.SingleOrDefault(x => x.IsBusy && x.CurrentItem.ItemDefinition == itemDefinition);

                if (cell == null)
                {
                    // An item with no amount and no cell is not given a cell.
                    if (amount == 0)
                    {
                        continue;
                    }
                    // When no free cell of the kind exists, GetNextCell returns the last one of
                    // that kind, so its item is replaced. Example: the non-usable cells hold A and
                    // B, and C arrives. The cell holding B gets C and oldAmmoItem becomes B. A
                    // later B identifier in this loop is skipped, and B is dropped after the loop.
                    cell = GetNextCell(inventoryItem.Usable);

                    if (cell.IsBusy)
                    {
                        oldAmmoItem = cell.CurrentItem.ItemDefinition;
                    }

                    cell.AddItem(inventoryItem);
                }

                if (amount > 0)
                {
                    // Usable counts are shown against the limit, so an amount of 2 with
                    // MaxUsableCount 3 reads "2/3"; other items show just the amount.
                    cell.Count = cell.Usable
                        ? string.Format("{0}/{1}", amount, LocalCharacter.ItemController.MaxUsableCount)
                        : amount.ToString();
                }
                else
                {
                    // A cell whose item reached zero is emptied rather than left showing 0.
                    cell.Clear();
                }
            }

            if (oldAmmoItem != null)
            {
                LocalCharacter.ItemController.DropAmmo(oldAmmoItem);
            }
        }

        private InventoryCell GetNextCell(bool usable)
        {
            // Prefers the first empty cell of the requested kind.
            var cell = cells.FirstOrDefault(x => !x.IsBusy && x.Usable == usable);

            if (cell == null)
            {
                // Falls back to the last cell of that kind. Last throws when no cell has that
                // kind, so at least one usable and one non-usable cell must exist.
                return cells.Last(x => x.Usable == usable);
            }

            return cell;
        }

        private void OnInventoryItemEndDrag(InventoryItemEndDrag args)
        {
            // The release counts as outside the panel when no 2D collider at that point belongs to
            // this object, so this object needs a collider covering the panel.
            if (Physics2D.OverlapPointAll(args.endDragPosition).All(x => x.gameObject != gameObject))
            {
                var inventoryItem = args.inventoryItem;

                if (inventoryItem.Usable)
                {
                    // Usable items drop one unit per drag; other items use the overload without an
                    // amount.
                    LocalCharacter.ItemController.DropAmmo(inventoryItem.ItemDefinition, 1);

                }
                else
                {
                    LocalCharacter.ItemController.DropAmmo(inventoryItem.ItemDefinition);
                }
                audioSource.Play();
            }
        }

        private void OnInventoryWeaponEndDrag(Vector2 position)
        {
            if (Physics2D.OverlapPointAll(position).All(x => x.gameObject != gameObject))
            {
                LocalCharacter.ItemController.DropWeapon();
                audioSource.Play();
            }
        }

        public void Reset()
        {
            // Required by IResettable; Awake also calls it.
            foreach (var cell in cells)
            {
                cell.Clear();
            }
        }
    }
}
