using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The hint buttons setting was switched.</summary>
    public class HintButtonsActiveChanged : IEvent
    {
    }
}
