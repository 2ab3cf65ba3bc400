/*
 * Immutable event holding the Photon Realtime Player who entered, fixed at construction.
 */
using ElteVan.Mimicry.Utility.Events;
using Photon.Realtime;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>A player entered the current room.</summary>
    public class PlayerEnteredRoom : IEvent
    {
        public readonly Player player;

        public PlayerEnteredRoom(Player player)
        {
            this.player = player;
        }
    }
}
