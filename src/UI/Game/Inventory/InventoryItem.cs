/*
 * Holds an inventory item's definition and ability settings. It turns its icon's drag callbacks
 * into EventBus dispatches: start drag, and end drag with this item and the drop position. It also
 * dispatches a notice when it is destroyed.
 */
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility.Events;
using Opsive.Shared.Inventory;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Game.Inventory
{
    public class InventoryItem : MonoBehaviour
    {
        [SerializeField] private ItemDefinitionBase itemDefinition;
        [SerializeField] private bool usable;
        [SerializeField] private string abilityName;

        private InventoryIcon inventoryIcon;
        
        public ItemDefinitionBase ItemDefinition => itemDefinition;
        public bool Usable => usable;
        public string AbilityName => abilityName;
        
        private void Awake()
        {
            // Requires an InventoryIcon on the same object.
            inventoryIcon = GetComponent<InventoryIcon>();
            inventoryIcon.onStartDrag += OnIconStartDrag;
            inventoryIcon.onEndDrag += OnIconEndDrag;
        }

        private void OnIconStartDrag()
        {
            EventBus.Dispatch(new InventoryItemStartDrag());
        }

        private void OnIconEndDrag(Vector2 position)
        {
            EventBus.Dispatch(new InventoryItemEndDrag(this, position));
        }

        private void OnDestroy()
        {
            inventoryIcon.onEndDrag -= OnIconEndDrag;
            // Tells bus listeners that this item is gone.
            EventBus.Dispatch(new InventoryItemDestroyed());
        }
    }
}
