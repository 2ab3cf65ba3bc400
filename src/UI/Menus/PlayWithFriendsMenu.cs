/*
 * Runs a screen with two buttons, one that creates a room and one that joins a room by a typed
 * code. Both paths follow the same steps: show a loading indicator, await an ad, connect to Photon
 * if needed, refresh Photon friends, then create or join through the matchmaking controller. On
 * success they hide the alert, fade in, clear the router to /team and dispatch an analytics event.
 * Failures are logged and shown as an alert, using the localized message when there is one, and
 * the finally block hides the loading indicator.
 */
using System;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.FadeScreen;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User.Friends;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    public class PlayWithFriendsMenu : BaseMenu
    {
        [SerializeField] private Button joinButton;
        [SerializeField] private Button createButton;
        [SerializeField] private TMP_InputField tokenInput;

        private Ads.AdsManager AdsManager => GameManager.Instance.AdsManager;
        private FadeManager FadeManager => GameManager.Instance.FadeManager;

        private Alert alert;

        protected override void Awake()
        {
            base.Awake();

            alert = GetComponent<Alert>();
        }

        private void OnEnable()
        {
            // Both buttons are wired again each time the menu is enabled, and the returned
            // subscriptions go into the inherited subscriptions collection.
            subscriptions.Add(joinButton.onClick.Subscribe(JoinRoom))
                .Add(createButton.onClick.Subscribe(CreateRoom));
        }

        /// <summary>
        /// Nothing awaits this async void handler, so every failure has to be caught inside it and
        /// turned into an alert.
        /// </summary>
        private async void CreateRoom()
        {
            try
            {
                LoadingIndicator.Show();

                // The room is created only after the awaited ad task completes.
                await AdsManager.ShowAd(0, "CreateRoomButton");

                // A new connection is made only when none is open, so a second attempt can reuse
                // an existing connection.
                if (!PhotonNetwork.IsConnected)
                {
                    await MatchmakingController.Instance.ConnectToPhoton();
                }

                await FriendsManager.Instance.UpdatePhotonFriends();

                // Rooms made from this button are created with isPublic set to true.
                await MatchmakingController.Instance.CreateRoom(isPublic: true);

                alert.Hide();
                // Navigation waits for the fade-in to finish, and the route is then changed with
                // NoFade because the fade has already happened.
                await FadeManager.FadeIn();

                router.Clear("/team", Router.GetOptionsArguments(NavigationOptions.NoFade));

                EventBus.Dispatch(new UserEvent("room_entrance", "create_private_room"));
            }
            catch (LocalizedException e)
            {
                logger.Error(e);

                // A failed create drops any open connection, so the next attempt starts again from
                // ConnectToPhoton.
                if (PhotonNetwork.IsConnected)
                {
                    PhotonNetwork.Disconnect();
                }

                await Alert.Show(e.LocalizedMessage);
            }
            catch (Exception e)
            {
                logger.Error(e);

                if (PhotonNetwork.IsConnected)
                {
                    PhotonNetwork.Disconnect();
                }

                await Alert.Show(Strings.unknownError);
            }
            finally
            {
                LoadingIndicator.Hide();
            }
        }

        private void JoinRoom()
        {
            // The code is lowercased with the invariant culture before joining, so "AbC" and "abc"
            // both reach JoinRoom as "abc".
            JoinRoom(tokenInput.text.ToLowerInvariant());
        }

        private async void JoinRoom(string token)
        {
            try
            {
                LoadingIndicator.Show();

                // The ad is shown before the empty-code check, so even an empty code plays the ad
                // first.
                await AdsManager.ShowAd(0, "JoinRoomButton");

                // A null or empty code is thrown as a LocalizedException, so the catch below shows
                // the gameDoesNotExist message.
                if (string.IsNullOrEmpty(token))
                {
                    throw new LocalizedException("Room code is empty", Strings.gameDoesNotExist);
                }

                if (!PhotonNetwork.IsConnected)
                {
                    await MatchmakingController.Instance.ConnectToPhoton();
                }

                await FriendsManager.Instance.UpdatePhotonFriends();

                await MatchmakingController.Instance.JoinRoom(token);

                alert.Hide();
                await FadeManager.FadeIn();

                router.Clear("/team", Router.GetOptionsArguments(NavigationOptions.NoFade));

                EventBus.Dispatch(new UserEvent("room_entrance", "join_room_by_code"));
            }
            catch (LocalizedException e)
            {
                // Unlike the create path, a failed join leaves any Photon connection open.
                logger.Error(e);

                await Alert.Show(e.LocalizedMessage);
            }
            catch (Exception e)
            {
                logger.Error(e);

                await Alert.Show(Strings.unknownError);
            }
            finally
            {
                LoadingIndicator.Hide();
            }
        }
    }
}
