/*
 * Immutable event holding the Photon Realtime Player who left, fixed at construction.
 */
using ElteVan.Mimicry.Utility.Events;
using Photon.Realtime;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>A player left the current room.</summary>
    public class PlayerLeftRoom : IEvent
    {
        public readonly Player player;

        public PlayerLeftRoom(Player player)
        {
            this.player = player;
        }
    }
}
