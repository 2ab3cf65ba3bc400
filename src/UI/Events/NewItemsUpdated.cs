using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The set of items marked new changed.</summary>
    public class NewItemsUpdated : IEvent
    {
    }
}
