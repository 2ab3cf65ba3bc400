using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>A character was kicked from the match, with the reason.</summary>
    public class CharacterKicked : IEvent
    {
        public readonly SpawnedCharacter character;
        public readonly KickReason reason;

        public CharacterKicked(SpawnedCharacter character, KickReason reason)
        {
            this.character = character;
            this.reason = reason;
        }
    }
}
