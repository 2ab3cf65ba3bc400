/*
 * Drains SidePopupQueue one popup at a time, driven from Update. A MonitorSlim keeps a second
 * ShowSidePopups from starting while one is still awaiting, so only one popup is handled at once.
 * Each frame, the first queued popup that FilterPopup allows is taken. An expired invitation is
 * dropped; other popups go by type to a handler that awaits a confirmation or notification and
 * then does the follow-up, such as answering a friendship or invitation or refreshing rewards. The
 * popup leaves the queue whether it was shown, skipped or threw.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.Friends;
using ElteVan.Mimicry.User.Invitations;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Localization;
using ElteVan.Mimicry.Utility.Threading;

namespace ElteVan.Mimicry.UI.Menus.Components
{
	public class SidePopupPanel : BaseMenu
	{
		private readonly MonitorSlim monitor = new MonitorSlim();
		
		/// <summary>
		/// Set once in Awake from the current scene. Invitation popups are allowed only when it is
		/// true; otherwise they stay queued while other types pass them.
		/// </summary>
		private bool isMenu;

		private FriendsManager FriendsManager => SceneSingleton<FriendsManager>.Instance;
		private InvitationManager InvitationManager => SceneSingleton<InvitationManager>.Instance;
		private InviteConfirmation InviteConfirmation => SceneSingleton<InviteConfirmation>.Instance;
		private InviteNotification InviteNotification => SceneSingleton<InviteNotification>.Instance;
		private KickNotification KickNotification => SceneSingleton<KickNotification>.Instance;
		private GiftNotification GiftNotification => SceneSingleton<GiftNotification>.Instance;
		private LevelManager LevelManager => Singleton<GameManager>.Instance.LevelManager;
		private Sprites Sprites => Singleton<GameManager>.Instance.Sprites;

		protected override void Awake()
		{
			base.Awake();

			isMenu = LevelManager.CurrentScene == SceneType.Menu;
		}

		/// <summary>
		/// Runs every frame. The monitor turns calls made while a popup is still open into no-ops.
		/// </summary>
		private void Update()
		{
			ShowSidePopups();
		}

		private async void ShowSidePopups()
		{
			// TryEnter fails while an earlier call is still awaiting its popup. This keeps a
			// second popup from opening over the first.
			if (!monitor.TryEnter()) return;
			
			try
			{
				if (SidePopupQueue.TryGetFirst(FilterPopup, out var popup))
				{
					try
					{
						if (IsActualPopup(popup))
							await ShowSidePopup(popup);
					}
					finally
					{
						// Removal is in finally, so a handler that throws doesn't leave the popup
						// queued to be tried again on the next frame.
						SidePopupQueue.Remove(popup);
					}
				}
			}
			finally
			{
				monitor.Exit();
			}
		}
		
		/// <summary>
		/// Decides which queued popups may be taken now. Every type but InvitationReceived always
		/// passes, and an unlisted type throws.
		/// </summary>
		private bool FilterPopup(SidePopup popup)
		{
			switch (popup.type)
			{
				case SidePopupType.FriendshipRequested:
				case SidePopupType.FriendshipAccepted:
				case SidePopupType.FriendshipDeclined:
				case SidePopupType.CharacterKicked:
				case SidePopupType.ReferrerRewardReceived:
				case SidePopupType.FriendGiftReceived:
					return true;
				
				case SidePopupType.InvitationReceived:
					return isMenu;
				
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		
		private bool IsActualPopup(SidePopup popup)
		{
			// Invitations expire after one minute measured from their timestamp, so one stamped 65
			// seconds ago is removed unseen. Other types never expire.
			return popup.type != SidePopupType.InvitationReceived || DateTime.Now - popup.timestamp < TimeSpan.FromMinutes(1);
		}
		
		/// <summary>
		/// Routes the request to the handler for its type and reads only the payload field that
		/// type uses, such as player, invitation or reward.
		/// </summary>
		private async Task ShowSidePopup(SidePopup request)
		{
			switch (request.type)
			{
				case SidePopupType.FriendshipRequested:
					await ShowFriendshipRequested(request.player);
					break;
				
				case SidePopupType.FriendshipAccepted:
					await ShowFriendshipAccepted(request.player);
					break;
					
				case SidePopupType.FriendshipDeclined:
					await ShowFriendshipDeclined(request.player);
					break;
				
				case SidePopupType.InvitationReceived:
					await ShowInvitationReceived(request.invitation);
					break;
				
				case SidePopupType.CharacterKicked:
					await ShowCharacterKicked(request.character);
					break;
				
				case SidePopupType.ReferrerRewardReceived:
					await ShowReferrerRewardReceived(request.reward);
					break;
				
				case SidePopupType.FriendGiftReceived:
					await ShowFriendGiftReceived(request.friendGift);
					break;
				
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		
		/// <summary>
		/// The player's answer chooses between accept and decline. Both go through ProcessRequest,
		/// so a failure shows an alert instead of escaping.
		/// </summary>
		private async Task ShowFriendshipRequested(global::Photon.Realtime.Player player)
		{
			var message = string.Format(Strings.friendInviteRequested, player.NickName);
			if (await InviteConfirmation.Confirm(message, Sprites.friendshipConfirmation))
				await ProcessRequest(async () => await FriendsManager.AcceptFriendship(player));
			else
				await ProcessRequest(async () => await FriendsManager.DeclineFriendship(player));
		}
		
		/// <summary>
		/// Notifications for accepted and declined friendships await Show, keeping the monitor held
		/// until Show's task completes.
		/// </summary>
		private async Task ShowFriendshipAccepted(global::Photon.Realtime.Player player)
		{
			var message = string.Format(Strings.friendInviteAccepted, player.NickName);;
			await InviteNotification.Show(message);
		}
		
		private async Task ShowFriendshipDeclined(global::Photon.Realtime.Player player)
		{
			var message = string.Format(Strings.friendInviteDeclined, player.NickName);;
			await InviteNotification.Show(message);
		}

		private async Task ShowInvitationReceived(Invitation invitation)
		{
			// The friend list is awaited to turn the sender's id into a display name.
			var friends = await FriendsManager.FriendInfos.GetValue();
			var friend = friends.FirstOrDefault(x => x.FriendPlayFabId == invitation.friendPlayFabId);
			// An invitation from someone not in the friend list is logged and declined without
			// asking the player.
			if (friend == null)
			{
				logger.Warn("Can't find friend with id", invitation.friendPlayFabId);
				InvitationManager.DeclineInvitation(invitation);
				return;
			}
			
			var message = string.Format(Strings.teamInviteConfirmationText, friend.TitleDisplayName);
			if (await InviteConfirmation.Confirm(message, Sprites.invitationConfirmation))
				InvitationManager.AcceptInvitation(invitation, false);
			else
				InvitationManager.DeclineInvitation(invitation);
		}

		private async Task ShowCharacterKicked(SpawnedCharacter character)
		{
			// Shown only for other players kicked because of reports. Kicks of the local player,
			// or for other reasons, are dropped silently.
			if (!character.IsLocalPlayer && character.IsKicked(KickReason.Reports))
			{
				var message = string.Format(Strings.playerKicked, character.NickName);
				await KickNotification.Show(message);
			}
		}

		private async Task ShowReferrerRewardReceived(PlayerReward reward)
		{
			// A reward with zero gold is only logged. Otherwise, rewards are refreshed after the
			// notification's task completes.
			if (reward.gold != 0)
			{
				var message = string.Format(Strings.referrerRewardReceived, reward.gold);
				await InviteNotification.Show(message);
				await UserService.UpdateRewards();
			}
			else
			{
				logger.Warn("Referrer reward with 0 gold is not supported");
			}
		}

		private async Task ShowFriendGiftReceived(FriendGift friendGift)
		{
			// Shows both the gold and silver amounts, then refreshes rewards once the
			// notification's task completes.
			var message = string.Format(Strings.friendGiftReceived, friendGift.friendDisplayName);
			await GiftNotification.Show(message, friendGift.gold, friendGift.silver);
			await UserService.UpdateRewards();
		}

		/// <summary>
		/// Runs a friendship request and turns failures into alerts. Both kinds of failure are
		/// logged first. A LocalizedException shows its own localized message; any other exception
		/// shows the generic unknown-error text.
		/// </summary>
		private async Task ProcessRequest(Func<Task> request)
		{
			try
			{
				await request();
			}
			catch (LocalizedException e)
			{
				logger.Error(e);
				await Alert.Show(e.LocalizedMessage);
			}
			catch(Exception e)
			{
				logger.Error(e);
				await Alert.Show(Strings.unknownError);
			}
		}

		/// <summary>
		/// Releases the monitor on disable, so popups can be taken again after the panel is
		/// re-enabled.
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();
			
			monitor.Exit();
		}
	}
}
