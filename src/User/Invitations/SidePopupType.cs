/*
 * Side popup kinds for friendship requests, invitations, kicks, referrer rewards and friend gifts.
 */
namespace ElteVan.Mimicry.User.Invitations
{
	public enum SidePopupType
	{
		FriendshipRequested,
		FriendshipAccepted,
		FriendshipDeclined,
		InvitationReceived,
		CharacterKicked,
		ReferrerRewardReceived,
		FriendGiftReceived
	}
}
