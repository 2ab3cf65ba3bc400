/*
 * Immutable BoostStopped event whose only data is the character's Unity GameObject, set once at
 * construction.
 */
using ElteVan.Mimicry.Utility.Events;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Events
{
    public class BoostStopped : IEvent
    {
        public readonly GameObject character;

        public BoostStopped(GameObject character)
        {
            this.character = character;
        }
    }
}
