using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The special offers menu was opened or closed.</summary>
    public class SpecialOfferMenuEnabled : IEvent
    {
        public readonly bool enabled;

        public SpecialOfferMenuEnabled(bool enabled)
        {
            this.enabled = enabled;
        }
    }
}
