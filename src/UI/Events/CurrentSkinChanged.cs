using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The local player's current skin was saved.</summary>
    public class CurrentSkinChanged : IEvent
    {
    }
}
