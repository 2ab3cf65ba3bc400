/*
 * Immutable CharacterDead event with two SpawnedCharacter references, the character and its
 * killer, both fixed at construction and stored as given.
 */
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Character.Events
{
    public class CharacterDead : IEvent
    {
        public readonly SpawnedCharacter character;
        public readonly SpawnedCharacter killer;
        
        public CharacterDead(SpawnedCharacter character, SpawnedCharacter killer)
        {
            this.character = character;
            this.killer = killer;
        }
    }
}
