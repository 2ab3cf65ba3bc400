using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The UI state changed.</summary>
    public class StateUIUpdated : IEvent
    {
    }
}
