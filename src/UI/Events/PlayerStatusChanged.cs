/*
 * Immutable event holding the Photon Realtime Player whose status changed, fixed at construction.
 */
using ElteVan.Mimicry.Utility.Events;
using Photon.Realtime;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>A player's lobby status changed.</summary>
    public class PlayerStatusChanged : IEvent
    {
        public readonly Player player;

        public PlayerStatusChanged(Player player)
        {
            this.player = player;
        }
    }
}
