using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The match statistics screen was shown.</summary>
    public class StatisticsShown : IEvent
    {
    }
}
