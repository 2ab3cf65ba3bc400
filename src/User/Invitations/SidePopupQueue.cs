/*
 * Collects popups from event-bus events into one static list, kept in insertion order, for the UI
 * to read and remove. Initialize subscribes to friendship, invitation, kick, referral-reward and
 * gift events, and each one is turned into a SidePopup. Player, character and invitation popups
 * are skipped when one of the same type with an equal payload is already queued. Reward and gift
 * popups are always added. Accepting any invitation removes every pending invitation popup.
 */
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.User.Friends;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Notifications;
using ElteVan.Mimicry.UI.Events;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElteVan.Mimicry.User.Invitations
{
    public static class SidePopupQueue
    {
        private static readonly Subscriptions subscriptions = new Subscriptions();

        /// <summary>
        /// Popups stay queued until a caller removes them through Remove or RemoveAll.
        /// </summary>
        private static readonly List<SidePopup> popups
            = new List<SidePopup>();

        private static readonly Logger logger
            = Logger.Create(typeof(SidePopupQueue), LogLevel.Trace);

        public static void Initialize()
        {
            subscriptions
                .Add(EventBus.Subscribe((FriendshipRequested e) =>
                {
                    Enqueue(SidePopupType.FriendshipRequested, e.player);
                }))

                .Add(EventBus.Subscribe((FriendshipAccepted e) =>
                {
                    Enqueue(SidePopupType.FriendshipAccepted, e.player);
                }))

                .Add(EventBus.Subscribe((FriendshipDeclined e) =>
                {
                    Enqueue(SidePopupType.FriendshipDeclined, e.player);
                }))
                .Add(EventBus.Subscribe((InvitationReceived e) =>
                {
                    Enqueue(SidePopupType.InvitationReceived, e.invitation);
                }))
                .Add(EventBus.Subscribe<InvitationAccepted>(() =>
                {
                    // Removes all pending invitation popups, including any for invitations other
                    // than the one accepted.
                    RemoveAll(popup => popup.type == SidePopupType.InvitationReceived);
                }))
                .Add(EventBus.Subscribe((CharacterKicked e) =>
                {
                    Enqueue(SidePopupType.CharacterKicked, e.character);
                }))
                .Add(EventBus.Subscribe((ReferrerRewardNotificationReceived e) =>
                {
                    Enqueue(SidePopupType.ReferrerRewardReceived, e.reward);
                }))
                .Add(EventBus.Subscribe((FriendGiftNotificationReceived e) =>
                {
                    Enqueue(SidePopupType.FriendGiftReceived, e.friendGift);
                }))
            ;
        }

        private static void Enqueue(SidePopupType type, Player player)
        {
            logger.Trace("Enqueue", type, player.NickName);

            // object.Equals is null-safe and compares by reference unless Player overrides it. A
            // second request from the same player adds nothing, but an accept from that player is
            // a different type and is added.
            if (popups.Any(request => request.type == type
                                      && Equals(request.player, player)))
                return;

            popups.Add(new SidePopup(type, player));
        }

        private static void Enqueue(SidePopupType type, SpawnedCharacter character)
        {
            logger.Trace("Enqueue", type, character.NickName);

            // Same duplicate rule as for players, applied to the kicked character.
            if (popups.Any(request => request.type == type
                                      && Equals(request.character, character)))
                return;

            popups.Add(new SidePopup(type, character));
        }

        private static void Enqueue(SidePopupType type, Invitation invitation)
        {
            logger.Trace("Enqueue", type, invitation.ToString());

            // Same duplicate rule, applied to the invitation payload.
            if (popups.Any(request => request.type == type
                                      && Equals(request.invitation, invitation)))
                return;

            popups.Add(new SidePopup(type, invitation));
        }

        private static void Enqueue(SidePopupType type, PlayerReward reward)
        {
            logger.Trace("Enqueue", type, reward.ToString());

            // No duplicate check here: two notifications with the same reward give two popups.
            popups.Add(new SidePopup(type, reward));
        }

        private static void Enqueue(SidePopupType type, FriendGift friendGift)
        {
            logger.Trace("Enqueue", type, friendGift.ToString());

            // No duplicate check here either, so each gift notification adds its own popup.
            popups.Add(new SidePopup(type, friendGift));
        }

        public static bool TryGetFirst(Predicate<SidePopup> predicate, out SidePopup popup)
        {
            // Only looks the popup up and does not remove it. The caller must call Remove once it
            // has been shown.
            return popups.TryGetFirst(predicate, out popup);
        }

        public static bool Remove(SidePopup popup)
        {
            // Matches by SidePopup equality, which is reference equality here since SidePopup does
            // not override Equals. It returns false if the popup was already removed.
            return popups.Remove(popup);
        }

        public static int RemoveAll(Predicate<SidePopup> predicate)
        {
            // Returns how many popups were removed, which is zero when none match.
            return popups.RemoveAll(predicate);
        }

        public static int Count(Func<SidePopup, bool> predicate)
        {
            // Takes a Func instead of a Predicate because it goes through LINQ's Count.
            return popups.Count(predicate);
        }
    }
}
