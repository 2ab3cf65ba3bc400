/*
 * Runs the pre-match lobby for a Photon room. It fills a fixed array of player cells with the
 * local player, other players and bots, copies the local user's stats and status onto Photon
 * player properties, and lets the master client decide when a match starts. OnEnable loads the
 * map's lobby scene, flags the local player as loaded, and wires buttons, timers and EventBus
 * handlers into the shared subscriptions; OnDisable clears cells, timers and the scene. Two named
 * timers carry the flow: "BotCreation" spawns a bot whenever it reaches zero and then restarts
 * itself, and "StartMatch" counts down to GameManager.StartMatch. Leaving, kicks and accepted
 * invitations all pass through LeaveRoom.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Spawn.Events;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.FadeScreen;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Menus.SpecialOffers;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.Friends;
using ElteVan.Mimicry.User.Invitations;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using ElteVan.Mimicry.Utility.Timer;
using Photon.Pun;
using Photon.Realtime;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using FriendInfo = PlayFab.ClientModels.FriendInfo;

namespace ElteVan.Mimicry.UI.Menus.Team
{
    public class TeamMenu : BaseMenu
    {
        /// <summary>
        /// These shortcuts resolve the singletons on each access rather than caching them, so they
        /// always follow whatever instance is current.
        /// </summary>
        private SpawnManager SpawnManager => SpawnManager.Instance;
        private Ads.AdsManager AdsManager => GameManager.Instance.AdsManager;
        private LevelManager LevelManager => GameManager.Instance.LevelManager;
        private FadeManager FadeManager => GameManager.Instance.FadeManager;
        private FriendsManager FriendsManager => FriendsManager.Instance;
        private TimerManager TimerManager => TimerManager.Instance;
        private InvitationManager InvitationManager => InvitationManager.Instance;
        private SettingsManager SettingsManager => SettingsManager.Instance;
        private SpecialOfferManager OfferManager => SpecialOfferManager.Instance;
        private RemoteConfigManager RemoteConfigManager => RemoteConfigManager.Instance;
        
        [SerializeField]
        private Loading loading;
        [SerializeField]
        private Camera mainCamera;
        [SerializeField] 
        private Button backButton;
        [SerializeField] 
        private Confirmation leaveConfirmation;
        /// <summary>
        /// Fixed pool of lobby slots. A cell whose PlayerId is null counts as free in
        /// FindPlayerCell(), and once every slot is taken, AppendPlayerCell evicts a bot.
        /// </summary>
        [SerializeField]
        private PlayerCell[] playerCells;
        [SerializeField] 
        private Button publicRoomButton;
        [SerializeField]
        private Button notEnoughPlayersButton;
        [SerializeField] 
        private Button readyButton;
        [SerializeField] 
        private Button cancelButton;
        [SerializeField]
        private Button settingsButton;
        [SerializeField]
        private Button copyRoomCodeButton;
        [SerializeField]
        private TMP_Text roomCodeText;
        [SerializeField]
        private Button shopButton;
        [SerializeField]
        private SpecialOfferButton offerButton;
        [SerializeField]
        private Button reportButton;
        [SerializeField]
        private Alert reportAlert;
        [SerializeField]
        private Button regionSelectButton;
        [SerializeField] 
        private Button languageSelectButton;
        [SerializeField] 
        private GameObject backgroundTeamMenu;
        [SerializeField]
        private ShopMenu shopMenu;
        [SerializeField]
        private StartMatchTimer startMatchTimer;
        [SerializeField]
        private AudioSource musicSource;
        [SerializeField]
        private Button monsterCouponButton;
        [SerializeField]
        private GameObject monsterCouponActive;
        [SerializeField]
        private ShopItemInfo monsterCouponInfo;
        [SerializeField]
        private Timer monsterCouponTimer;
        [SerializeField]
        private GameObject firstOpenTraining;
        [SerializeField]
        private Button firstOpenReadyButton;
        
        /// <summary>
        /// Captured on enable and restored in OnDisable, because SetFieldOfView overwrites the
        /// camera's value while the lobby is shown.
        /// </summary>
        private float defaultFieldOfView;
        private MapInfo selectedMap;
        /// <summary>
        /// Starts empty so the friend lookups in AppendPlayerCell already work before InitFriends
        /// has loaded the real list.
        /// </summary>
        private FriendInfo[] friendInfos = new FriendInfo[0];
        /// <summary>
        /// Parent canvas. Its enabled flag doubles as the signal that the lobby UI is visible; it
        /// is turned off while the shop menu is open.
        /// </summary>
        private Canvas canvas;

        protected override void Awake()
        {
            base.Awake();
            // Looked up once here because UpdateBannerVisible and the ShopMenuEnabled handler read
            // it on every call.
            canvas = GetComponentInParent<Canvas>();
        }

        /// <summary>
        /// async void so Unity can call it. Everything after the first await runs on a later frame,
        /// so the handlers below are wired only after the lobby scene has loaded.
        /// </summary>
        protected async void OnEnable()
        {
            // Must be read before SetFieldOfView replaces it, or OnDisable would restore the lobby
            // value.
            defaultFieldOfView = mainCamera.fieldOfView;
            SetFieldOfView();
            UpdateBannerVisible(true);
            offerButton.gameObject.SetActive(false);
            
            BindPlayerCells();

            // The room's map property selects which lobby scene to load. selectedMap is also used
            // to unload that scene in LeaveRoom and OnDisable.
            selectedMap = LevelManager.GetMapInfo(PhotonNetwork.CurrentRoom.GetMap());
            backgroundTeamMenu.SetActive(true);
            await LevelManager.AddSceneAsync(selectedMap.teamMenuScene);
            // Short pause after the scene load before announcing readiness. The flag set next is
            // what CheckAllReady counts as loaded.
            await Task.Delay(150);

            // Until this is set, isAllLoaded stays false in the master's CheckAllReady, so neither
            // timed start path can fire for this player.
            PhotonNetwork.LocalPlayer.SetMenuLoaded();

            // Added here and removed in OnDisable directly, not through the subscriptions
            // collection.
            monsterCouponTimer.onTimerExpired.AddListener(OnMonsterCouponTimerExpired);
            
            // Every handler goes into the base class's subscriptions collection. Escape and the
            // back button share OnBackButtonClick, and the region and language buttons both only
            // show the same alert.
            subscriptions
                .Add(settingsButton.onClick.Subscribe(() =>
                {
                    router.Push("/settings");
                }))
                .Add(shopButton.onClick.Subscribe(() => 
                {
                    router.Push("/shop");
                }))
                .Add(reportButton.onClick.Subscribe(ReportClicked))
                .Add(regionSelectButton.onClick.Subscribe(() => Alert.Show(Strings.regionCannotBeChangedHere)))
                .Add(languageSelectButton.onClick.Subscribe(() => Alert.Show(Strings.regionCannotBeChangedHere)))
                .Add(backButton.onClick.Subscribe(OnBackButtonClick))
                .Add(SceneSingleton<EscHandler>.Instance.Subscribe(OnBackButtonClick))
                .Add(publicRoomButton.onClick.Subscribe(MakeRoomPublic))
                .Add(readyButton.onClick.Subscribe(() => SetStatus(PlayerStatus.Ready)))
                .Add(cancelButton.onClick.Subscribe(() => SetStatus(PlayerStatus.Pending)))
                .Add(copyRoomCodeButton.onClick.Subscribe(CopyRoomCode))
                .Add(notEnoughPlayersButton.onClick.Subscribe(() => Alert.Show(Strings.notEnoughPlayersHint)))
                .Add(TimerManager.OnTick("StartMatch", OnStartMatchProgress))
                .Add(TimerManager.OnTick("BotCreation", OnBotCreationProgress))
                .Add(UserService.CurrentCharacterLevel.Subscribe(level => PhotonNetwork.LocalPlayer.SetLevel(level), true))
                .Add(UserService.HumanHumanKillCount.Subscribe(value => PhotonNetwork.LocalPlayer.SetHumanHumanKillCount(value), true))
                .Add(UserService.HasPremium.Subscribe(hasPremium => PhotonNetwork.LocalPlayer.SetPremium(hasPremium), true))
                .Add(UserService.HasMonsterCoupon.Subscribe(UpdateMonsterCoupon, true)) 
                .Add(UserService.ColoredDisplayName.Subscribe(value => PhotonNetwork.LocalPlayer.NickName = value, false))
                .Add(EventBus.Subscribe<BotEnteredRoom>(e => AppendBotCell(e.botId)))
                .Add(EventBus.Subscribe<PlayerEnteredRoom>(e => AppendPlayerCell(e.player)))
                .Add(EventBus.Subscribe<PlayerLeftRoom>(e => RemovePlayerCell(e.player)))
                .Add(EventBus.Subscribe<PlayerStatusChanged>(e => UpdateStatus(e.player)))
                .Add(EventBus.Subscribe<CharacterKicked>(e => OnCharacterKicked(e.character)))
                .Add(EventBus.Subscribe<LocalPlayerBanned>(() => OnLocalPlayerKicked()))
                .Add(EventBus.Subscribe<ShopMenuEnabled>(e =>
                {
                    // The canvas is toggled before UpdateBannerVisible because that method also
                    // checks canvas.enabled. When the shop closes, the canvas must be back on for
                    // the banner to reappear.
                    backgroundTeamMenu.SetActive(!e.enabled);
                    canvas.enabled = !e.enabled;
                    UpdateBannerVisible(!e.enabled);
                }))
                .Add(EventBus.Subscribe<SettingsMenuEnabled>(e =>
                {
                    // Overlay menus only hide the banner while they are open and do not touch the
                    // canvas.
                    UpdateBannerVisible(!e.enabled);
                }))
                .Add(EventBus.Subscribe<CoinShopMenuEnabled>(e =>
                {
                    UpdateBannerVisible(!e.enabled);
                }))
                .Add(EventBus.Subscribe<UpgradeMenuEnabled>(e =>
                {
                    UpdateBannerVisible(!e.enabled);
                }))
                .Add(EventBus.Subscribe<SpecialOfferMenuEnabled>(e =>
                {
                    UpdateBannerVisible(!e.enabled);
                }))
                .Add(OfferManager.Offers.Subscribe(offerButton.SetOffers, true))
                .Add(offerButton.OnClick(() =>
                {
                    router.Push("/offers");
                }))
                .Add(EventBus.Subscribe<InvitationAccepted>(e => OnInvitationAccepted(e.invitation)))
                .Add(monsterCouponButton.onClick.Subscribe(ShowMonsterCouponPopUp))
                ;
            
            // Every lobby entry starts not ready, which also shows the ready button and hides
            // cancel.
            SetStatus(PlayerStatus.Pending);
            // The room name is the code players share. OnInvitationAccepted compares invitation
            // room ids against this text.
            roomCodeText.text = PhotonNetwork.CurrentRoom != null ? PhotonNetwork.CurrentRoom.Name : "";

            // These are not awaited and finish on later frames while the lobby is already usable.
            CheckPreferredRegion();
            InitFriends();

            ShowFastFirstExperience();
        }

        private void ShowFastFirstExperience()
        {
            // Gated by remote config. With the flag off, nothing is shown or recorded.
            if (!RemoteConfigManager.CurrentConfig.fastFirstExperience)
            {
                return;
            }
            
            // The overlay appears only on first launch, for a new character, while the training
            // key is still unrecorded. Its button marks the player ready exactly once.
            if (SettingsManager.IsFirstLaunch && !SettingsManager.IsTrainingCompleted("promo_first_experience2") && GameManager.Instance.IsNewCharacter)
            {
                firstOpenTraining.SetActive(true);
                subscriptions.Add(firstOpenReadyButton.onClick.SubscribeOnce(() =>
                {
                    SetStatus(PlayerStatus.Ready);
                    firstOpenTraining.SetActive(false);
                    SettingsManager.SetTrainingCompleted("promo_first_experience2");
                }));
            }
            
            // The key is recorded here whenever it was missing, even while the overlay is still
            // open. Any later lobby open therefore skips the overlay.
            if (!SettingsManager.IsTrainingCompleted("promo_first_experience2"))
            {
                SettingsManager.SetTrainingCompleted("promo_first_experience2");
            }
        }

        private async void OnMonsterCouponTimerExpired()
        {
            // Runs when the countdown started in UpdateMonsterCoupon ends. The one-second wait
            // puts the inventory reload just after the expiration moment.
            await Task.Delay(1000);
            await UserService.UpdateInventory();
        }

        private void UpdateBannerVisible(bool isVisible)
        {
            // The banner shows only when it is requested and the lobby canvas is on. For example,
            // UpdateBannerVisible(true) after the report alert closes still hides it if the shop
            // has disabled the canvas.
            if (isVisible && canvas.enabled)
            {
                AdsManager.ShowBanner(Ads.BannerPosition.BottomCenter);
            }
            else
            {
                AdsManager.HideBanner();
            }
        }

        private async void CheckPreferredRegion()
        {
            // The one-second delay lets the lobby appear before the alert. An empty CloudRegion
            // skips the comparison with the saved region.
            await Task.Delay(1000);
            if (!string.IsNullOrEmpty(PhotonNetwork.CloudRegion) &&
                PhotonNetwork.CloudRegion != SettingsManager.Region)
            {
                await Alert.Show(Strings.regionNotPreferred);
            }
        }

        private async Task ShowMonsterCouponPopUp()
        {
            var items = await UserService.GameItems.GetValue();
            // Matches the coupon catalog entry that has no inventory item, one the user does not
            // own. SingleOrDefault throws if more than one such entry exists.
            var coupon = items.SingleOrDefault(x => x.info == monsterCouponInfo && x.inventoryItem == null);
            bool confirmMonsterCoupon = coupon != null;

            if (confirmMonsterCoupon)
            {
                // The popup decides whether to go ahead and is handed shopMenu.ConfirmPurchase for
                // the purchase confirmation step.
                confirmMonsterCoupon = await SceneSingleton<MonsterCouponConfirmation>.Instance.Confirm(shopMenu.ConfirmPurchase, coupon);
            }
            
            if (confirmMonsterCoupon)
            {
                PurchaseItem(coupon);
            }
        }

        private async void InitFriends()
        {
            try
            {
                // Loads the current list first, then subscribes to changes. On failure the error
                // is logged and friendInfos keeps its previous value, so cells show no friend
                // marks.
                friendInfos = await FriendsManager.FriendInfos.GetValue();
                OnFriendInfosUpdated(friendInfos);
                subscriptions.Add(FriendsManager.FriendInfos.Subscribe(OnFriendInfosUpdated));
            }
            catch(Exception e)
            {
                logger.Error(e);   
            }
        }

        private void SetFieldOfView()
        {
            // The vertical FOV shrinks as the screen widens. 1920x1080 gives an aspect of 1.78 and
            // about 36.6 degrees; 1080x1920 gives 0.5625 and about 115.6 degrees.
            var aspect = (float)Screen.width / Screen.height;
            var fov = 65f / aspect;
            mainCamera.fieldOfView = fov;
        }

        private async void UpdateMonsterCoupon(bool coupon)
        {
            // Coupons apply only in the default game mode. In any other mode, or with no room,
            // both coupon widgets are hidden.
            if (PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.GetMode() == GameMode.Default)
            {
                // Publishes ownership to the room. The buy button shows while the coupon is not
                // owned, and the active badge shows while it is.
                PhotonNetwork.LocalPlayer.SetMonsterCoupon(coupon);
                monsterCouponButton.gameObject.SetActive(!coupon);
                monsterCouponActive.SetActive(coupon);
                // Stopped first so an old countdown never keeps running after the coupon state
                // flips.
                monsterCouponTimer.StopTimer();

                if (coupon)
                {
                    var items = await UserService.GameItems.GetValue();
                    // The owned copy is the entry with an inventory item, and its Expiration
                    // drives the countdown. A coupon expiring 30 minutes from now starts a
                    // 30-minute timer.
                    var item = items.SingleOrDefault(x => x.info == monsterCouponInfo && x.inventoryItem != null);
                    if (item != null && item.inventoryItem.Expiration.HasValue)
                    {
                        var timeLeft = item.inventoryItem.Expiration.Value - DateTime.UtcNow;
                        monsterCouponTimer.StartTimer(timeLeft, TimerFormat.ChestTimer);
                    }
                }
            }
            else
            {
                monsterCouponButton.gameObject.SetActive(false);
                monsterCouponActive.SetActive(false);
            }
        }
        
        private void BindPlayerCells()
        {
            // Cells are reset and hooked before any player is added, so the handler sees every
            // character added afterwards.
            foreach (var cell in playerCells)
            {
                cell.Init();
                cell.onCharacterAdded += OnCharacterAdded;
            }
            
            // The local player is appended first, so it takes the first free cell ahead of the
            // others.
            AppendPlayerCell(PhotonNetwork.LocalPlayer);
            
            foreach(var otherPlayer in PhotonNetworkExtension.ActivePlayersOthers)
            {
                AppendPlayerCell(otherPlayer);
            }
        }

        private void OnCharacterAdded(Player player)
        {
            // Only the local character's arrival ends the loading screen and starts the
            // bot-spawning loop. Other players' characters need nothing here.
            if (player.IsLocal)
            {
                loading.Hide();
                FadeManager.FadeOut(0);
                player.SetMuted(true);
                // The first bot is due after spawnBotTime. OnBotCreationProgress reschedules the
                // timer from there.
                TimerManager.StartTimer("BotCreation", RemoteConfigManager.CurrentConfig.spawnBotTime);
            }
        }

        private void AppendPlayerCell(Player player)
        {
            // No free cell means the lobby is full. The bot with the highest Info.Id is removed
            // from the spawn manager and its cell emptied, so the real player can take it.
            var playerCell = FindPlayerCell();
            if (playerCell == null)
            {
                playerCell = FindLastBotCell();
                SpawnManager.RemoveBot(playerCell.Character);
                playerCell.RemovePlayer();
            }
            
            logger.Log("AppendPlayerCell: " + player.NickName);

            // Friend status compares PlayFab friend ids with the Photon UserId.
            var isFriend = friendInfos.Any(friend => friend.FriendPlayFabId == player.UserId);
            playerCell.AddPlayer(player, isFriend);

            UpdateNotEnoughPlayers();
        }

        private async void AppendBotCell(string botId)
        {
            // Bots take the first free cell and never evict anyone.
            var playerCell = FindPlayerCell();
            
            logger.Log("AppendPlayerCell: BOT");
            playerCell.AddBot(botId);
            
            // Waits one frame, then lets the master re-check the start conditions with the new bot
            // counted.
            await Task.Yield();
            CheckAllReady();
            
            UpdateNotEnoughPlayers();
        }

        private void RemovePlayerCell(Player player)
        {
            // Looks the cell up by UserId. Players without a cell are ignored, but the hint is
            // refreshed either way.
            var playerCell = FindPlayerCell(player.UserId);
            if (playerCell)
            {
                playerCell.RemovePlayer();
            }
            UpdateNotEnoughPlayers();
        }

        private void RemoveBotCell(SpawnedCharacter character)
        {
            // The bot is removed from the spawn manager before its cell is cleared.
            SpawnManager.RemoveBot(character);
            FindBotCell(character).RemovePlayer();
            UpdateNotEnoughPlayers();
        }

        private void UpdateStatus(Player player)
        {
            var playerCell = FindPlayerCell(player.UserId);
            // Status changes for players without a cell are ignored and do not trigger a start
            // check.
            if (playerCell == null)
            {
                return;
            }
            playerCell.UpdateStatus();
            CheckAllReady();
        }

        private void OnFriendInfosUpdated(FriendInfo[] friends)
        {
            friendInfos = friends;

            foreach (var cell in playerCells)
            {
                var player = cell.Player;
                // The local player's own cell is never marked as a friend.
                if (player != null && !player.IsLocal)
                {
                    var isFriend = friends.Any(friend => friend.FriendPlayFabId == player.UserId);
                    cell.SetFriend(isFriend);
                }
            }
        }

        private PlayerCell FindPlayerCell(string playerId = null)
        {
            // With the default null argument this returns the first cell with no PlayerId, the
            // first free slot. With an id it returns that player's cell, or null.
            return playerCells.FirstOrDefault(cell => cell.PlayerId == playerId);
        }

        private PlayerCell FindLastBotCell()
        {
            // Among cells holding bots, the one with the highest Info.Id wins. For example, bots
            // with ids 2, 5 and 3 yield the cell holding 5.
            return playerCells
                .Where(cell => cell.Character?.IsBot == true)
                .OrderBy(cell => cell.Character.Info.Id)
                .LastOrDefault();
        }
        
        private PlayerCell FindBotCell(SpawnedCharacter character)
        {
            return playerCells
                .FirstOrDefault(cell => cell.Character == character);
        }
        
        private async Task OnBackButtonClick()
        {
            // Leaves only after the user confirms. Escape also routes here.
            if (await leaveConfirmation.Confirm())
            {
                await LeaveRoom();
            }
        }

        private async Task LeaveRoom(bool isKicked = false, bool goToCharacterMenu = true)
        {
            // When kicked while the shop is open, skin availability is rechecked behind a loading
            // indicator. The finally block still fades and hides the indicator if the check
            // throws.
            if (isKicked && shopMenu.gameObject.activeSelf)
            {
                LoadingIndicator.Instance.Show();
                try
                {
                    await SkinManager.Instance.CheckAvailableSkins();
                }
                finally
                {
                    await FadeManager.FadeIn();
                    LoadingIndicator.Instance.Hide();
                }
            }
            else
            {
                await FadeManager.FadeIn();
            }

            // The Photon leave is skipped when the client is no longer in a room.
            if (PhotonNetwork.InRoom)
            {
                await MatchmakingController.Instance.LeaveRoom();
            }

            // The lobby scene is unloaded in every case. Only when goToCharacterMenu is true does
            // it hide the banner and reset routing; the invitation flow passes false.
            await LevelManager.RemoveSceneAsync(selectedMap.teamMenuScene);
            if (goToCharacterMenu)
            {
                AdsManager.HideBanner();
                router.Clear("/character");
            }
        }

        private async void OnInvitationAccepted(Invitation invitation)
        {
            // Cleared before any await.
            InvitationManager.AcceptedInvitation = null;

            // An invitation to the room already joined is ignored. roomCodeText holds the current
            // room name, set in OnEnable.
            if (roomCodeText.text == invitation.roomId)
            {
                return;
            }
            
            await LeaveRoom(false, false);

            // Disconnects fully because the invitation's region is applied before reconnecting.
            // The loop polls once per frame until Photon reports it is disconnected.
            PhotonNetwork.Disconnect();
            if (shopMenu.gameObject.activeSelf)
            {
                await SkinManager.Instance.CheckAvailableSkins();
                router.ClearNoFade();
            }
            while (PhotonNetwork.IsConnected)
            {
                await Task.Yield();
            }

            // An ad placement runs between leaving and rejoining.
            await AdsManager.ShowAd(0, "InvitationTeamMenu");

            // The saved region is overridden only for the connect and join, and restored in
            // finally on success or failure.
            var playerRegion = SettingsManager.Region;
            try
            {
                SettingsManager.Region = invitation.region;
                await MatchmakingController.Instance.ConnectToPhoton();
                await MatchmakingController.Instance.JoinRoom(invitation.roomId);
                // On success the team menu is reopened without fade for the new room. Errors
                // return to the character menu, with a localized message when one is available.
                router.Clear("/team", Router.GetOptionsArguments(NavigationOptions.NoFade));
                EventBus.Dispatch(new UserEvent("room_entrance", "accept_invitation_team"));
            }
            catch (LocalizedException exc)
            {
                logger.Error(exc);
                router.Clear("/character");
                await Alert.Show(exc.LocalizedMessage);
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                router.Clear("/character");
                await Alert.Show(Strings.unknownError);
            }
            finally
            {
                SettingsManager.Region = playerRegion;
            }
        }

        private async void OnCharacterKicked(SpawnedCharacter character)
        {
            if (character.IsLocalPlayer)
            {
                // A local kick leaves the room and a kicked bot frees its cell. Any other kick
                // re-runs the master's start check, since the character count changed.
                await OnLocalPlayerKicked();
            }
            else if (character.IsBot)
            {
                RemoveBotCell(character);
            }
            else
            {
                CheckAllReady();
            }
        }

        private Task OnLocalPlayerKicked()
        {
            return LeaveRoom(true);
        }

        private async Task MakeRoomPublic()
        {
            // Only the master sees this button while the room is hidden (see Update). There is no
            // path here to hide the room again.
            if (await Confirmation.Confirm(Strings.makeRoomPublicConfirmationTitle, Strings.makeRoomPublicConfirmationDescription))
            {
                PhotonNetwork.CurrentRoom.IsVisible = true;
            }
        }

        private void Update()
        {
            // Polled every frame so the button follows master-client changes and room visibility
            // without events.
            publicRoomButton.gameObject.SetActive(PhotonNetwork.IsMasterClient && !PhotonNetwork.CurrentRoom.IsVisible);
        }

        private void SetStatus(PlayerStatus value)
        {
            // The status is stored in Photon properties. Only one of the ready and cancel buttons
            // is visible at a time.
            PhotonNetwork.LocalPlayer.SetStatus(value);
            readyButton.gameObject.SetActive(value == PlayerStatus.Pending);
            cancelButton.gameObject.SetActive(value == PlayerStatus.Ready);
        }

        private void CheckAllReady()
        {
            // Only the master client decides when to start, so the start logic runs on one client
            // per room.
            if (!PhotonNetwork.IsMasterClient)
            {
                return;
            }
            
            var players = PhotonNetworkExtension.ActivePlayers;
            var activePlayersCount = players.Length;
            var botsCount = SpawnManager.GetBots().Count;
            var charactersCount = activePlayersCount + botsCount;
            var minPlayerCount = Configuration.minPlayerCount;
            var minCharacterCount = Configuration.minCharacterCount;
            var maxCharacterCount = Configuration.maxCharacterCount;
            // Bots count as both ready and loaded.
            var readyPlayersCount = players.Count(x => x.GetStatus() == PlayerStatus.Ready) + botsCount;
            var loadedPlayersCount = players.Count(x => x.IsMenuLoaded()) + botsCount;
            
            var isAllReady = readyPlayersCount == charactersCount;
            var isAllLoaded = loadedPlayersCount == charactersCount;
            // Classic mode uses the local config start time; other modes use the remote deathmatch
            // value.
            var startMatchTime = IsClassicMode()
                ? Configuration.startMatchTime
                : (ObscuredInt)RemoteConfigManager.CurrentConfig.startDeathmatchTime;
            
            // Example with minCharacterCount 4 and maxCharacterCount 10. Three ready players plus
            // 1 bot make 4 of 4 ready and start at once. Ten loaded characters with some not ready
            // start the countdown. Five of 6 players ready plus 1 bot give 6 ready of 7, which
            // also starts it if minPlayerCount is met and everyone is loaded.
            if (charactersCount >= minCharacterCount && isAllReady)
            {
                // all chars are ready
                GameManager.Instance.StartMatch();
            }
            else if (charactersCount == maxCharacterCount && isAllLoaded)
            {
                // we have max chars
                TimerManager.StartTimer("StartMatch", startMatchTime);
            }
            else if (readyPlayersCount >= minCharacterCount
                     && charactersCount - readyPlayersCount == 1
                     && activePlayersCount >= minPlayerCount // we have at least one real player
                     && isAllLoaded)
            {
                // we have at least one not ready bot
                TimerManager.StartTimer("StartMatch", startMatchTime);
            }
        }

        private void OnStartMatchProgress(int timer)
        {
            // Runs on every client each tick so all players see the countdown; only the master
            // acts on it.
            startMatchTimer.SetTime(timer);
            startMatchTimer.SetActive(timer > 0);

            if (PhotonNetwork.IsMasterClient)
            {
                // From 3 seconds left the room is closed to new joins. At zero the match starts if
                // enough characters remain; otherwise the room reopens and the lobby keeps
                // waiting.
                if (timer <= 3)
                {
                    PhotonNetwork.CurrentRoom.IsOpen = false;
                }

                if (timer <= 0)
                {
                    if (PhotonNetworkExtension.ActivePlayers.Length + SpawnManager.BotCount >= Configuration.minCharacterCount)
                    {
                        GameManager.Instance.StartMatch();
                    }
                    else
                    {
                        PhotonNetwork.CurrentRoom.IsOpen = true;
                    }
                }
            }
        }

        private async void OnBotCreationProgress(int timer)
        {
            // Only the tick that reaches zero spawns a bot.
            if (timer > 0)
            {
                return;
            }
            
            try
            {
                // Spawn failures are logged, and the loop still reschedules itself below.
                await SpawnManager.CreateBot();
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            var maxTime = IsClassicMode()
                ? RemoteConfigManager.CurrentConfig.spawnBotTime
                : RemoteConfigManager.CurrentConfig.spawnBotDeathmatchTime;
            var time = maxTime + 3;
            // The next spawn delay comes from Random.Range(maxTime, maxTime + 3). For example, a
            // spawnBotTime of 10 in classic mode gives a delay from 10 up to 13.
            var nextTimer = Random.Range(maxTime, time);
            TimerManager.StartTimer("BotCreation", nextTimer);
        }

        private void UpdateNotEnoughPlayers()
        {
            var botsCount = SpawnManager.BotCount;
            // The hint shows while players plus bots are below minCharacterCount. For example, 2
            // players and 1 bot with a minimum of 4 keep it visible.
            var notEnoughPlayers = PhotonNetworkExtension.ActivePlayers.Length + botsCount < Configuration.minCharacterCount;
            notEnoughPlayersButton.gameObject.SetActive(notEnoughPlayers);
        }

        private async void CopyRoomCode()
        {
            // Copies the room name, the same code shown in roomCodeText.
            GUIUtility.systemCopyBuffer = PhotonNetwork.CurrentRoom.Name;
            
            EventBus.Dispatch(new UserEvent("copy_room_code"));
            await Notification.Show(Strings.teamCodeCopied, 2);
        }
        
        private async void ReportClicked()
        {
            // The banner is hidden while the report alert is open and requested again after it
            // closes.
            UpdateBannerVisible(false);
            await reportAlert.Show();
            UpdateBannerVisible(true);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            // Unhooking mirrors the += in BindPlayerCells, so a later enable does not register the
            // handler twice.
            foreach (var cell in playerCells)
            {
                cell.Clear();
                cell.onCharacterAdded -= OnCharacterAdded;
            }

            // Each teardown step checks its reference with Unity's bool conversion, which is false
            // for destroyed objects, so destroyed objects are skipped.
            if (backgroundTeamMenu)
            {
                backgroundTeamMenu.SetActive(false);
            }
            if (mainCamera)
            {
                mainCamera.fieldOfView = defaultFieldOfView;
            }
            if (LevelManager)
            {
                // Not awaited; the lobby scene is removed in the background.
                LevelManager.RemoveSceneAsync(selectedMap.teamMenuScene);
            }
            if (loading)
            {
                loading.Hide();
            }
            // Open dialogs are dismissed when the lobby goes away.
            if (leaveConfirmation)
            {
                leaveConfirmation.Cancel();
            }
            if (reportAlert)
            {
                reportAlert.Canceled();
            }
            if (startMatchTimer)
            {
                startMatchTimer.Hide();
            }
            // Both named timers are stopped so their ticks no longer reach this menu's handlers
            // after it closes.
            if (TimerManager.HasInstance)
            {
                TimerManager.StopTimer("StartMatch");
            }
            if (TimerManager.HasInstance)
            {
                TimerManager.StopTimer("BotCreation");
            }
            if (musicSource)
            {
                musicSource.mute = false;
            }
            if (monsterCouponTimer)
            {
                monsterCouponTimer.StopTimer();
                monsterCouponTimer.onTimerExpired.RemoveListener(OnMonsterCouponTimerExpired);
            }
        }

        /// <summary>
        /// The default mode counts as classic. With no room this is false, so the non-classic
        /// timings apply.
        /// </summary>
        private bool IsClassicMode()
        {
            return PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.GetMode() == GameMode.Default;
        }
    }
}
