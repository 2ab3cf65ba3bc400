using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>An inventory item view was destroyed.</summary>
    public class InventoryItemDestroyed : IEvent
    {
    }
}
