using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The coin shop menu was opened or closed.</summary>
    public class CoinShopMenuEnabled : IEvent
    {
        public readonly bool enabled;

        public CoinShopMenuEnabled(bool enabled)
        {
            this.enabled = enabled;
        }
    }
}
