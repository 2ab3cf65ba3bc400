/*
 * Describes a room invitation by region, room id and the friend's PlayFab id, plus an event that
 * wraps an accepted one; two invitations are equal when their slash-joined text matches.
 */
using ElteVan.Mimicry.Utility.Events;
using UnityEngine.Scripting;

namespace ElteVan.Mimicry.User.Invitations
{
    public class Invitation
    {
        const string RegionKey = "region";
        const string RoomIdKey = "roomId";
        const string FriendPlayFabIdKey = "friendPlayFabId";
        const string TitleLocKey = "title_loc_key";
        const string TitleLocValue = "invitation_title";
        const string UnityKey = "unity";
        const string ApsKey = "aps";
        
        public string region;
        public string roomId;
        public string friendPlayFabId;

        /// <summary>
        /// Equality and hashing both go through ToString, so region "a", room "b", friend "c"
        /// compare as "a/b/c"; a null field becomes an empty segment.
        /// </summary>
        public override bool Equals(object other) => other is Invitation invitation && this.ToString() == invitation.ToString();
        public override int GetHashCode() => this.ToString().GetHashCode();
        public override string ToString() => $"{region}/{roomId}/{friendPlayFabId}";
    }

    public class InvitationAccepted : IEvent
    {
        public readonly Invitation invitation;

        public InvitationAccepted(Invitation invitation)
        {
            this.invitation = invitation;
        }
    }
}
