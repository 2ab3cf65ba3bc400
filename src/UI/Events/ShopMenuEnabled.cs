using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The item shop menu was opened or closed.</summary>
    public class ShopMenuEnabled : IEvent
    {
        public readonly bool enabled;

        public ShopMenuEnabled(bool enabled)
        {
            this.enabled = enabled;
        }
    }
}
