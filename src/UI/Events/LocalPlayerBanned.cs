using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The server answered that the local player is banned.</summary>
    public class LocalPlayerBanned : IEvent
    {
    }
}
