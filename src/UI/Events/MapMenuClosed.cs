using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The in-match map menu was closed.</summary>
    public class MapMenuClosed : IEvent
    {
    }
}
