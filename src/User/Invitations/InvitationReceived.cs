/*
 * Event carrying an invitation to show to the player, queued by SidePopupQueue as a popup.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.User.Invitations
{
    public class InvitationReceived : IEvent
    {
        public readonly Invitation invitation;

        public InvitationReceived(Invitation invitation)
        {
            this.invitation = invitation;
        }
    }
}
