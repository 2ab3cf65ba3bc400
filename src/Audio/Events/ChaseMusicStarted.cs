/*
 * An event bus message with no fields, so only its type carries meaning to subscribers.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Audio.Events
{
    public class ChaseMusicStarted : IEvent
    {
    }
}
