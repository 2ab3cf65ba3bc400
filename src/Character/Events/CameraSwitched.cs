/*
 * Immutable CameraSwitched event whose only data is a SpawnedCharacter from the spawn system, set
 * once at construction.
 */
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility.Events;
using Photon.Realtime;

namespace ElteVan.Mimicry.Character.Events
{
    public class CameraSwitched : IEvent
    {
        public readonly SpawnedCharacter character;
        
        public CameraSwitched(SpawnedCharacter character)
        {
            this.character = character;
        }
    }
}
