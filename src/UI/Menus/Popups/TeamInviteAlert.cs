/*
 * Shows a popup listing the user's friends so they can be invited into the current Photon room. It
 * also has buttons for a hint and for sharing a referral message. Show builds the list through
 * Init behind a loading indicator and then shows the Alert component; a failure shows the
 * localized message or a generic error instead. Each friend row's join button sends an Invitation
 * with the room name and cloud region, then swaps the button for an invited label. The OnEnable
 * buttons and the Init row buttons share one Subscriptions collection, which OnDisable clears.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.Friends;
using ElteVan.Mimicry.User.Invitations;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Auth;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using ElteVan.Mimicry.Utility.Sharing;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;
using FriendInfo = ElteVan.Mimicry.User.Friends.FriendInfo;

namespace ElteVan.Mimicry.UI.Menus.Popups {
  [RequireComponent(typeof(Alert))]
  public class TeamInviteAlert : SceneSingleton<TeamInviteAlert> {
    private readonly Subscriptions subscriptions = new Subscriptions();

    [SerializeField]
    private GameObject container;

    [SerializeField]
    private OnlineFriendCell friendCellPrefab;

    [SerializeField]
    private Button infoButton;

    [SerializeField]
    private Button inviteReferralButton;

    private Alert alert;
    private string inviteMessage;

    private LocalizedStrings Strings =>
      GameManager.Instance.LocalizedStrings;

    private LoadingIndicator LoadingIndicator =>
      LoadingIndicator.Instance;

    private DefaultAlert Alert =>
      DefaultAlert.Instance;

    public async Task Show() {
      try {
        LoadingIndicator.Show();
        await Init();
        LoadingIndicator.Hide();

        // The Alert component is looked up on the first show; RequireComponent guarantees one
        // exists.
        if (!alert) {
          alert = GetComponent<Alert>();
        }

        await alert.Show();
      } catch (LocalizedException e) {
        LoadingIndicator.Hide();
        logger.Error(e);
        await Alert.Show(e.LocalizedMessage);
      } catch (Exception e) {
        LoadingIndicator.Hide();
        logger.Error(e);
        await Alert.Show(Strings.unknownError);
      }
    }

    private async Task Init() {
      // The share message is formatted from the room name and the user's PlayFab ID. Outside a
      // room, CurrentRoom is null, and the resulting exception reaches Show's generic handler.
      inviteMessage = string.Format(
        Strings.teamInviteMessage,
        PhotonNetwork.CurrentRoom.Name,
        UserService.PlayFabId
      );

      // Removes rows from a previous Show so that opening the popup again does not duplicate
      // friends.
      container.DestroyChildren();

      var playersResult = await FriendsManager.Instance.Friends.GetValue();
      Array.Sort(playersResult, RankFriends);

      foreach (var friend in playersResult) {
        var friendCell = Instantiate(friendCellPrefab, container.transform);
        // A friend counts as joined when any active room player has their user ID. Joined friends
        // show as online and get no invite button.
        var isFriendJoined = PhotonNetworkExtension.ActivePlayers.Any(player => player.UserId == friend.UserId);

        friendCell.playerNameText.text = friend.DisplayName;
        friendCell.onlineIndicator.SetActive(friend.IsOnline || isFriendJoined);
        friendCell.joinButton.gameObject.SetActive(!isFriendJoined);

        subscriptions.Add(friendCell.joinButton.onClick.Subscribe(() => InviteFriend(friendCell, friend)));

        friendCell.alreadyJoinedText.gameObject.SetActive(isFriendJoined);
      }
    }

    /// <summary>
    /// Comparison for Array.Sort: online friends sort before offline ones, and names then compare
    /// ordinally ignoring case. For example, online "bob" precedes offline "Alice", and "alice"
    /// against "ALICE" returns 0.
    /// </summary>
    private static int RankFriends(FriendInfo x, FriendInfo y) {
      if (x.IsOnline != y.IsOnline) {
        return !x.IsOnline ? 1 : -1;
      }

      return string.Compare(x.DisplayName, y.DisplayName, StringComparison.OrdinalIgnoreCase);
    }

    public override void OnEnable() {
      base.OnEnable();

      subscriptions.Add(infoButton.onClick.Subscribe(ShowInfo))
        .Add(inviteReferralButton.onClick.Subscribe(InviteReferral));
    }

    private async Task ShowInfo() {
      await Alert.Show(Strings.teamInviteHint);
    }

    /// <summary>
    /// Declared async void, so nothing awaits it and every exception is caught here. A
    /// non-localized failure is only logged, and the row's join button stays visible.
    /// </summary>
    private async void InviteFriend(OnlineFriendCell cell, FriendInfo friend) {
      try {
        LoadingIndicator.Show();

        var invitation = new Invitation {
          region = PhotonNetwork.CloudRegion,
          roomId = PhotonNetwork.CurrentRoom.Name,
          friendPlayFabId = friend.UserId
        };

        await InvitationManager.Instance.SendInvitation(invitation);

        // Reached only after the send succeeds, so a failed send keeps the join button.
        cell.joinButton.gameObject.SetActive(false);
        cell.invitedText.gameObject.SetActive(true);
      } catch (LocalizedException e) {
        logger.Error(e);
        await Alert.Show(e.LocalizedMessage);
      } catch (Exception e) {
        logger.Error(e);
      } finally {
        LoadingIndicator.Hide();
      }
    }

    private async Task InviteReferral() {
      var shareResult = await ShareManager.Share(inviteMessage);
      // Records the outcome as an analytics user event whose name ends with the share result and
      // whose second argument is the share target.
      EventBus.Dispatch(new UserEvent($"referral_team_{shareResult.result}", shareResult.target));
    }

    public override void OnDisable() {
      base.OnDisable();
      subscriptions.UnsubscribeAll();
    }
  }
}
