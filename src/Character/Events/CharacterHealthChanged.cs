/*
 * Immutable CharacterHealthChanged event carrying the Photon Player and a float amount, both set
 * once at construction.
 */
using ElteVan.Mimicry.Utility.Events;
using Photon.Realtime;

namespace ElteVan.Mimicry.Character.Events
{
    public class CharacterHealthChanged : IEvent
    {
        public readonly Player player;
        public readonly float amount;

        public CharacterHealthChanged(Player player, float amount)
        {
            this.player = player;
            this.amount = amount;
        }
    }
}
