using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The settings menu was opened or closed.</summary>
    public class SettingsMenuEnabled : IEvent
    {
        public readonly bool enabled;

        public SettingsMenuEnabled(bool enabled)
        {
            this.enabled = enabled;
        }
    }
}
