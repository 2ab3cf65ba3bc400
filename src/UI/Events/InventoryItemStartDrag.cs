using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>An inventory item started being dragged.</summary>
    public class InventoryItemStartDrag : IEvent
    {
    }
}
