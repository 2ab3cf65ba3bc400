/*
 * Declares no members; everything it does comes from SceneSingleton of its own type.
 */
namespace ElteVan.Mimicry.Utility.Notifications
{
    public class FirebaseMessagingManager : SceneSingleton<FirebaseMessagingManager>
    {
    }
}
