/*
 * Keeps the local player's friend list and runs the friendship handshake between two players. The
 * PlayFab friends list sits in a static cache, and Friends maps each cached value through
 * BuildFriends to attach Photon presence records. UpdatePhotonFriends looks those records up from
 * the cached IDs. A request, accept or decline is written to PlayFab first, then sent as a
 * targeted RPC to the other player, whose handler raises an event for the UI. Revoking only
 * touches PlayFab. Logging in resets the cache through a subscription that lasts from OnEnable to
 * OnDisable.
 */
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.User.PlayFab.Events;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.UI;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Async;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Observables;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Photon.Pun;
using Photon.Realtime;
using PlayFab.ClientModels;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace ElteVan.Mimicry.User.Friends
{
    [RequireComponent(typeof(PhotonView))]
    public class FriendsManager : SceneSingleton<FriendsManager>
    {
        private readonly Subscriptions subscriptions = new Subscriptions();

        /// <summary>
        /// Static, so every instance and the static Friends mapping share one cache. It is built
        /// with GetFriendsList as its source and a one-minute span.
        /// </summary>
        private static readonly CachedObservable<global::PlayFab.ClientModels.FriendInfo[]> playFabFriendsCache
            = new CachedObservable<global::PlayFab.ClientModels.FriendInfo[]>(PlayFabClientAPIAsync.GetFriendsList, System.TimeSpan.FromMinutes(1));

        private static readonly IObservable<FriendInfo[]> friends = playFabFriendsCache.Map(BuildFriends);

        /// <summary>
        /// Only the first 512 friend IDs are sent to the Photon lookup. Friends further down the
        /// list get no presence record and show as offline.
        /// </summary>
        private const int MaxPhotonFriendCount = 512;

        /// <summary>
        /// Starts empty so that BuildFriends can search it before any lookup has run.
        /// </summary>
        private static global::Photon.Realtime.FriendInfo[] photonFriends
            = new global::Photon.Realtime.FriendInfo[0];

        private static FriendInfo[] BuildFriends(global::PlayFab.ClientModels.FriendInfo[] playFabFriends)
        {
            // FirstOrDefault yields null when Photon returned no record for that ID, which makes
            // the friend offline. Whichever photonFriends array is stored when this runs is the
            // one used.
            return playFabFriends.Select(playFabFriend => new FriendInfo(
                    playFabFriend,
                    photonFriends.FirstOrDefault(photonFriend => photonFriend.UserId == playFabFriend.FriendPlayFabId)))
                .ToArray();
        }

        public override void OnEnable()
        {
            base.OnEnable();

            subscriptions
                .Add(EventBus.Subscribe<PlayerLoggedIn>(() =>
                {
                    // Reset on login so the list cached for the previous login is not reused.
                    // DontWait lets the handler return without awaiting it.
                    playFabFriendsCache.Reset().DontWait();
                }));
        }

        public IObservable<global::PlayFab.ClientModels.FriendInfo[]> FriendInfos => playFabFriendsCache;
        public IObservable<FriendInfo[]> Friends => friends;

        public async Task UpdatePhotonFriends()
        {
            var friends = await playFabFriendsCache.GetValue();

            // No friends means no lookup is made, and any earlier presence records are cleared.
            if (friends.Length == 0)
            {
                photonFriends = new global::Photon.Realtime.FriendInfo[0];
                return;
            }

            var friendIds = friends.Select(info => info.FriendPlayFabId).Take(MaxPhotonFriendCount).ToArray();

            // Replaces the shared array as a whole. Only later runs of BuildFriends see the new
            // records.
            photonFriends = await MatchmakingController.Instance.FindFriends(friendIds);
        }

        public async Task RequestFriendship(Player playerB)
        {
            logger.Trace("RequestFriendship", playerB.NickName);

            // The PlayFab call is awaited first. If it throws, neither the RPC nor the analytics
            // event is sent.
            await PlayFabFunctions.RequestFriendship(playerB.UserId);
            // Sent only to playerB, with the local player as the argument so the receiver knows
            // who asked.
            photonView.RPC("RequestFriendshipRPC", playerB, PhotonNetwork.LocalPlayer);

            EventBus.Dispatch(new UserEvent("friends", "send_request"));
        }

        [PunRPC]
        private void RequestFriendshipRPC(Player playerA)
        {
            logger.Trace("RequestFriendshipRPC", playerA.NickName);

            // The sender's PlayFab request has already been made. This only suppresses the local
            // notification.
            if (SettingsManager.Instance.IsFriendshipRequestsBlocked)
            {
                logger.Warn("Friendship request was ignored by settings");
                return;
            }

            EventBus.Dispatch(new FriendshipRequested(playerA));
        }

        public async Task AcceptFriendship(Player playerA)
        {
            logger.Trace("AcceptFriendship", playerA.NickName);

            await PlayFabFunctions.AcceptFriendship(playerA.UserId);
            photonView.RPC("AcceptFriendshipRPC", playerA, PhotonNetwork.LocalPlayer);
            // Awaited, so the analytics event is dispatched only after the invalidation finishes.
            await playFabFriendsCache.Invalidate();

            EventBus.Dispatch(new UserEvent("friends", "accept"));
        }

        [PunRPC]
        private void AcceptFriendshipRPC(Player playerB)
        {
            logger.Trace("AcceptFriendshipRPC", playerB.NickName);

            // RPC handlers cannot await, so the requester's cache refresh is started and left
            // running.
            playFabFriendsCache.Invalidate().DontWait();

            EventBus.Dispatch(new FriendshipAccepted(playerB));
        }

        public async Task DeclineFriendship(Player playerA)
        {
            logger.Trace("DeclineFriendship", playerA.NickName);

            await PlayFabFunctions.DeclineFriendship(playerA.UserId);
            photonView.RPC("DeclineFriendshipRPC", playerA, PhotonNetwork.LocalPlayer);

            EventBus.Dispatch(new UserEvent("friends", "decline"));
        }

        [PunRPC]
        private void DeclineFriendshipRPC(Player playerB)
        {
            logger.Trace("DeclineFriendshipRPC", playerB.NickName);

            playFabFriendsCache.Invalidate().DontWait();

            EventBus.Dispatch(new FriendshipDeclined(playerB));
        }

        public async Task RevokeFriendship(global::PlayFab.ClientModels.FriendInfo playerB)
        {
            logger.Trace("RevokeFriendship", playerB.TitleDisplayName);

            // No RPC is sent, so the other player gets no live notice of the revocation.
            await PlayFabFunctions.RevokeFriendship(playerB.FriendPlayFabId);
            await playFabFriendsCache.Invalidate();

            EventBus.Dispatch(new UserEvent("friends", "revoke"));
        }

        public override void OnDisable()
        {
            base.OnDisable();

            // Pairs with the subscription in OnEnable so that re-enabling does not subscribe
            // twice.
            subscriptions.UnsubscribeAll();
        }
    }
}
