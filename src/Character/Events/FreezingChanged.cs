/*
 * Immutable FreezingChanged event with the character's GameObject and an active flag, so one type
 * reports both on and off.
 */
using ElteVan.Mimicry.Utility.Events;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Events
{
    public class FreezingChanged : IEvent
    {
        public readonly GameObject character;
        public readonly bool active;

        public FreezingChanged(GameObject character, bool active)
        {
            this.character = character;
            this.active = active;
        }
    }
}
