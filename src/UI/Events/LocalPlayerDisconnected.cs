/*
 * The reason uses global:: because inside ElteVan.Mimicry.UI.Events the name Photon would resolve
 * to ElteVan.Mimicry.Photon first.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>The local client was disconnected from Photon.</summary>
    public class LocalPlayerDisconnected : IEvent
    {
        public readonly global::Photon.Realtime.DisconnectCause reason;

        public LocalPlayerDisconnected(global::Photon.Realtime.DisconnectCause reason)
        {
            this.reason = reason;
        }
    }
}
