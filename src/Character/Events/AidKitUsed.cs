/*
 * Immutable AidKitUsed event whose only data is the Photon Player, fixed at construction.
 */
using ElteVan.Mimicry.Utility.Events;
using Photon.Realtime;

namespace ElteVan.Mimicry.Character.Events
{
    public class AidKitUsed : IEvent
    {
        public readonly Player player;

        public AidKitUsed(Player player)
        {
            this.player = player;
        }
    }
}
