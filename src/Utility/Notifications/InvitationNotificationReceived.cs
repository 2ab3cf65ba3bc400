/*
 * Immutable event that carries a received invitation together with the isBackground flag supplied
 * by whoever raises it.
 */
using ElteVan.Mimicry.User.Invitations;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Utility.Notifications
{
    public class InvitationNotificationReceived : IEvent
    {
        public readonly Invitation invitation;
        public readonly bool isBackground;

        public InvitationNotificationReceived(Invitation invitation, bool isBackground)
        {
            this.invitation = invitation;
            this.isBackground = isBackground;
        }
    }
}
