/*
 * Event-bus event with no payload that marks a player login.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.PlayFab.Events
{
    public class PlayerLoggedIn : IEvent
    {
    }
}
