using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The upgrade menu was opened or closed.</summary>
    public class UpgradeMenuEnabled : IEvent
    {
        public readonly bool enabled;

        public UpgradeMenuEnabled(bool enabled)
        {
            this.enabled = enabled;
        }
    }
}
