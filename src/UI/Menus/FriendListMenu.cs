/*
 * Lists the player's friends as instantiated cells, each with a button that removes the friend
 * after confirmation and a button that opens a gift popup with the player's coin balances. On
 * enable the list is fetched once under the loading indicator and then rebuilt on every later
 * change from the friends manager. The info and invite buttons show a hint alert and the referral
 * alert. Each rebuild destroys every cell and adds new button handlers to the shared collection.
 * Removal calls RevokeFriendship and turns failures into alerts, using the localized message when
 * the error carries one.
 */
using System.Threading.Tasks;

using PlayFab.ClientModels;

using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    using Mimicry.Services;
    using Mimicry.Utility;
    using Mimicry.Utility.Extensions;
    using Mimicry.UI.Routing;
    using Mimicry.UI.Menus.Popups;
    using Mimicry.User;
    using Mimicry.User.Friends;
    using FriendInfo = PlayFab.ClientModels.FriendInfo;

    public class FriendListMenu : BaseMenu
    {
        // Service
        private FriendsManager FriendsManager => SceneSingleton<FriendsManager>.Instance;

        // Cached members
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private GameObject container;
        [SerializeField]
        private OnlineFriendCell cellPrefab;
        [SerializeField]
        private Button infoButton;
        [SerializeField]
        private Button inviteReferralButton;
        [SerializeField]
        private ReferrerAlert referrerAlert;

        // Monobehaviour callbacks
        private void OnEnable()
        {
            // InitFriendList is async void, so the button handlers below are added without waiting
            // for the fetch.
            InitFriendList();

            subscriptions
                .Add(backButton.onClick.Subscribe(router.Back))
                .Add(SceneSingleton<EscHandler>.Instance.Subscribe(router.Back))
                .Add(infoButton.onClick.Subscribe(() => Alert.Show(Strings.friendsHint)))
                .Add(inviteReferralButton.onClick.Subscribe(() => referrerAlert.Show("friends")));
        }

        // Functions

        #region Friend list
        private async void InitFriendList()
        {
            try
            {
                LoadingIndicator.Show();

                var friendInfos = await FriendsManager.FriendInfos.GetValue();
                UpdateFriendList(friendInfos);

                // Later changes to the friend list rebuild the cells through the same method.
                subscriptions.Add(FriendsManager.FriendInfos.Subscribe(UpdateFriendList, false));
            }
            finally
            {
                // Hides the indicator whether or not the fetch succeeds.
                LoadingIndicator.Hide();
            }
        }

        private void UpdateFriendList(FriendInfo[] friendInfos)
        {
            // Each update rebuilds the list from scratch rather than diffing the cells.
            container.DestroyChildren();

            foreach (var friendInfo in friendInfos)
            {
                var cell = Object.Instantiate(cellPrefab, container.transform);
                cell.playerNameText.text = friendInfo.TitleDisplayName;

                // The cell's join button triggers removal and its gift button opens the gift flow;
                // each lambda captures this iteration's friendInfo.
                subscriptions
                    .Add(cell.joinButton.onClick.Subscribe(() => OnDeleteButtonClicked(friendInfo)))
                    .Add(cell.giftButton.onClick.Subscribe(() => OnGiftButtonClicked(friendInfo)));
            }
        }
        #endregion

        #region Delete friend
        private async Task OnDeleteButtonClicked(FriendInfo friendInfo)
        {
            // A declined confirmation returns before the loading indicator is shown.
            if (!await ConfirmFriendRemoval(friendInfo))
                return;

            try
            {
                LoadingIndicator.Show();
                await FriendsManager.RevokeFriendship(friendInfo);
            }
            catch (Utility.Localization.LocalizedException error)
            {
                // Localized errors show their own message; every other exception falls to the
                // handler below and shows a generic connection error.
                logger.Error(error);
                await Alert.Show(error.LocalizedMessage);
            }
            catch (System.Exception error)
            {
                logger.Error(error);
                await Alert.Show(Strings.connectionError);
            }
            finally
            {
                LoadingIndicator.Hide();
            }
        }

        private Task<bool> ConfirmFriendRemoval(FriendInfo friendInfo)
        {
            var title = Strings.friendRemoveConfirmationTitle;
            // The friend's display name is filled into the localized description template.
            var description = string.Format(Strings.friendRemoveConfirmationDescription, friendInfo.TitleDisplayName);
            return Confirmation.Confirm(title, description);
        }
        #endregion

        #region Friend gift
        private async Task OnGiftButtonClicked(FriendInfo friendInfo)
        {
            var friendDisplayName = friendInfo.TitleDisplayName;
            var friendId = friendInfo.FriendPlayFabId;

            // Get Player Balance
            var playerBalance = await UserService.Coins.GetValue();
            // A currency code missing from the balance leaves its count at the type's default
            // value.
            playerBalance.TryGetValue("GD", out var goldenDudCount);
            playerBalance.TryGetValue("SL", out var shinyLeafCount);

            await SceneSingleton<FriendGiftAlert>.Instance.Show(friendId, friendDisplayName, goldenDudCount, shinyLeafCount);
        }
        #endregion
    }
}
