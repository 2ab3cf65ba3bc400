/*
 * Immutable StunningChanged event carrying only an active flag, with no character reference.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Character.Events
{
    public class StunningChanged : IEvent
    {
        public readonly bool active;

        public StunningChanged(bool active)
        {
            this.active = active;
        }
    }
}
