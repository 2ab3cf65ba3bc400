/*
 * Event payload carrying one read-only SpawnedCharacter reference, set when the event is
 * constructed.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Game.Spawn.Events
{
    public class CharacterAdded : IEvent
    {
        public readonly SpawnedCharacter character;
    
        public CharacterAdded(SpawnedCharacter character)
        {
            this.character = character;
        }
    }
}
