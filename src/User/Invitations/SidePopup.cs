/*
 * One queued popup: its type plus a single payload chosen by the constructor. Fields not set by
 * that constructor keep their defaults. Only the player and invitation constructors record a
 * timestamp, so reward, gift and character popups keep DateTime's default value. The queue matches
 * popups on type and payload.
 */
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.User.PlayFab.Data;
using Photon.Realtime;
using System;

namespace ElteVan.Mimicry.User.Invitations
{
    public class SidePopup
    {
        public readonly SidePopupType type;
        public readonly Player player;
        public readonly Invitation invitation;
        public readonly DateTime timestamp;
        public readonly PlayerReward reward;
        public readonly FriendGift friendGift;
        public readonly SpawnedCharacter character;

        public SidePopup(SidePopupType type, Player player)
        {
            this.player = player;
            this.type = type;
            // DateTime.Now is local time, taken when the popup is created and not when it is
            // shown.
            timestamp = DateTime.Now;
        }

        public SidePopup(SidePopupType type, Invitation invitation)
        {
            this.type = type;
            this.invitation = invitation;
            timestamp = DateTime.Now;
        }

        public SidePopup(SidePopupType type, PlayerReward reward)
        {
            this.type = type;
            this.reward = reward;
        }

        public SidePopup(SidePopupType type, FriendGift friendGift)
        {
            this.type = type;
            this.friendGift = friendGift;
        }

        public SidePopup(SidePopupType type, SpawnedCharacter character)
        {
            this.type = type;
            this.character = character;
        }
    }
}
