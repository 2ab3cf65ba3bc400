/*
 * Immutable BoostStarted event carrying the character's Unity GameObject rather than a Photon
 * Player, set at construction.
 */
using ElteVan.Mimicry.Utility.Events;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Events
{
    public class BoostStarted : IEvent
    {
        public readonly GameObject character;

        public BoostStarted(GameObject character)
        {
            this.character = character;
        }
    }
}
