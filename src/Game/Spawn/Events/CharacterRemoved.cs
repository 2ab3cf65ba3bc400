/*
 * Event payload with one read-only SpawnedCharacter reference, assigned once in its constructor.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Game.Spawn.Events
{
    public class CharacterRemoved : IEvent
    {
        public readonly SpawnedCharacter character;
    
        public CharacterRemoved(SpawnedCharacter character)
        {
            this.character = character;
        }
    }
}
