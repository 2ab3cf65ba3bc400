/*
 * Immutable GameplayInputChanged event with the character's GameObject and an active flag, so one
 * type covers both enabling and disabling.
 */
using ElteVan.Mimicry.Utility.Events;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Events
{
    public class GameplayInputChanged : IEvent
    {
        public readonly GameObject character;
        public readonly bool active;

        public GameplayInputChanged(GameObject character, bool active)
        {
            this.character = character;
            this.active = active;
        }
    }
}
