/*
 * Marker event with no data; raising it is the whole message.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Character.Events
{
    public class ObservationStarted : IEvent
    {
    }
}
