using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.User.PlayFab.Events;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Notifications;
using Photon.Pun;
using System.Threading.Tasks;

namespace ElteVan.Mimicry.User.Invitations
{
    public class InvitationManager : SceneSingleton<InvitationManager>
    {
        private readonly Subscriptions subscriptions = new Subscriptions();

        public override void OnEnable()
        {
            base.OnEnable();

            logger.Trace("OnEnable");

            subscriptions.Add(EventBus
                .Subscribe<InvitationNotificationReceived>(OnPushInvitationReceived));
        }

        public override void OnDisable()
        {
            base.OnDisable();

            subscriptions.UnsubscribeAll();
        }

        // If invitations were dispatched at the same time (e.g. after connection), the side popup
        // system queues them and shows 1 at a time.
        // So, the game code only has to worry about these 3 cases:
        // 1. we are already in a room and we just received a fresh invitation
        // 2. we are not in a room but we received an invitation right after starting the app
        // 3. we are not in a room and have just received a fresh invitation, so we can show the popup
        private void OnPushInvitationReceived(InvitationNotificationReceived e)
        {
            var invitation = e.invitation;

            // An invitation to the room we are already in is dropped, so only invitations to
            // another room reach the popup queue.
            if (PhotonNetwork.InRoom)
            {
                var isOtherRoom = invitation.roomId != PhotonNetwork.CurrentRoom.Name;

                logger.Log($"Received {(isOtherRoom ? 1 : 0)}/1 actual invitations, all+team");

                if (!isOtherRoom)
                    return;

                ReceiveInvitation(invitation);
            }
            else if (e.isBackground)
            {
                logger.Log("Received 1/1 actual invitations, background+offline");

                AcceptInvitation(invitation, true);
            }
            else
            {
                logger.Log("Received 1/1 actual invitations, foreground+offline");

                ReceiveInvitation(invitation);
            }
        }

        /// <summary>
        /// Set only by AcceptInvitation; nothing here clears it, so readers must treat it as the
        /// last accepted invitation.
        /// </summary>
        public Invitation AcceptedInvitation { get; set; }

        public async Task SendInvitation(Invitation invitation)
        {
            logger.Trace("SendInvitation", invitation);

            // Analytics fire only after the backend call returns; if it throws, no send event is
            // recorded.
            await PlayFabFunctions.SendInvitation(invitation);

            EventBus.Dispatch(new UserEvent("invitation", "send_invitation"));
        }

        private void ReceiveInvitation(Invitation invitation)
        {
            logger.Trace("ReceiveInvitation", invitation);

            EventBus.Dispatch(new InvitationReceived(invitation));

            EventBus.Dispatch(new UserEvent("invitation", "receive"));
        }

        public void AcceptInvitation(Invitation invitation, bool background = false)
        {
            logger.Trace("AcceptInvitation", invitation);

            // Stored before the event is dispatched so handlers of InvitationAccepted can already
            // read it.
            AcceptedInvitation = invitation;

            EventBus.Dispatch(new InvitationAccepted(invitation));

            EventBus.Dispatch(new UserEvent("invitation", background ? "accept_background" : "accept"));
        }

        /// <summary>
        /// Declining only records analytics; the sender gets no notice from here.
        /// </summary>
        public void DeclineInvitation(Invitation invitation)
        {
            logger.Trace("DeclineInvitation", invitation);

            EventBus.Dispatch(new UserEvent("invitation", "decline"));
        }
    }
}
