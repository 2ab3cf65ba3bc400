/*
 * Drives the main character screen: it wires buttons and live user data to the UI, then decides
 * which one-time hint overlay, alert or offer appears when the screen opens. OnEnable first drops
 * any Photon connection, loads the menu scene and registers every handler in the inherited
 * subscriptions list, then bumps the open counter and branches. A pending accepted invitation goes
 * straight to joining that room; otherwise ShowPopUps works through a fixed chain: kick alert,
 * fast first experience, season and promo hints, an interstitial ad, and finally a special or ad
 * offer. Both the play button and the invitation path connect to Photon, join a room, fade and
 * clear the router to "/team", and on any error disconnect and show an alert. OnDisable undoes the
 * scene load, hides the hint overlays and cancels the open region and language alerts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Ads;
using ElteVan.Mimicry.Ads.Events;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Seasons.Events;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.FadeScreen;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Menus.SpecialOffers;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.Friends;
using ElteVan.Mimicry.User.Invitations;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.User.Settings.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Async;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using ElteVan.Mimicry.Utility.Notifications;
using JetBrains.Annotations;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Task = System.Threading.Tasks.Task;

namespace ElteVan.Mimicry.UI.Menus
{
    /// <summary>
    /// Main menu screen routed by the base menu; its handlers and popups share the counters on
    /// GameManager and the training flags in SettingsManager.
    /// </summary>
    public class CharacterMenu : Routing.BaseMenu
    {
        /// <summary>
        /// Header labels; the name label is refreshed every frame from the Photon nickname in
        /// Update.
        /// </summary>
        [SerializeField] private TMP_Text playerNameText;
        [SerializeField] private TMP_Text playerLevelText;
        [SerializeField] private TMP_Text playerXpText;
        /// <summary>
        /// XP bar filled by UpdateCurrentCharacterLevel relative to the current level's jeton
        /// threshold.
        /// </summary>
        [SerializeField] private Slider   sliderXp;

        [SerializeField] private Image flagImage;
        [SerializeField] private Image premiumImage;

        /// <summary>
        /// Navigation buttons; each is bound to a router path or an alert in OnEnable.
        /// </summary>
        [SerializeField] private Button friendListButton;
        [SerializeField] private Button inviteFriendButton;
        [SerializeField] private Button leaderboardButton;
        [SerializeField] private Button settingsButton;
        [SerializeField] private Button upgradeButton;
        [SerializeField] private Button clothButton;
        [SerializeField] private Button monsterSettingsButton;
        [SerializeField] private Button rulesButton;
        [SerializeField] private Button editCharacterButton;
        [SerializeField] private Button getRewardsButton;
        [SerializeField] private Button shopButton;

        /// <summary>
        /// Hidden on enable and driven by the offer manager's Offers stream afterwards.
        /// </summary>
        [SerializeField] private SpecialOfferButton offerButton;

        /// <summary>
        /// Badge shown only while the user has at least one upgrade point.
        /// </summary>
        [SerializeField] private GameObject upgradeNotification;
        [SerializeField] private Text       upgradePointCounter;

        [SerializeField] private Button  regionSelectButton;
        [SerializeField] private Alert regionSelectAlert;

        [SerializeField] private Button  languageSelectButton;
        [SerializeField] private Alert languageSelectAlert;

        [SerializeField] private SelectMapButton selectMapButton;
        [SerializeField] private SelectModeButton selectModeButton;

        [SerializeField] private Button  playButton;
        /// <summary>
        /// Shown before play or play-with-friends when the stored age is still 0.
        /// </summary>
        [SerializeField] private Alert ageSelectAlert;

        [SerializeField] private Button  playWithFriendsButton;
        [SerializeField] private Alert playWithFriendsAlert;

        [SerializeField] private Button  rateButton;
        [SerializeField] private Alert rateUsAlert;
        [SerializeField] private RateUsGoogle rateUsGoogle;
        [SerializeField] private SurveyAlert surveyAlert;

        [SerializeField] private Button  ourGamesButton;
        [SerializeField] private Alert ourGamesAlert;

        [SerializeField] private Button         socialsButton;
        [SerializeField] private ReferrerAlert socialsAlert;

        [SerializeField] private Button steamExitButton;

        /// <summary>
        /// 3D character model shown with the menu, hidden while the shop is open and on disable.
        /// </summary>
        [SerializeField] private GameObject menuCharacter3d;

        /// <summary>
        /// One-time hint overlays; each is activated by its TryShow method and deactivated by its
        /// button handler or by HideTraining.
        /// </summary>
        [SerializeField] private GameObject                adRewardsTraining;
        [SerializeField] private Button                    trainingAdRewardsButton;

        [SerializeField] private GameObject                promoRewardsTraining;
        [SerializeField] private Button                    trainingSocialsButton;
        [SerializeField] private Button                    trainingOurGamesButton;

        [SerializeField] private NewGameHintPanel newGameTraining;

        [SerializeField] private GameObject                seasonsTraining;
        [SerializeField] private Button                    trainingSeasonsButton;

        [SerializeField] private GameObject firstOpenTraining;
        [SerializeField] private Button     firstOpenPlayButton;

        /// <summary>
        /// Parent canvas cached in Awake and switched off while the shop menu reports itself
        /// enabled.
        /// </summary>
        private Canvas               canvas;
        /// <summary>
        /// Shortcut properties that resolve the singletons on every access instead of caching them.
        /// </summary>
        private GameManager          GameManager => GameManager.Instance;
        private AdsManager           AdsManager  => GameManager.Instance.AdsManager;
        private LevelManager         LevelManager    => GameManager.Instance.LevelManager;
        private FadeManager          FadeManager     => GameManager.Instance.FadeManager;
        private SettingsManager      SettingsManager => SettingsManager.Instance;
        private InvitationManager    InvitationManager => SceneSingleton<InvitationManager>.Instance;
        private ReportManager        ReportManager   => GameManager.ReportManager;

        private SpecialOfferManager OfferManager => SceneSingleton<SpecialOfferManager>.Instance;

        private INotificationManager NotificationManager => GameManager.Instance.NotificationManager;

        private RemoteConfigManager RemoteConfigManager => SceneSingleton<RemoteConfigManager>.Instance;

        /// <summary>
        /// Ad placement the user accepted in ShowAdOffer; kept until the rewarded-ad success event
        /// consumes it.
        /// </summary>
        private AdPlacementDetails currentPlacement;

        protected override void Awake()
        {
            base.Awake();
            // Looked up once here because the shop event handler toggles this canvas many times
            // later.
            canvas = GetComponentInParent<Canvas>();
        }

        /// <summary>
        /// Last level received from the user service; starts at 1 until the subscription delivers a
        /// value and feeds CheckRateUs.
        /// </summary>
        private int currentLevel = 1;

        private void OnEnable()
        {
            // Leaving a match lands here, so an open connection is closed; the play and invitation
            // paths reconnect when needed.
            if (global::Photon.Pun.PhotonNetwork.IsConnected) global::Photon.Pun.PhotonNetwork.Disconnect();

            LevelManager.AddSceneAsync(SceneType.CharacterMenu);

            // Seed the mode button from saved settings; later changes arrive through the
            // GameModeChanged and SelectedMapChanged events.
            selectModeButton.SetGameMode(SettingsManager.GameMode);
            selectModeButton.SetMap(SettingsManager.SelectedMap);

            menuCharacter3d.SetActive(true);

            // Kept hidden until the Offers subscription below pushes the current offers into the
            // button.
            offerButton.gameObject.SetActive(false);

            // All handlers go into the inherited subscriptions list; the subscriptions passing
            // true also receive the current value at once, so the labels fill in right away.
            subscriptions
                .Add(editCharacterButton.onClick.Subscribe(() => router.Push("/edit")))
                .Add(friendListButton.onClick.Subscribe(() => router.Push("/friends")))
                .Add(inviteFriendButton.onClick.Subscribe(() => router.Push("/friends")))
                .Add(leaderboardButton.onClick.Subscribe(() => router.Push("/leaderboard")))
                .Add(settingsButton.onClick.Subscribe(() => router.Push("/settings", SettingsMenu.CreateArguments(true))))
                .Add(getRewardsButton.onClick.Subscribe(SceneSingleton<AdRewardsAlert>.Instance.Show))
                .Add(shopButton.onClick.Subscribe(() => router.Push("/shop")))
                .Add(upgradeButton.onClick.Subscribe(()  => router.Push("/upgrade")))
                .Add(clothButton.onClick.Subscribe(() => router.Push("/shop#TabCloth")))
                .Add(monsterSettingsButton.onClick.Subscribe(() => router.Push("/monster")))
                .Add(rulesButton.onClick.Subscribe(() => router.Push("/rules", RulesMenu.WithMode(SettingsManager.GameMode))))
                .Add(regionSelectButton.onClick.Subscribe(regionSelectAlert.Show))
                .Add(languageSelectButton.onClick.Subscribe(languageSelectAlert.Show))
                .Add(playWithFriendsButton.onClick.Subscribe(PlayWithFriendsClicked))
                .Add(rateButton.onClick.Subscribe(OnRateClicked))
                .Add(ourGamesButton.onClick.Subscribe(ourGamesAlert.Show))
                .Add(socialsButton.onClick.Subscribe(() => socialsAlert.Show("socials")))
                .Add(steamExitButton.onClick.Subscribe(OnExitClicked))
                .Add(SceneSingleton<EscHandler>.Instance.Subscribe(OnExitClicked))
                .Add(playButton.onClick.Subscribe(StartMatchmaking))
                .Add(UserService.CurrentCharacterLevel.Subscribe(UpdateCurrentCharacterLevel, true))
                .Add(UserService.Flag.Subscribe(UpdateCurrentFlag, true))
                .Add(selectModeButton.OnClick(() => router.Push("/select-map")))
                .Add(EventBus.Subscribe<GameModeChanged>(e => selectModeButton.SetGameMode(e.gameMode)))
                .Add(EventBus.Subscribe<SelectedMapChanged>(e => selectModeButton.SetMap(e.map)))
                .Add(EventBus.Subscribe<ShopMenuEnabled>(e =>
                {
                    // While the shop is open both the 3D character and this canvas are hidden, and
                    // they return when the shop reports disabled.
                    menuCharacter3d.SetActive(!e.enabled);
                    canvas.enabled = !e.enabled;
                }))
                .Add(OfferManager.Offers.Subscribe(offerButton.SetOffers, true))
                .Add(offerButton.OnClick(() => router.Push("/offers")))
                .Add(EventBus.Subscribe<RewardedAdSucceed>(OnRewardedAdSucceed))
                .Add(UserService.SeasonCursor.Subscribe(OnSeasonCursorChanged, true))
                .Add(EventBus.Subscribe<SeasonPrizeNotificationReceived>(() => UserService.UpdateSeasonCursor().DontWait()))
                .Add(EventBus.Subscribe<InvitationAccepted>(e => OnInvitationAccepted(e.invitation)))
                .Add(UserService.ColoredDisplayName.Subscribe(value => global::Photon.Pun.PhotonNetwork.LocalPlayer.NickName = value, true))
                .Add(UserService.HasPremium.Subscribe(UpdatePremium, true))
                .Add(UserService.AvailableUpgradePoints.Subscribe(UpdatePointCounter, true));

            // Incremented before any popup check, so the first opening of a session sees a count
            // of 1, which several checks compare against.
            ++GameManager.CharacterMenuOpenCount;

            var acceptedInvitation = InvitationManager.AcceptedInvitation;

            // An accepted invitation takes priority and skips every popup for this opening.
            if (acceptedInvitation != null)
            {
                OnInvitationAccepted(acceptedInvitation);
            }
            else
            {
                ShowPopUps();
            }

            UpdateNewItems();
        }

        /// <summary>
        /// Only on first launch: marks every new, visible game item as already selected, then tells
        /// listeners to refresh their new-item markers.
        /// </summary>
        private async void UpdateNewItems()
        {
            if (!SettingsManager.IsFirstLaunch) return;

            var gameItems = await UserService.GameItems.GetValue();
            
            // Items whose info is not both new and visible are left untouched.
            foreach(var item in gameItems.Where(x => x.info.@new && x.info.visible))
            {
                if (!SettingsManager.IsSelectedNewItem(item.info.name))
                {
                    SettingsManager.SetSelectedNewItem(item.info.name);
                }
            }
            
            EventBus.Dispatch(new NewItemsUpdated());
        }

        /// <summary>
        /// Popup chain for a plain opening; each step can end the chain so at most one hint or
        /// offer flow runs per opening.
        /// </summary>
        private async void ShowPopUps()
        {
            if (TryShowKickedAlert()) return;

            if (TryShowFastFirstExperience()) return;

            // A cursor with no season skips the seasons hint, but the promo and season-end steps
            // still run.
            var seasonCursor = await UserService.SeasonCursor.GetValue();

            bool showed = false;

            // Each awaited step is evaluated even after an earlier one returned true, because the
            // operator does not short-circuit; the promo hint therefore waits until the seasons
            // hint is dismissed.
            if (seasonCursor.season != null)
                showed |= await TryShowSeasonsTraining();

            showed |= await TryShowPromoRewardsTraining();
            showed |= await TryShowSeasonEndAlert();

            // A hint that was shown replaces the ad and offers for this opening.
            if (showed) return;

            // The indicator stays up through the ad and is hidden inside CheckAllPopUps, either
            // when an offer appears or in its finally block.
            LoadingIndicator.Show();

            // No interstitial before the user has played at least one match.
            if (GameManager.MatchesPlayedCount > 0)
            {
                await AdsManager.ShowAd(1f, "CharacterMenu");
            }

            CheckAllPopUps();
        }

        /// <summary>
        /// Shows the alert for the most recent kick once: the reason is reset to None before
        /// showing, so the next opening returns false.
        /// </summary>
        private bool TryShowKickedAlert()
        {
            switch (ReportManager.RecentKickReason)
            {
                case KickReason.None: return false;
                case KickReason.Timeout:
                    ReportManager.RecentKickReason = KickReason.None;
                    Alert.Show(Strings.userBlockedTimeout);
                    return true;
                case KickReason.Reports:
                    ReportManager.RecentKickReason = KickReason.None;
                    Alert.Show(Strings.userBlocked);
                    return true;
                // A kick reason not listed above throws instead of being silently ignored.
                default: throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Returns true only when the first-open overlay is shown; any other run with the remote
        /// flag on marks the hint complete so it can never appear later.
        /// </summary>
        private bool TryShowFastFirstExperience()
        {
            var currentConfig = RemoteConfigManager.CurrentConfig;
            if (!currentConfig.fastFirstExperience)
                return false;
            
            // All three must hold: first launch, hint not yet completed and a freshly created
            // character.
            if(SettingsManager.IsFirstLaunch &&
               !SettingsManager.IsTrainingCompleted("promo_first_experience") &&
               GameManager.IsNewCharacter)
            {
                firstOpenTraining.SetActive(true);
                // Pressing the overlay's play button starts matchmaking directly, then hides the
                // overlay and records completion.
                subscriptions.Add(firstOpenPlayButton.onClick.SubscribeOnce(() =>
                {
                    StartMatchmaking();
                    firstOpenTraining.SetActive(false);
                    SettingsManager.SetTrainingCompleted("promo_first_experience");
                }));

                return true;
            }

            // A returning player or an existing character skips the hint permanently.
            if (!SettingsManager.IsTrainingCompleted("promo_first_experience"))
                SettingsManager.SetTrainingCompleted("promo_first_experience");
            
            return false;
        }

        /// <summary>
        /// Resolves to true only after the user presses the seasons hint button, so ShowPopUps
        /// waits until then; otherwise it resolves false at once.
        /// </summary>
        private Task<bool> TryShowSeasonsTraining()
        {
            var promise = new TaskCompletionSource<bool>();

            if(!SettingsManager.IsTrainingCompleted("promo_seasons"))
            {
                // Shown on any later launch, or on the first launch only for a new character; a
                // first launch with an existing character marks the hint done without showing it.
                if(SettingsManager.IsFirstLaunch && GameManager.IsNewCharacter ||
                   !SettingsManager.IsFirstLaunch)
                {
                    seasonsTraining.SetActive(true);
                    subscriptions.Add(trainingSeasonsButton.onClick.SubscribeOnce(async () =>
                        {
                            // Opens the battle pass first and hides the overlay a second later, so
                            // the hint stays visible during the navigation.
                            router.Push("/battle-pass");
                            await Task.Delay(1000);
                            seasonsTraining.SetActive(false);
                            SettingsManager.SetTrainingCompleted("promo_seasons");
                            promise.SetResult(true);
                        })
                    );
                }
                else
                {
                    SettingsManager.SetTrainingCompleted("promo_seasons");
                    promise.SetResult(false);
                }
            }
            else
            {
                promise.SetResult(false);
            }

            return promise.Task;
        }
        
        /// <summary>
        /// Same pattern as the seasons hint, resolving true after the rewards alert closes; it is
        /// tied to the first opening of the first launch and records no completion flag.
        /// </summary>
        private Task<bool> TryShowAdRewardsTraining()
        {
            var promise = new TaskCompletionSource<bool>();

            if(SettingsManager.IsFirstLaunch &&
               GameManager.CharacterMenuOpenCount == 1)
            {
                adRewardsTraining.SetActive(true);
                subscriptions.Add(trainingAdRewardsButton.onClick.SubscribeOnce(async () =>
                    {
                        await SceneSingleton<AdRewardsAlert>.Instance.Show();
                        adRewardsTraining.SetActive(false);
                        promise.SetResult(true);
                    })
                );
            }
            else
            {
                promise.SetResult(false);
            }
            
            
            return promise.Task;
        }
        
        /// <summary>
        /// Two buttons can finish this hint, so both handlers use TrySetResult: whichever completes
        /// first sets the result, and the other call is ignored instead of throwing.
        /// </summary>
        private Task<bool> TryShowPromoRewardsTraining()
        {
            var promise = new TaskCompletionSource<bool>();

            // Only on the first launch, on the first opening of the menu, and while the
            // "promo_rewards_2" flag is unset.
            if(SettingsManager.IsFirstLaunch &&
               !SettingsManager.IsTrainingCompleted("promo_rewards_2") &&
               GameManager.CharacterMenuOpenCount == 1)
            {
                promoRewardsTraining.SetActive(true);
                subscriptions
                    .Add(trainingSocialsButton.onClick.SubscribeOnce(async () =>
                    {
                        await socialsAlert.Show("socials");
                        promoRewardsTraining.SetActive(false);
                        SettingsManager.SetTrainingCompleted("promo_rewards_2");
                        promise.TrySetResult(true);
                    }))
                    .Add(trainingOurGamesButton.onClick.SubscribeOnce(async() =>
                    {
                        await ourGamesAlert.Show();
                        promoRewardsTraining.SetActive(false);
                        SettingsManager.SetTrainingCompleted("promo_rewards_2");
                        promise.TrySetResult(true);
                    }));
            }
            else
            {
                promise.SetResult(false);
            }
            
            return promise.Task;
        }

        /// <summary>
        /// Stores the cursor's season index in settings when it differs from the saved one; it
        /// returns false on both paths, so it never stops the popup chain.
        /// </summary>
        private async Task<bool> TryShowSeasonEndAlert()
        {
            var savedSeasonIndex = SettingsManager.SeasonIndex;

            var cursor = await UserService.SeasonCursor.GetValue();

            var currentIndex = cursor.index;

            if (currentIndex == savedSeasonIndex) return false;

            SettingsManager.SeasonIndex = currentIndex;

            return false;
        }

        /// <summary>
        /// Runs for the initial cursor value and each change: records the season index, then
        /// schedules the next-season notification.
        /// </summary>
        private async void OnSeasonCursorChanged(SeasonCursor seasonCursor)
        {
            await TryShowSeasonEndAlert();
            await ScheduleNextSeasonNotification(seasonCursor);
        }

        /// <summary>
        /// Schedules a local notification for the current season's finish time, titled with the
        /// number of the following season; nothing is scheduled during an off-season or when the
        /// next cursor is off-season.
        /// </summary>
        private async Task ScheduleNextSeasonNotification(SeasonCursor seasonCursor)
        {
            if (seasonCursor.IsOffSeason()) return;

            var season = seasonCursor.season;

            if (season == null) return;

            // For example, a cursor at index 4 fetches index 5, and the notification text uses
            // that cursor's number.
            var nextCursor = await UserService.GetSeasonCursor(seasonCursor.index + 1);
            
            if (nextCursor.IsOffSeason()) return;

            var title       = string.Format(Strings.seasonStartedTitle, nextCursor.number);
            var description = Strings.seasonStartedDescription;

            NotificationManager.ScheduleNotification(
                "season",
                title,
                description,
                season.finishTime
            );
        }

        /// <summary>
        /// One-time new-game hint: needs the remote flag, an unset flag for the panel's promo key
        /// and more than one launch; it is marked complete as soon as it is shown.
        /// </summary>
        private bool TryShowNewGameTraining()
        {
            var promo = newGameTraining.Promo;

            if (RemoteConfigManager.CurrentConfig.showNewGameTraining &&
                !SettingsManager.IsTrainingCompleted(promo) &&
                SettingsManager.LaunchCount > 1)
            {
                newGameTraining.gameObject.SetActive(true);
                SettingsManager.SetTrainingCompleted(promo);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// One-time survey with the same conditions as the new-game hint, keyed by
        /// "new_game_survey".
        /// </summary>
        private bool TryShowNewGameSurvey()
        {
            if (RemoteConfigManager.CurrentConfig.showNewGameSurvey &&
                !SettingsManager.IsTrainingCompleted("new_game_survey") &&
                SettingsManager.LaunchCount > 1)
            {
                surveyAlert.Show();
                SettingsManager.SetTrainingCompleted("new_game_survey");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called from OnDisable so no hint overlay is still visible the next time the menu opens.
        /// </summary>
        private void HideTraining()
        {
            adRewardsTraining.SetActive(false);
            seasonsTraining.SetActive(false);
            promoRewardsTraining.SetActive(false);
            firstOpenTraining.SetActive(false);
        }

        /// <summary>
        /// Picks either the special offer or the ad offer for this opening; hideCount records
        /// whether the loading indicator was already hidden before showing one.
        /// </summary>
        private async void CheckAllPopUps()
        {
            var hideCount = 0;

            try
            {
                // The one-second pause comes before any offer is checked.
                await Task.Delay(1000);

                if (await CheckSpecialOffer())
                {
                    // One offer is picked at random; an empty list returns early and the finally
                    // block hides the indicator.
                    var offer = (await OfferManager.Offers.GetValue()).RandomOrDefault();

                    if (offer == null) return;
                    
                    ++hideCount;

                    LoadingIndicator.Hide();
                    await ShowSpecialOffer(offer);
                    // Set only after the offer flow finishes, which stops CheckSpecialOffer from
                    // choosing a first-launch offer again.
                    GameManager.IsSpecialOfferShown = true;
                }
                else if (CheckAdOffer())
                {
                    // Only the placement named "reward_offer_placement" is offered, and only when
                    // it names a reward.
                    var placement = (await UserService.AdPlacements.GetValue()).FirstOrDefault(placement => placement.PlacementName == "reward_offer_placement");

                    if (placement == null) return;
                    if (placement.RewardName == null) return;

                    ++hideCount;

                    LoadingIndicator.Hide();
                    await ShowAdOffer(placement);
                }
            }
            finally
            {
                // Covers every early return and exception path so the indicator shown in
                // ShowPopUps never stays up.
                if (hideCount == 0)
                {
                    LoadingIndicator.Hide();
                }
            }
        }

        /// <summary>
        /// True on the first launch once the character is past level 1 and no offer has been shown
        /// yet, or on any later launch at the first menu opening.
        /// </summary>
        private async Task<bool> CheckSpecialOffer()
        {
            var launchCount         = SettingsManager.LaunchCount;
            var characterMenuOpenCount = GameManager.CharacterMenuOpenCount;
            var isSpecialOfferShown = GameManager.IsSpecialOfferShown;
            var characterLevel      = await UserService.CurrentCharacterLevel.GetValue();

            // Example: launch 1, level 3, no offer yet gives true; launch 3 at the second opening
            // gives false, and CheckAdOffer then picks the ad offer.
            return launchCount == 1 && characterLevel > 1 && !isSpecialOfferShown
                || launchCount > 1 && characterMenuOpenCount == 1;
        }

        /// <summary>
        /// Returns true once for the highest threshold reached; with currentLevel 7, 10 is skipped,
        /// 5 matches and is recorded, and a later call returns false because 5 is already stored.
        /// </summary>
        private bool CheckRateUs()
        {
            if (!SettingsManager.RateUsActive) return false;
        
            // Checked from highest to lowest, so only the highest reached threshold is considered
            // and lower ones are never recorded afterwards.
            var levels = new[] { 10, 5, 1 };

            foreach (var rateUsLevel in levels)
            {
                if (currentLevel >= rateUsLevel)
                {
                    if (SettingsManager.RateUsLevels.Contains(rateUsLevel))
                        return false;
                    
                    SettingsManager.AddRateUsLevel(rateUsLevel);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Accepting an item with no inventory entry buys it; accepting one that has an inventory
        /// entry consumes it under the loading indicator; declining opens the offers screen.
        /// </summary>
        private async Task ShowSpecialOffer(SpecialOffer offer)
        {
            try
            {
                var confirmation = SceneSingleton<SpecialOfferConfirmation>.Instance;
                var confirmed    = await confirmation.Confirm(offer);
                if (confirmed)
                {
                    if (offer.item.inventoryItem == null)
                    {
                        PurchaseItem(offer.item);
                        return;
                    }

                    UsingLoading(() => UserService.ConsumeItem(offer.item));
                    return;
                }

                router.Push("/offers");
            }
            catch(OperationCanceledException) {}
        }

        /// <summary>
        /// The ad offer is only considered from the second opening of the menu in a session.
        /// </summary>
        private bool CheckAdOffer() => GameManager.CharacterMenuOpenCount > 1;

        /// <summary>
        /// Reports that the offer was shown, then on acceptance remembers the placement before
        /// starting the rewarded ad so the success handler knows what to reward.
        /// </summary>
        private async Task ShowAdOffer(AdPlacementDetails placement)
        {
            try
            {
                EventBus.Dispatch(new UserEvent("ad_offer_shown"));
                var confirmation = SceneSingleton<SpecialOfferConfirmation>.Instance;
                var confirmed = await confirmation.Confirm(placement);

                if (confirmed)
                {
                    currentPlacement = placement;
                    AdsManager.ShowRewardedAd(placement);
                }
            }
            catch (OperationCanceledException){}
        }
        
        #region Rate Us

        [UsedImplicitly]
        private void OnRateClicked()
        {
        }

        #endregion

        #region Play

        private async void StartMatchmaking()
        {
            try
            {
                // An age of 0 makes the user pick an age before matchmaking continues.
                if (SettingsManager.Age == 0)
                {
                    await ageSelectAlert.Show();
                }
                
                LoadingIndicator.Show();
                await AdsManager.ShowAd(0f, "PlayButton");
                
                // OnEnable disconnects, so this connect normally runs on each press.
                if (!global::Photon.Pun.PhotonNetwork.IsConnected)
                {
                    await SceneSingleton<MatchmakingController>.Instance.ConnectToPhoton();
                }

                // Friends are refreshed before joining so the room lookup uses the current friend
                // list.
                await SceneSingleton<FriendsManager>.Instance.UpdatePhotonFriends();
                await SceneSingleton<MatchmakingController>.Instance.JoinOrCreateRandomRoom();

                // The screen fades before the router is cleared to the team screen, so that
                // navigation requests no fade of its own.
                await FadeManager.FadeIn(0);

                LoadingIndicator.Hide();
                router.Clear("/team", Router.GetOptionsArguments(NavigationOptions.NoFade));

                EventBus.Dispatch(new UserEvent("room_entrance", value: "play_button"));
            }
            catch (LocalizedException e)
            {
                logger.Error(e);
                LoadingIndicator.Hide();

                if (global::Photon.Pun.PhotonNetwork.IsConnected)
                    global::Photon.Pun.PhotonNetwork.Disconnect();

                await SceneSingleton<DefaultAlert>.Instance.Show(e.LocalizedMessage);
            }
            catch (Exception e)
            {
                logger.Error(e);
                LoadingIndicator.Hide();

                if (global::Photon.Pun.PhotonNetwork.IsConnected)
                    global::Photon.Pun.PhotonNetwork.Disconnect();

                await SceneSingleton<DefaultAlert>.Instance.Show(Strings.connectionError);
            }
        }

        #endregion

        #region PlayWithFriends

        /// <summary>
        /// After the optional age prompt the friends alert is opened without waiting for it to
        /// close.
        /// </summary>
        private async void PlayWithFriendsClicked()
        {
            if (SettingsManager.Age == 0)
            {
                await ageSelectAlert.Show();
            }
            
            playWithFriendsAlert.Show().DontWait();

        }

        #endregion

        #region Invitation

        /// <summary>
        /// Joins the room from an invitation using the invitation's region for the connection; the
        /// player's own region is saved first and restored in finally, whether the join succeeds or
        /// fails.
        /// </summary>
        private async void OnInvitationAccepted(Invitation invitation)
        {
            var playerRegion = SettingsManager.Region;

            try
            {
                // Cleared first so a later enable of this menu does not try the same invitation
                // again.
                InvitationManager.AcceptedInvitation = null;

                LoadingIndicator.Show();
                await AdsManager.ShowAd(0f, "InvitationCharacterMenu");

                SettingsManager.Region = invitation.region;

                var skinManager = SceneSingleton<SkinManager>.Instance;
                // The current skin is loaded before connecting, presumably so the joined room sees
                // the right appearance.
                skinManager.CurrentSkin = await UserService.GetCurrentSkin();

                if (!global::Photon.Pun.PhotonNetwork.IsConnected)
                {
                    await SceneSingleton<MatchmakingController>.Instance.ConnectToPhoton();
                }

                await SceneSingleton<FriendsManager>.Instance.UpdatePhotonFriends();
                await SceneSingleton<MatchmakingController>.Instance.JoinRoom(invitation.roomId);

                await FadeManager.FadeIn(0);
                LoadingIndicator.Hide();
                router.Clear("/team", Router.GetOptionsArguments(NavigationOptions.NoFade));

                EventBus.Dispatch(new UserEvent("room_entrance", value: "accept_invitation"));
            }
            catch (LocalizedException e)
            {
                logger.Error(e);
                LoadingIndicator.Hide();

                if (global::Photon.Pun.PhotonNetwork.IsConnected)
                    global::Photon.Pun.PhotonNetwork.Disconnect();

                await SceneSingleton<DefaultAlert>.Instance.Show(e.LocalizedMessage);
            }
            catch (Exception e)
            {
                logger.Error(e);
                LoadingIndicator.Hide();

                if (global::Photon.Pun.PhotonNetwork.IsConnected)
                    global::Photon.Pun.PhotonNetwork.Disconnect();

                await SceneSingleton<DefaultAlert>.Instance.Show(Strings.connectionError);
            }
            finally
            {
                SettingsManager.Region = playerRegion;
            }
        }

        #endregion

        #region Summary

        /// <summary>
        /// Copies the Photon nickname every frame; the ColoredDisplayName subscription in OnEnable
        /// keeps that nickname in sync.
        /// </summary>
        private void Update()
        {
            playerNameText.text = global::Photon.Pun.PhotonNetwork.LocalPlayer.NickName;
        }

        /// <summary>
        /// Fills the XP bar between the current level's jeton threshold and the next one.
        /// </summary>
        private async void UpdateCurrentCharacterLevel(int level)
        {
            currentLevel = level;
            playerLevelText.text = level.ToString();

            var levels = await UserService.Levels.GetValue();
            var jetons = await UserService.Jetons.GetValue();

            // With levels (1,0), (2,100), (3,250), level 2 and 180 jetons: max is 250, min is 100,
            // so the bar shows 80/150; Last throws if no entry matches.
            int maxValue = levels.Last(x => x.level <= level + 1).jeton;
            int minValue = levels.Last(x => x.level <= level).jeton;

            sliderXp.maxValue    = maxValue - minValue;
            sliderXp.value       = jetons - minValue;
            playerXpText.text    = $"{sliderXp.value}/{sliderXp.maxValue}";
        }

        private void UpdateCurrentFlag(string flag)
        {
            // The sprite comes from the flags manager's GetOrDefault lookup for the given flag.
            var sprite = GameManager.Instance.FlagsManager.GetOrDefault(flag);
            flagImage.sprite = sprite;
        }

        private void UpdatePremium(bool hasPremium)
        {
            premiumImage.enabled = hasPremium;
        }

        private void UpdatePointCounter(int upgradePoints)
        {
            upgradeNotification.SetActive(upgradePoints > 0);
            upgradePointCounter.text = upgradePoints.ToString();
        }
        #endregion

        /// <summary>
        /// Rewards the placement accepted in ShowAdOffer; it is cleared before the async work, so a
        /// repeated success event finds null and returns.
        /// </summary>
        private void OnRewardedAdSucceed()
        {
            if (currentPlacement == null) return;

            var placement = currentPlacement;
            currentPlacement = null;

            UsingLoading(async () =>
            {
                await UserService.RewardAdActivity(placement);
                // Rewards are consumed on the server after the activity is recorded, and the
                // returned amount is broadcast before the local rewards are refreshed.
                var amount = await PlayFabFunctions.ConsumeAdRewards();

                EventBus.Dispatch(new ExpandedRewardsRewarded(amount));
                await UserService.UpdateRewards();
            });
        }

        /// <summary>
        /// Bound to both the exit button and the Esc handler; the application quits only after the
        /// user confirms.
        /// </summary>
        private async Task OnExitClicked()
        {
            var exitConfirmed = await Confirmation.Confirm(Strings.exitConfirmationTitle, Strings.exitConfirmationDescription);

            if (!exitConfirmed)
                return;
            
            Application.Quit();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // This Unity check skips the model and the scene unload when the model object is
            // already destroyed.
            if (menuCharacter3d)
            {
                menuCharacter3d.SetActive(false);
                LevelManager.RemoveSceneAsync(SceneType.CharacterMenu);
            }

            HideTraining();

            // Open region and language alerts are cancelled so none stays pending after the menu
            // closes.
            if (regionSelectAlert)
            {
                regionSelectAlert.Canceled();
            }

            if (languageSelectAlert)
            {
                languageSelectAlert.Canceled();
            }
        }
    }
}
