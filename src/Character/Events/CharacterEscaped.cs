/*
 * Immutable CharacterEscaped event whose only data is a SpawnedCharacter, set once at construction
 * by the caller.
 */
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Character.Events
{
    public class CharacterEscaped : IEvent
    {
        public readonly SpawnedCharacter character;

        public CharacterEscaped(SpawnedCharacter character)
        {
            this.character = character;
        }
    }
}
