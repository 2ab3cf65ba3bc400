/*
 * Immutable event whose single readonly flag is true for opened and false for closed.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The inventory was opened or closed.</summary>
    public class InventoryStateSwitched : IEvent
    {
        public readonly bool opened;

        public InventoryStateSwitched(bool opened)
        {
            this.opened = opened;
        }
    }
}
