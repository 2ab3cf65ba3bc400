/*
 * Immutable CharacterDamaged event whose only data is the Photon Player, with no damage amount
 * included.
 */
using ElteVan.Mimicry.Utility.Events;
using Photon.Realtime;

namespace ElteVan.Mimicry.Character.Events
{
    public class CharacterDamaged : IEvent
    {
        public readonly Player player;
        
        public CharacterDamaged(Player player)
        {
            this.player = player;
        }
    }
}
