/*
 * Immutable CharacterGateEscaped event, shaped like CharacterEscaped, whose only data is a
 * SpawnedCharacter set at construction.
 */
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Character.Events
{
    public class CharacterGateEscaped : IEvent
    {
        public readonly SpawnedCharacter character;

        public CharacterGateEscaped(SpawnedCharacter character)
        {
            this.character = character;
        }
    }
}
