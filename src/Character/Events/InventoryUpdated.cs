/*
 * Marker event with no data; subscribers only learn that InventoryUpdated was raised.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Character.Events
{
    public class InventoryUpdated : IEvent
    {
    }
}
