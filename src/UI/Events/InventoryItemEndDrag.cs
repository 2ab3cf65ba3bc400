using ElteVan.Mimicry.UI.Game.Inventory;
using ElteVan.Mimicry.Utility.Events;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>An inventory item was released after dragging, at a screen position.</summary>
    public class InventoryItemEndDrag : IEvent
    {
        public readonly InventoryItem inventoryItem;
        public readonly Vector2 endDragPosition;

        public InventoryItemEndDrag(InventoryItem inventoryItem, Vector2 endDragPosition)
        {
            this.inventoryItem = inventoryItem;
            this.endDragPosition = endDragPosition;
        }
    }
}
