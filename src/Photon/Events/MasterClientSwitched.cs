using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Photon.Events
{
    /// <summary>
    /// The room's master client changed.
    /// </summary>
    public class MasterClientSwitched : IEvent
    {
    }
}
