using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The in-match map menu was opened.</summary>
    public class MapMenuOpened : IEvent
    {
    }
}
