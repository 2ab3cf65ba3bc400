/*
 * Immutable AidStationUsed event whose only data is the Photon Player, set once at construction.
 */
using ElteVan.Mimicry.Utility.Events;
using Photon.Realtime;

namespace ElteVan.Mimicry.Character.Events
{
    public class AidStationUsed : IEvent
    {
        public readonly Player player;

        public AidStationUsed(Player player)
        {
            this.player = player;
        }
    }
}
