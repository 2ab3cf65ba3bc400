/*
 * Immutable RadioStateChanged event with only an active flag, naming no player or character.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Character.Events
{
    public class RadioStateChanged : IEvent
    {
        public readonly bool active;

        public RadioStateChanged(bool active)
        {
            this.active = active;
        }
    }
}
