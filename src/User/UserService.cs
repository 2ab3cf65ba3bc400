/*
 * Runs the player's PlayFab session from one static entry point. It logs in by stored custom ID,
 * guest ID or email, links Steam, authenticates Photon and keeps the identity in PlayerPrefs.
 * Remote title and player data sit in observable caches built from loader delegates, and several
 * public observables are derived from them with Map or MediatorObservable. Login resets the
 * player-specific caches and then seeds some from the login payload or a bulk preload call.
 * Purchases are routed by currency and platform to virtual-currency, Steam, custom or Unity
 * billing paths, and a completed purchase invalidates the caches it touched. Reward, chest, skill
 * and profile methods call a cloud function and then invalidate the matching caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Ads;
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Character.Upgrade;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Seasons.Chests;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Seasons.Tasks;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Shop.Events;
using ElteVan.Mimicry.UI;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.User.PlayFab.Events;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Async;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Purchasing;
using ElteVan.Mimicry.User.CustomPurchases;
using ElteVan.Mimicry.User.PaymentProvider;
using ElteVan.Mimicry.User.Steam;
using ElteVan.Mimicry.User.RuStore;
using ElteVan.Mimicry.User.UpgradingSkills;
using PlayFab.SharedModels;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.User
{
    using ElteVan.Mimicry.User.PlayFab;
    using ElteVan.Mimicry.Utility.Observables;

    public static class UserService
    {
        /// <summary>
        /// Passed as the second argument of LoginWithCustomID. LoginGuest uses this value and
        /// LoginToken uses LoginOrThrow below.
        /// </summary>
        private const bool LoginOrCreate = true;

        private const bool LoginOrThrow = false;

        /// <summary>
        /// PlayerPrefs keys for the persisted identity. ClearRememberMe deletes the token,
        /// auth-type and guest keys but leaves PlayFabId.
        /// </summary>
        private const string PlayFabIdKey = "PlayFabId";

        private const string PlayFabAuthTypeKey = "PlayFabAuthType";

        private const string PlayFabTokenKey = "PlayFabToken";

        private const string GuestIdKey = "GuestId";

        /// <summary>
        /// Milliseconds InitPurchasing waits for Unity and RuStore billing together before it
        /// returns.
        /// </summary>
        private const int InitializeBillingTimeout = 5_000;

        private static readonly Logger logger = Logger.Create(typeof(UserService), LogLevel.Trace);

        private static readonly BillingManager billingManager = new BillingManager();

        private static readonly CustomPurchasesManager customPurchasesManager = new CustomPurchasesManager();

        /// <summary>
        /// Holds every purchase-event subscription InitPurchasing makes, so a repeated call can
        /// drop the old handlers before adding new ones.
        /// </summary>
        private static readonly Subscriptions purchasingSubscriptions = new Subscriptions();

        /// <summary>
        /// Besides its own loader, SetCacheData can fill this cache and minVersionCache from the
        /// login payload when the login request asked for those title keys.
        /// </summary>
        private static readonly CachedObservable<bool> globalEnabledCache = new CachedObservable<bool>(() => PlayFabClientAPIAsync.GetTitleData<bool>("global_enabled"), TimeSpan.FromHours(1));

        private static readonly CachedObservable<string> minVersionCache = new CachedObservable<string>(() => PlayFabClientAPIAsync.GetTitleData("min_version"), TimeSpan.FromHours(1));

        private static readonly CachedObservable<string> autoKickReporterCountCache = new CachedObservable<string>(() => PlayFabClientAPIAsync.GetTitleData("auto_kick_reporter_count"), TimeSpan.FromHours(1));

        private static readonly CachedObservable<AdsConfig> adsConfigCache = new CachedObservable<AdsConfig>(() => PlayFabClientAPIAsync.GetTitleData<AdsConfig>("ads_config"), TimeSpan.FromHours(1));

        private static readonly CachedObservable<RemoteConfig.RemoteConfig> remoteConfigCache = new CachedObservable<RemoteConfig.RemoteConfig>(() => PlayFabClientAPIAsync.GetTitleData<RemoteConfig.RemoteConfig>("remote_config"), TimeSpan.FromHours(1));

        private static readonly CachedObservable<MatchmakingConfig> matchmakingConfigCache = new CachedObservable<MatchmakingConfig>(() => PlayFabClientAPIAsync.GetTitleData<MatchmakingConfig>("matchmaking_config"), TimeSpan.FromHours(1));

        private static readonly CachedObservable<PlayFabGameEventHandlerConfig> gameEventHandlerConfigCache = new CachedObservable<PlayFabGameEventHandlerConfig>(() => PlayFabClientAPIAsync.GetTitleData<PlayFabGameEventHandlerConfig>("game_event_handler_config"), TimeSpan.FromHours(1));

        /// <summary>
        /// Each cache takes a loader delegate and a TimeSpan: one hour for configuration and most
        /// player data, one minute for inventory, statistics, ad placements and season states.
        /// </summary>
        private static readonly CachedObservable<List<CharacterLevelInfo>> levelsCache = new CachedObservable<List<CharacterLevelInfo>>(PlayFabFunctions.GetLevels, TimeSpan.FromHours(1));

        private static readonly CachedObservable<Dictionary<GameMode, Dictionary<string, PlayerReward>>> rewardsCache = new CachedObservable<Dictionary<GameMode, Dictionary<string, PlayerReward>>>(PlayFabFunctions.GetRewards, TimeSpan.FromHours(1));

        private static readonly CachedObservable<List<CatalogItem>> catalogCache = new CachedObservable<List<CatalogItem>>(PlayFabClientAPIAsync.GetCatalogItems, TimeSpan.FromHours(1));

        private static readonly CachedObservable<GetStoreItemsResult> storeCache = new CachedObservable<GetStoreItemsResult>(PlayFabClientAPIAsync.GetStoreItems, TimeSpan.FromHours(1));

        private static readonly CachedObservable<SkillsConfig> upgradeConfigCache = new CachedObservable<SkillsConfig>(PlayFabFunctions.GetSkillsConfig, TimeSpan.FromHours(1));

        private static readonly CachedObservable<ReferralConfig> referralConfigCache = new CachedObservable<ReferralConfig>(PlayFabFunctions.GetReferralConfig, TimeSpan.FromHours(1));

        private static readonly CachedObservable<SeasonCursor[]> seasonCursorsCache = new CachedObservable<SeasonCursor[]>(PlayFabFunctions.GetSeasonCursors, TimeSpan.FromHours(1));

        private static readonly CachedObservable<ChestConfig[]> chestsConfigsCache = new CachedObservable<ChestConfig[]>(PlayFabFunctions.GetChestsConfigs, TimeSpan.FromHours(1));

        /// <summary>
        /// Starts as an empty array, not null, so BuildGameItems can search it before billing has
        /// reported any products. OnBillingInitialized replaces the array.
        /// </summary>
        private static readonly MutableObservable<Product[]> productsCache = new MutableObservable<Product[]>(Array.Empty<Product>());

        private static readonly CachedObservable<UserAccountInfo> accountInfoCache = new CachedObservable<UserAccountInfo>(PlayFabClientAPIAsync.GetAccountInfo, TimeSpan.FromHours(1));

        private static readonly CachedObservable<MembershipModel> premiumMembershipCache = new CachedObservable<MembershipModel>(() => PlayFabFunctions.GetPremiumMembership(null), TimeSpan.FromHours(1));

        private static readonly CachedObservable<SkinData> currentSkinCache = new CachedObservable<SkinData>(PlayFabFunctions.GetCurrentSkin, TimeSpan.FromHours(1));

        private static readonly CachedObservable<MonsterType> currentMonsterCache = new CachedObservable<MonsterType>(PlayFabFunctions.GetCurrentMonster, TimeSpan.FromHours(1));

        private static readonly CachedObservable<string> flagCache = new CachedObservable<string>(() => PlayFabFunctions.GetFlag(), TimeSpan.FromHours(1));

        private static readonly CachedObservable<GetUserInventoryResult> inventoryCache = new CachedObservable<GetUserInventoryResult>(PlayFabClientAPIAsync.GetUserInventory, TimeSpan.FromMinutes(1));

        /// <summary>
        /// All three statistics come from one request, so one invalidation (for example in
        /// UpdateRewards) refreshes XP, jetons and kill count together, along with everything
        /// mapped from them.
        /// </summary>
        private static readonly CachedObservable<Dictionary<string, int>> statisticsCache = new CachedObservable<Dictionary<string, int>>(() => PlayFabClientAPIAsync.GetPlayerStatistics(new[] { "XP_SEASON", "JETON", "human_human_kill_count" }), TimeSpan.FromMinutes(1));

        private static readonly CachedObservable<AdPlacementDetails[]> adPlacementsCache = new CachedObservable<AdPlacementDetails[]>(PlayFabClientAPIAsync.GetAdPlacements, TimeSpan.FromMinutes(1));

        private static readonly CachedObservable<Dictionary<string, PlayerReward>> promoRewardsCache = new CachedObservable<Dictionary<string, PlayerReward>>(PlayFabFunctions.GetPromoRewards, TimeSpan.FromHours(1));

        private static readonly CachedObservable<PlayerSkills> upgradedSkillsCache = new CachedObservable<PlayerSkills>(() => PlayFabClientAPIAsync.GetUserReadOnlyData<PlayerSkills>("player_skills"), TimeSpan.FromHours(1));

        /// <summary>
        /// Null until UpdateOffer or one of the OnPurchaseSucceed handlers stores an offer.
        /// SetLoggedIn sets it back to null.
        /// </summary>
        private static readonly MutableObservable<Offer> currentOfferCache = new MutableObservable<Offer>(null);

        /// <summary>
        /// One cache per season number, created on demand by GetLeaderboard. SetLoggedIn resets
        /// every entry without awaiting the resets.
        /// </summary>
        private static readonly Dictionary<int, CachedObservable<Leaderboard>> leaderboards = new Dictionary<int, CachedObservable<Leaderboard>>();

        private static readonly CachedObservable<CatalogItem[]> customCatalogCache = new CachedObservable<CatalogItem[]>(PlayFabFunctions.GetCustomCatalogItems, TimeSpan.FromHours(1));

        private static readonly CachedObservable<SeasonState[]> seasonsStatesCache = new CachedObservable<SeasonState[]>(PlayFabFunctions.GetSeasonsStates, TimeSpan.FromMinutes(1));

        private static readonly CachedObservable<DailyTaskAndState[]> dailyTasksAndStatesCache = new CachedObservable<DailyTaskAndState[]>(PlayFabFunctions.PullDailyTasksAndStates, TimeSpan.FromHours(1));

        private static readonly CachedObservable<ChestsState> chestsStateCache = new CachedObservable<ChestsState>(PlayFabFunctions.PullChestsState, TimeSpan.FromHours(1));

        private static readonly CachedObservable<string[]> specialFlags = new CachedObservable<string[]>(() => PlayFabClientAPIAsync.GetUserReadOnlyData<string[]>("special_flags", Array.Empty<string>()), TimeSpan.FromHours(1));

        private static readonly CachedObservable<string> referrerCache = new CachedObservable<string>(() => PlayFabClientAPIAsync.GetUserReadOnlyData<string>("referrer"), TimeSpan.FromHours(1));

        /// <summary>
        /// Falls back to 3 when the title-data string does not parse as an int. For example "5"
        /// gives 5, while null or "" gives 3.
        /// </summary>
        private static readonly IObservable<int> autoKickReporterCount = autoKickReporterCountCache.Map(value =>
        {
            return int.TryParse(value, out var count) ? count : 3;
        });

        private static readonly IObservable<int> xpSeasonMediator = statisticsCache.Map(statistics => statistics["XP_SEASON"]);

        private static readonly IObservable<int> jetonMediator = statisticsCache.Map(statistics => statistics["JETON"]);

        private static readonly IObservable<int> humanHumanKillCountMediator = statisticsCache.Map(statistics => statistics["human_human_kill_count"]);

        private static readonly IObservable<string> displayName = accountInfoCache.Map(value => value.TitleInfo.DisplayName);

        private static readonly IObservable<Dictionary<string, int>> coins = inventoryCache.Map(result => result.VirtualCurrency);

        private static readonly IObservable<List<ItemInstance>> inventory = inventoryCache.Map(result => result.Inventory);

        /// <summary>
        /// Recombines BuildGameItems with the catalog, inventory, billing, custom catalog and
        /// premium sources, so a change to ownership or prices produces a new item array.
        /// </summary>
        private static readonly MediatorObservable<GameItem[]> gameItems = new MediatorObservable<GameItem[]>(BuildGameItems, catalogCache, inventoryCache, productsCache, RuStoreBillingManager.Products, customCatalogCache, premiumMembershipCache);

        /// <summary>
        /// The level is derived from jetons against the level thresholds. Upgrade points and the
        /// next-point level follow from it and from the spent skill levels.
        /// </summary>
        private static readonly MediatorObservable<int> currentCharacterLevel = new MediatorObservable<int>(CalculateCharacterCurrentLevel, levelsCache, jetonMediator);

        private static readonly IObservable<LevelCost[]> upgradeCostCache = upgradeConfigCache.Map(config => config.costs);

        private static readonly IObservable<SkillConfig[]> humanUpgradeInfo = upgradeConfigCache.Map(config => config.human);

        private static readonly IObservable<SkillConfig[]> monsterUpgradeInfo = upgradeConfigCache.Map(config => config.monster);

        /// <summary>
        /// Each character level grants 3 upgrade points, so level 4 gives 12.
        /// </summary>
        private static readonly IObservable<int> currentUpgradePoints = currentCharacterLevel.Map(level => (level * 3));

        /// <summary>
        /// Counts one point per skill level across human and monster skills. No stored skills
        /// counts as 0, so a new player spends nothing.
        /// </summary>
        private static readonly IObservable<int> spentUpgradePoints = upgradedSkillsCache.Map(skills => skills == null ? 0 : skills.human.Sum(x => x.level) + skills.monster.Sum(x => x.level));

        /// <summary>
        /// Available = granted − spent. Level 4 (12 points) with skill levels summing to 7 leaves
        /// 5.
        /// </summary>
        private static readonly MediatorObservable<int> availableUpgradePoints = new MediatorObservable<int>(CalculateUpgradePoints, currentUpgradePoints, spentUpgradePoints);

        /// <summary>
        /// Integer division: 7 spent points gives 7/3 = 2, plus 1 = 3.
        /// </summary>
        private static readonly IObservable<int> nextUpgradePointsLevel = spentUpgradePoints.Map(spentPoints => (spentPoints / 3) + 1);

        /// <summary>
        /// Takes the last cursor flagged as a leaderboard season. LINQ Last with a predicate throws
        /// when no cursor matches.
        /// </summary>
        private static readonly IObservable<SeasonCursor> seasonCursorMediator = seasonCursorsCache.Map(cursors => cursors.Last(cursor => cursor.leaderboard));

        /// <summary>
        /// True only for a non-null membership whose IsActive is true.
        /// </summary>
        private static readonly IObservable<bool> hasPremium = premiumMembershipCache.Map(x => x is { IsActive: true });

        private static readonly IObservable<bool> hasMonsterCoupon = gameItems.Map(CalculateMonsterCoupon);

        private static readonly IObservable<string> coloredDisplayName = new MediatorObservable<string>(CreateColoredDisplayName, displayName, hasPremium);

        private static readonly IObservable<CharacterSkills> characterSkills = upgradedSkillsCache.Map(CalculateCharacterSkills);

        private static GameManager GameManager => Singleton<GameManager>.Instance;

        private static SkinManager SkinManager => SceneSingleton<SkinManager>.Instance;

        /// <summary>
        /// Persisted across launches. Reads None when the key is missing or the stored text is not
        /// an AuthMethod name, so "Mimicry" parses but an unknown string yields None.
        /// </summary>
        public static AuthMethod AuthMethod
        {
            get
            {
                if (!PlayerPrefs.HasKey(PlayFabAuthTypeKey))
                {
                    return AuthMethod.None;
                }

                return Enum.TryParse(PlayerPrefs.GetString(PlayFabAuthTypeKey, AuthMethod.Guest.ToString()), out AuthMethod method) ? method : AuthMethod.None;
            }

            private set => PlayerPrefs.SetString(PlayFabAuthTypeKey, value.ToString());
        }

        /// <summary>
        /// The custom ID LoginToken signs in with. ContinuePlayFabLogin stores it after every
        /// login, and Logout blanks it. Unity returns an empty string when the key is absent.
        /// </summary>
        public static string Token
        {
            get => PlayerPrefs.GetString(PlayFabTokenKey);

            set => PlayerPrefs.SetString(PlayFabTokenKey, value);
        }

        public static string PlayFabId
        {
            get => PlayerPrefs.GetString(PlayFabIdKey);

            private set => PlayerPrefs.SetString(PlayFabIdKey, value);
        }

        /// <summary>
        /// The custom ID of a guest account, reused on every LoginGuest so the same device returns
        /// to the same guest account. It is blanked when the guest gains an email login or deletes
        /// the account.
        /// </summary>
        public static string GuestId
        {
            get => PlayerPrefs.GetString(GuestIdKey);

            private set => PlayerPrefs.SetString(GuestIdKey, value);
        }

        /// <summary>
        /// Set from the authentication context by SetLoggedIn and cleared by Logout. It is not
        /// persisted, unlike the PlayerPrefs-backed properties.
        /// </summary>
        public static EntityKey UserEntityKey { get; private set; }

        /// <summary>
        /// After this, AuthMethod reads None and Token is empty. Because GuestId is gone too, the
        /// next LoginGuest generates a new ID and LoginOrCreate creates a new account.
        /// </summary>
        public static void ClearRememberMe()
        {
            PlayerPrefs.DeleteKey(PlayFabTokenKey);
            PlayerPrefs.DeleteKey(PlayFabAuthTypeKey);
            PlayerPrefs.DeleteKey(GuestIdKey);
        }

        public static IObservable<ReferralConfig> ReferralConfig => referralConfigCache;

        public static IObservable<int> AutoKickReporterCount => autoKickReporterCount;

        public static IObservable<AdsConfig> AdsConfig => adsConfigCache;

        public static IObservable<RemoteConfig.RemoteConfig> RemoteConfig => remoteConfigCache;

        public static IObservable<MatchmakingConfig> MatchmakingConfig => matchmakingConfigCache;

        public static IObservable<PlayFabGameEventHandlerConfig> GameEventHandlerConfig => gameEventHandlerConfigCache;

        public static IObservable<string> DisplayName => displayName;

        public static IObservable<List<CharacterLevelInfo>> Levels => levelsCache;

        public static IObservable<LevelCost[]> UpgradeCost => upgradeCostCache;

        public static IObservable<SkillConfig[]> HumanUpgradeInfo => humanUpgradeInfo;
        
        public static IObservable<SkillConfig[]> MonsterUpgradeInfo => monsterUpgradeInfo;

        public static IObservable<PlayerSkills> UpgradedSkills => upgradedSkillsCache;

        public static IObservable<Dictionary<GameMode, Dictionary<string, PlayerReward>>> Rewards => rewardsCache;

        public static IObservable<UserAccountInfo> AccountInfo => accountInfoCache;

        public static IObservable<List<ItemInstance>> Inventory => inventory;

        public static IObservable<Dictionary<string, int>> Coins => coins;

        public static IObservable<GameItem[]> GameItems => gameItems;

        public static IObservable<int> XpSeason => xpSeasonMediator;

        public static IObservable<int> Jetons => jetonMediator;

        public static IObservable<int> HumanHumanKillCount => humanHumanKillCountMediator;

        public static IObservable<MonsterType> CurrentMonsterSkin => currentMonsterCache;

        public static IObservable<int> CurrentCharacterLevel => currentCharacterLevel;

        public static IObservable<string> Flag => flagCache;

        public static IObservable<AdPlacementDetails[]> AdPlacements => adPlacementsCache;

        public static CachedObservable<Dictionary<string, PlayerReward>> PromoRewards => promoRewardsCache;

        public static IObservable<int> AvailableUpgradePoints => availableUpgradePoints;

        public static IObservable<int> NextUpgradePointsLevel => nextUpgradePointsLevel;

        public static IObservable<Offer> CurrentOffer => currentOfferCache;

        public static IObservable<SeasonCursor> SeasonCursor => seasonCursorMediator;

        public static IObservable<DailyTaskAndState[]> DailyTasksAndStates => dailyTasksAndStatesCache;

        public static IObservable<MembershipModel> PremiumMembership => premiumMembershipCache;

        public static IObservable<bool> HasPremium => hasPremium;

        public static IObservable<bool> HasMonsterCoupon => hasMonsterCoupon;

        public static IObservable<SeasonState[]> SeasonsStates => seasonsStatesCache;

        public static IObservable<ChestsState> ChestsState => chestsStateCache;

        public static IObservable<string> ColoredDisplayName => coloredDisplayName;

        public static IObservable<ChestConfig[]> ChestsConfigs => chestsConfigsCache;

        public static IObservable<string[]> SpecialFlags => specialFlags;

        public static IObservable<CharacterSkills> CharacterSkills => characterSkills;

        public static bool IsAuthenticated()
        {
            return PlayFabClientAPIAsync.IsLoggedIn();
        }

        /// <summary>
        /// Signs in again with the stored token and LoginOrThrow, so an unknown token fails instead
        /// of creating an account. The auth method read from PlayerPrefs is kept as it was.
        /// </summary>
        public static async Task LoginToken()
        {
            logger.Trace("LoginToken", AuthMethod);

            var result = await PlayFabClientAPIAsync.LoginWithCustomID(Token, LoginOrThrow);

            await LinkSteamAuto();
            await ContinuePlayFabLogin(AuthMethod, result.InfoResultPayload, result.AuthenticationContext);
        }

        public static async Task LoginGuest()
        {
            logger.Trace("LoginGuest", AuthMethod, GuestId);

            // The new ID is saved before the login request, so a failed attempt is retried with
            // the same ID instead of creating a second guest account.
            var guestId = GuestId;

            if (string.IsNullOrEmpty(guestId))
            {
                guestId = Guid.NewGuid().ToString();
                GuestId = guestId;
            }

            var result = await PlayFabClientAPIAsync.LoginWithCustomID(guestId, LoginOrCreate);

            await LinkSteamAuto();
            await ContinuePlayFabLogin(global::ElteVan.Mimicry.User.AuthMethod.Guest, result.InfoResultPayload, result.AuthenticationContext);
        }

        public static async Task LoginMimicry(string email, string password)
        {
            logger.Trace("LoginMimicry", AuthMethod, email);

            var result = await PlayFabClientAPIAsync.LoginWithEmailAddress(email, password);

            await LinkSteamAuto();
            await ContinuePlayFabLogin(global::ElteVan.Mimicry.User.AuthMethod.Mimicry, result.InfoResultPayload, result.AuthenticationContext);
        }

        /// <summary>
        /// The registration result is used only for its authentication context. A random custom ID
        /// is linked so that LoginToken can later sign in to this account, and the combined info is
        /// fetched separately with the login request parameters, so SetCacheData sees the same
        /// shape as after a normal login.
        /// </summary>
        public static async Task RegisterMimicry(string email, string password)
        {
            logger.Trace("RegisterMimicry", AuthMethod, email);

            var result = await PlayFabClientAPIAsync.RegisterPlayFabUser(email, password);
            await PlayFabClientAPIAsync.LinkCustomID(Guid.NewGuid().ToString());

            await LinkSteamAuto();

            var payload = await PlayFabClientAPIAsync.GetPlayerCombinedInfo(PlayFabClientAPIAsync.loginInfoRequestParams);

            await ContinuePlayFabLogin(global::ElteVan.Mimicry.User.AuthMethod.Mimicry, payload, result.AuthenticationContext);
        }

        /// <summary>
        /// Attaches email and password to the signed-in account. A guest is switched to the Mimicry
        /// method and its GuestId is blanked, so later launches stop using the guest path.
        /// </summary>
        public static async Task AddMimicry(string email, string password)
        {
            logger.Trace("AddMimicry", AuthMethod, email);
            await PlayFabClientAPIAsync.AddEmailPassword(PlayFabId, email, password);

            if (AuthMethod == global::ElteVan.Mimicry.User.AuthMethod.Guest)
            {
                GuestId = string.Empty;
                AuthMethod = global::ElteVan.Mimicry.User.AuthMethod.Mimicry;
            }

            logger.Log("Success Mimicry Account add:", PlayFabId);

            await accountInfoCache.Invalidate();
        }

        public static async Task RecoverMimicry(string email)
        {
            logger.Trace("RecoverMimicry", email);

            await PlayFabClientAPIAsync.SendAccountRecoveryEmail(email);

            logger.Log("Success Mimicry Account recovery:", email);
        }

        private static async Task MigrateGoogle(UserAccountInfo accounts)
        {
            if (accounts.GoogleInfo != null && accounts.GooglePlayGamesInfo == null)
            {
                await LinkGoogle();
            }
        }

        /// <summary>
        /// These sign-in and link methods always throw NotSupportedException. Because they are
        /// async, the exception arrives through the returned Task rather than at the call site.
        /// </summary>
        public static async Task LoginGoogle()
        {
            await Task.CompletedTask;

            throw new NotSupportedException("LoginGoogle is not supported on this Platform");
        }

        public static async Task LoginGoogleFallbackStage2()
        {
            await Task.CompletedTask;

            throw new NotSupportedException("LoginGoogleFallbackStage2 is not supported on this Platform");
        }

        public static async Task RegisterGoogle()
        {
            await Task.CompletedTask;

            throw new NotSupportedException("RegisterGoogle is not supported on this Platform");
        }

        public static async Task LinkGoogle()
        {
            await Task.CompletedTask;

            throw new NotSupportedException("LinkGoogle is not supported on this Platform");
        }

        public static async Task LoginApple()
        {
            await Task.CompletedTask;

            throw new NotSupportedException("LoginApple is not supported on this Platform");
        }

        public static async Task LinkApple()
        {
            await Task.CompletedTask;

            throw new NotSupportedException("LinkApple is not supported on this Platform");
        }

        /// <summary>
        /// Called by every login and registration path before ContinuePlayFabLogin. On
        /// AccountAlreadyLinked it unlinks Steam from the signed-in account and links once more. A
        /// second failure, or any other PlayFab error, fails the login.
        /// </summary>
        private static async Task LinkSteamAuto()
        {
            try
            {
                await LinkSteam();
            }
            catch (PlayFabException e) when (e.Error.Error == PlayFabErrorCode.AccountAlreadyLinked)
            {
                await UnlinkSteam();
                await LinkSteam();
            }
        }

        private static async Task LinkSteam()
        {
            logger.Trace("LinkSteam");

            // Without Steam support the link is skipped with a warning instead of an exception, so
            // non-Steam logins continue.
            if (SceneSingleton<SteamManager>.Instance.IsSupported())
            {
                await PlayFabClientAPIAsync.LinkSteamAccount(await SceneSingleton<SteamManager>.Instance.GetAuthSessionTicket());

                logger.Log("Success Steam link:", PlayFabId);
            }
            else
            {
                logger.Warn("LinkSteam was skipped (SteamManager is disabled)");
            }
        }

        private static async Task UnlinkSteam()
        {
            logger.Trace("LinkSteam");

            await PlayFabClientAPIAsync.UnlinkSteamAccount();
        }

        /// <summary>
        /// Completes every login path. It makes sure the account has a custom ID to use as the
        /// remembered token (email accounts may have none, so a random one is linked), then stores
        /// the identity and resets caches, then authenticates Photon, then seeds caches from the
        /// payload. SetLoggedIn must run first because AuthenticatePhoton reads the PlayFabId it
        /// writes.
        /// </summary>
        private static async Task ContinuePlayFabLogin(
            AuthMethod method,
            GetPlayerCombinedInfoResultPayload payload,
            PlayFabAuthenticationContext context
        )
        {
            var token = payload.AccountInfo.CustomIdInfo?.CustomId;

            if (string.IsNullOrEmpty(token))
            {
                token = Guid.NewGuid().ToString();

                await PlayFabClientAPIAsync.LinkCustomID(token);
            }

            await SetLoggedIn(context, method, token);
            await AuthenticatePhoton(PlayFabId);
            await SetCacheData(PlayFabClientAPIAsync.loginInfoRequestParams, payload);

            logger.Log("Success", method, "login:", PlayFabId);
        }

        /// <summary>
        /// Writes the identity to PlayerPrefs and resets the player-specific caches, so the
        /// previous account's inventory, skins or stats are not shown. Title-wide caches such as
        /// catalog, levels and config are left as they are. PlayerLoggedIn is dispatched only after
        /// the awaited resets finish.
        /// </summary>
        private static async Task SetLoggedIn(PlayFabAuthenticationContext context, AuthMethod method, string token)
        {
            PlayFabId = context.PlayFabId;
            UserEntityKey = new EntityKey { Id = context.EntityId, Type = context.EntityType };
            Token = token;
            AuthMethod = method;

            await accountInfoCache.Reset();
            await premiumMembershipCache.Reset();
            await flagCache.Reset();
            await currentSkinCache.Reset();
            await currentMonsterCache.Reset();
            await inventoryCache.Reset();
            await statisticsCache.Reset();
            await customCatalogCache.Reset();
            await adPlacementsCache.Reset();

            currentOfferCache.SetValue(null);

            // Leaderboard resets are started without waiting for them to finish.
            leaderboards.Values.ForEach(cache => cache.Reset().DontWait());

            await seasonsStatesCache.Reset();
            await dailyTasksAndStatesCache.Reset();
            await chestsStateCache.Reset();
            await upgradedSkillsCache.Reset();
            await specialFlags.Reset();
            await referrerCache.Reset();

            EventBus.Dispatch(new PlayerLoggedIn());
        }

        /// <summary>
        /// Asks PlayFab for a Photon custom-authentication token and puts it, with the PlayFabId as
        /// username and UserId, into PhotonNetwork.AuthValues. A Photon connection made before this
        /// has none of these values.
        /// </summary>
        private static async Task AuthenticatePhoton(string playFabId)
        {
            logger.Log("AuthenticatePhoton");

            var playFabToken = (await PlayFabClientAPIAsync.GetPhotonAuthenticationToken(playFabId)).PhotonCustomAuthenticationToken;

            PhotonNetwork.AuthValues = new global::Photon.Realtime.AuthenticationValues
            {
                AuthType = global::Photon.Realtime.CustomAuthenticationType.Custom,
            };

            PhotonNetwork.AuthValues.AddAuthParameter("username", playFabId);
            PhotonNetwork.AuthValues.AddAuthParameter("token", playFabToken);
            PhotonNetwork.AuthValues.UserId = playFabId;
        }

        /// <summary>
        /// Removes the player on the server. It does not sign out or clear Token. For a guest it
        /// blanks GuestId, so the next LoginGuest creates a fresh account instead of trying the
        /// deleted one.
        /// </summary>
        public static async Task DeleteAccount()
        {
            logger.Trace("DeleteAccount");

            await PlayFabFunctions.DeletePlayer();

            if (AuthMethod == global::ElteVan.Mimicry.User.AuthMethod.Guest)
            {
                GuestId = string.Empty;
            }
        }

        /// <summary>
        /// Clears the PlayFab credentials and the stored identity but leaves GuestId, so a guest
        /// can log back into the same account. The caches are not touched here; the next
        /// SetLoggedIn resets them.
        /// </summary>
        public static void Logout()
        {
            logger.Trace("Logout");

            PlayFabClientAPIAsync.ForgetAllCredentials();

            PlayFabId = null;
            UserEntityKey = null;
            Token = string.Empty;
            AuthMethod = global::ElteVan.Mimicry.User.AuthMethod.None;
        }

        /// <summary>
        /// Copies into caches only what the login request asked for. A title key is used only if it
        /// was requested and its value parses, so a missing or malformed value leaves that cache to
        /// load through its own loader.
        /// </summary>
        private static async Task SetCacheData(GetPlayerCombinedInfoRequestParams @params, GetPlayerCombinedInfoResultPayload payload)
        {
            if (@params.GetUserAccountInfo)
            {
                await accountInfoCache.SetValue(payload.AccountInfo);
            }

            if (@params.GetTitleData)
            {
                var titleDataKeys = @params.TitleDataKeys;
                var titleData = payload.TitleData;

                if (titleDataKeys.Contains("cloud_script_revisions") && titleData.TryParseJsonValue("cloud_script_revisions", out Dictionary<string, int> revisions))
                {
                    // Revisions from the login payload are handed to PlayFabFunctions before later
                    // cloud calls run.
                    await PlayFabFunctions.SetPreloadedRevisions(revisions);
                }

                if (titleDataKeys.Contains("global_enabled") && titleData.TryParseJsonValue("global_enabled", out bool globalEnabled))
                {
                    await globalEnabledCache.SetValue(globalEnabled);
                }

                if (titleDataKeys.Contains("min_version") && titleData.TryGetValue("min_version", out string minVersion))
                {
                    await minVersionCache.SetValue(minVersion);
                }
            }
        }

        /// <summary>
        /// Any preload error is logged and swallowed, so startup carries on and the caches fall
        /// back to their own loaders.
        /// </summary>
        public static async Task TryPreloadCacheData()
        {
            try
            {
                await PreloadCacheData();
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// A single cloud call returns a "title" object and a "player" object. Each known key found
        /// in them is written into its cache, which saves one request per cache. "catalog" and
        /// "chests" exist in both objects and feed different caches.
        /// </summary>
        private static async Task PreloadCacheData()
        {
            var data = await PlayFabFunctions.PreloadGameData();

            logger.Trace("PreloadCacheData", data.Keys.ToString(", "));

            if (data.TryCastValue("title", out JsonObject title))
            {
                logger.Trace("title", title.Keys.ToString(", "));

                await PreloadCacheValue(title, "ads_config", adsConfigCache);
                await PreloadCacheValue(title, "game_event_handler_config", gameEventHandlerConfigCache);
                await PreloadCacheValue(title, "remote_config", remoteConfigCache);
                await PreloadCacheValue(title, "catalog", catalogCache);
                await PreloadCacheValue(title, "levels", levelsCache);
                await PreloadCacheValue(title, "seasons", seasonCursorsCache);
                await PreloadCacheValue(title, "chests", chestsConfigsCache);
                await PreloadCacheValue(title, "matchmaking_config", matchmakingConfigCache);
                await PreloadCacheValue(title, "skills", upgradeConfigCache);
            }

            if (data.TryCastValue("player", out JsonObject player))
            {
                logger.Trace("player", player.Keys.ToString(", "));

                await PreloadCacheValue(player, "catalog", customCatalogCache);
                await PreloadCacheValue(player, "inventory", inventoryCache);
                await PreloadCacheValue(player, "premium", premiumMembershipCache);
                await PreloadCacheValue(player, "humanSkin", currentSkinCache);
                await PreloadCacheValue(player, "monsterSkin", currentMonsterCache);
                await PreloadCacheValue(player, "referrer", referrerCache);
                await PreloadCacheValue(player, "flag", flagCache);
                await PreloadCacheValue(player, "promos", promoRewardsCache);
                await PreloadCacheValue(player, "chests", chestsStateCache);
                await PreloadCacheValue(player, "statistics", statisticsCache);
                await PreloadCacheValue(player, "player_skills", upgradedSkillsCache);
            }
        }

        private static async Task PreloadCacheValue<T>(JsonObject data, string key, CachedObservable<T> cache)
        {
            // A key that is missing or fails to convert to T is skipped, so that cache keeps its
            // current value.
            if (PlayFabJsonUtility.TryGetProperty(data, key, out T value))
            {
                await cache.SetValue(value);
            }
        }

        /// <summary>
        /// Drops earlier purchase subscriptions first, so calling this again does not attach
        /// duplicate handlers. Standalone builds listen to Steam purchases. Other platforms build
        /// product definitions from real-money catalog items and start Unity and RuStore billing
        /// together. Custom-purchase events are subscribed on every platform.
        /// </summary>
        public static async Task InitPurchasing()
        {
            logger.Trace("InitPurchasing");

            purchasingSubscriptions.UnsubscribeAll();

            if (GameManager.Platform == Platform.Standalone)
            {
                purchasingSubscriptions.Add(SceneSingleton<SteamManager>.Instance.onPurchaseSucceed.Subscribe(OnPurchaseSucceed));
            }
            else
            {
                var definitions = (await catalogCache.GetValue())
                    .Where(item => SceneSingleton<ShopManager>.Instance.HasRealMoneyPrice(item.VirtualCurrencyPrices))
                    .Select(item => item.ToProductDefinition())
                    .ToArray();

                // Returns after both billing systems finish or after InitializeBillingTimeout,
                // whichever comes first. A billing system still initializing after the timeout
                // keeps running, and its subscriptions stay registered.
                await Task.WhenAny(
                    Task.WhenAll(
                        InitializeUnityBilling(definitions),
                        InitializeRuStoreBilling(definitions)
                    ),
                    Task.Delay(InitializeBillingTimeout)
                );
            }

            purchasingSubscriptions.Add(customPurchasesManager.onPurchaseSucceed.Subscribe(OnPurchaseSucceed));
        }

        private static async Task InitializeUnityBilling(ProductDefinition[] definitions)
        {
            try
            {
                // Subscribing before Initialize means later onInitialized events also refresh
                // products and validate receipts, in addition to the direct call with the
                // Initialize result.
                purchasingSubscriptions
                    .Add(billingManager.onInitialized.Subscribe(OnBillingInitialized))
                    .Add(billingManager.onPurchaseSucceed.Subscribe(OnPurchaseSucceed));

                await OnBillingInitialized(await billingManager.Initialize(definitions));
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Publishes the products for BuildGameItems before validating any pending receipts.
        /// </summary>
        private static async Task OnBillingInitialized(Product[] products)
        {
            productsCache.SetValue(products);

            await TryValidateLastReceipts(products);
        }

        private static async Task InitializeRuStoreBilling(ProductDefinition[] definitions)
        {
            try
            {
                await RuStoreBillingManager.Init(definitions.Select(definition => definition.id).ToArray());
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        public static async Task TryValidateLastReceipts()
        {
            await TryValidateLastReceipts(await productsCache.GetValue());
        }

        /// <summary>
        /// For each product holding a receipt, validates it with PlayFab and gathers the fulfilled
        /// items. A failing product is logged as a warning and the loop continues with the next
        /// one. With 3 products, 2 holding receipts and 1 validating, the trace reads "1/2/3 valid
        /// products".
        /// </summary>
        private static async Task TryValidateLastReceipts(Product[] products)
        {
            logger.Trace("TryValidateLastReceipts");

            var validProducts = new List<Product>();
            var validItems = new List<ItemInstance>();
            var productWithReceiptCount = 0;

            foreach (var product in products)
            {
                if (product.hasReceipt)
                {
                    productWithReceiptCount++;

                    try
                    {
                        // Membership is read before and after validation, so the purchase event
                        // below is raised only when this receipt made membership appear or
                        // extended its expiration.
                        var membershipBefore = await premiumMembershipCache.GetValue();

                        var values = await PlayFabClientAPIAsync.ValidatePurchase(product);

                        validProducts.Add(product);

                        foreach (var value in values)
                        {
                            validItems.AddRange(value.FulfilledItems);
                        }

                        await premiumMembershipCache.Invalidate();

                        var membershipAfter = await premiumMembershipCache.GetValue();

                        if ((membershipBefore == null && membershipAfter != null)
                            || (membershipBefore != null && membershipAfter != null && membershipBefore.MembershipExpiration < membershipAfter.MembershipExpiration))
                        {
                            EventBus.Dispatch(new PurchaseRealMoneySucceed(product.definition.id, product));
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Warn("TryValidateLastReceipts", e);
                    }
                }
            }

            logger.Trace("TryValidateLastReceipts", $"{validProducts.Count}/{productWithReceiptCount}/{products.Length} valid products - {validItems.Count} items");

            // Inventory is reloaded only when validation fulfilled at least one item.
            if (validItems.Count > 0)
            {
                await inventoryCache.Invalidate();
            }

            if (validProducts.Exists(product => product.definition.id.Contains("premium", StringComparison.OrdinalIgnoreCase)))
            {
                await premiumMembershipCache.Invalidate();
            }
        }

        /// <summary>
        /// Virtual-currency items go through the custom provider when it supports the item,
        /// otherwise through PlayFab PurchaseItem. Real-money items go to Steam on Standalone, then
        /// to the custom manager for Android RUB prices, then to Unity billing. Unity billing is
        /// allowed everywhere except Android, where the remote config flag must permit it.
        /// Otherwise RussianDeveloperPurchasingUnavailableException is thrown.
        /// </summary>
        public static async Task<PurchaseProcessingResult> PurchaseItem(GameItem item)
        {
            logger.Trace("PurchaseItem", item.info.name);

            var price = item.price;

            if (price.currency.isVirtual)
            {
                if (CustomVirtualCurrencyPaymentProvider.IsSupported(item))
                {
                    var result = await CustomVirtualCurrencyPaymentProvider.PurchaseItem(item);

                    await customCatalogCache.Invalidate();
                    await UpdateRewards();

                    EventBus.Dispatch(new PurchaseSucceed(item.info.name));

                    return result;
                }

                await PlayFabClientAPIAsync.PurchaseItem(item.catalogItem.ItemId, price.amount, price.currency.code, price.storeId);
                await inventoryCache.Invalidate();

                EventBus.Dispatch(new PurchaseSucceed(item.info.name));

                return PurchaseProcessingResult.Complete;
            }

            if (GameManager.Platform == Platform.Standalone)
            {
                // Steam buys the fallback item when one exists, and that same item is consumed
                // afterwards.
                var steamItem = await GetFallback(item) ?? item;

                await OnPurchaseSucceed(await SceneSingleton<SteamManager>.Instance.PurchaseItem(steamItem));
                await ConsumeItem(steamItem);

                return PurchaseProcessingResult.Complete;
            }
            else if (GameManager.Platform == Platform.Android && item.Currency == "RUB")
            {
                try
                {
                    var customItem = await GetFallback(item) ?? item;
                    
                    var result = await customPurchasesManager.PurchaseItem(customItem);
                    
                    // Success handling and consumption run only for Complete. Any other result is
                    // returned to the caller untouched.
                    if (result == PurchaseProcessingResult.Complete)
                    {
                        await OnPurchaseSucceed(new CustomPurchaseSucceed(customItem));
                        await ConsumeItem(customItem);
                    }
                
                    return result;
                }
                catch (BillingPurchaseException e) when (e.Error == PurchaseFailureReason.PurchasingUnavailable)
                {
                    logger.Warn("PurchaseItem", "fallback custom purchase to IAP");
                }
            }

            if (await IsRussianDeveloperPurchasingAvailable())
            {
                // This path buys the original item's product, not a fallback.
                var result = await billingManager.PurchaseProduct(item.product);

                if (result == PurchaseProcessingResult.Complete)
                {
                    await OnPurchaseSucceed(item.product);
                    await ConsumeItem(item);
                }

                return result;
            }

            throw new RussianDeveloperPurchasingUnavailableException();
        }

        private static async Task<bool> IsRussianDeveloperPurchasingAvailable()
        {
            return
                GameManager.Platform != Platform.Android ||
                (await remoteConfigCache.GetValue()).purchasingGoogle;
        }

        /// <summary>
        /// Returns null when the item declares no fallback, or when no built game item carries the
        /// fallback info. The purchase paths then use the original item through ??.
        /// </summary>
        private static async Task<GameItem> GetFallback(GameItem originalItem)
        {
            var fallbackInfo = originalItem.info.fallback;

            if (!(bool)fallbackInfo)
            {
                return null;
            }

            return (await gameItems.GetValue()).FirstOrDefault(item => item.info == fallbackInfo);
        }

        /// <summary>
        /// Validates the receipt, raises the purchase event and stores the offer PlayFab returns
        /// for the purchased id. Inventory is reloaded in every case; premium is reloaded only when
        /// the id contains "premium" in any case.
        /// </summary>
        private static async Task OnPurchaseSucceed(Product product)
        {
            logger.Trace("OnPurchaseSucceed", product.definition.id);

            await PlayFabClientAPIAsync.ValidatePurchase(product);

            EventBus.Dispatch(new PurchaseRealMoneySucceed(product.definition.id, product));

            var offer = await PlayFabFunctions.HandleGoldPurchase(product.definition.id);

            currentOfferCache.SetValue(offer);

            await inventoryCache.Invalidate();

            if (product.definition.id.Contains("premium", StringComparison.OrdinalIgnoreCase))
            {
                await premiumMembershipCache.Invalidate();
            }
        }

        /// <summary>
        /// Handles Steam results. Each item raises its own event and its own HandleGoldPurchase
        /// call, so with two items the current offer ends as the one returned for the second.
        /// </summary>
        private static async Task OnPurchaseSucceed(ConfirmPurchaseResult result)
        {
            logger.Trace("OnPurchaseSucceed", result.OrderId, result.Items.Count);

            foreach (var item in result.Items)
            {
                EventBus.Dispatch(new PurchaseRealMoneySucceed(item.ItemId, null));

                var offer = await PlayFabFunctions.HandleGoldPurchase(item.ItemId);

                currentOfferCache.SetValue(offer);
            }

            await inventoryCache.Invalidate();

            if (result.Items.Exists(item => item.ItemId.Contains("premium", StringComparison.OrdinalIgnoreCase)))
            {
                await premiumMembershipCache.Invalidate();
            }
        }

        /// <summary>
        /// Unlike the other handlers, the offer comes from GetCurrentOffer and the premium check
        /// uses the item's info name rather than a product id.
        /// </summary>
        private static async Task OnPurchaseSucceed(CustomPurchaseSucceed result)
        {
            var item = result.item.catalogItem;
            
            logger.Trace("OnPurchaseSucceed", item.ItemId);

            EventBus.Dispatch(new PurchaseRealMoneySucceed(item.ItemId, null));

            var offer = await PlayFabFunctions.GetCurrentOffer();

            currentOfferCache.SetValue(offer);

            await inventoryCache.Invalidate();

            if (result.item.info.name.Contains("premium", StringComparison.OrdinalIgnoreCase))
            {
                await premiumMembershipCache.Invalidate();
            }
        }

        /// <summary>
        /// A no-op for items CustomItemConsumer does not support. Premium items also reload account
        /// info after consumption.
        /// </summary>
        public static async Task ConsumeItem(GameItem item)
        {
            if (CustomItemConsumer.IsSupported(item))
            {
                logger.Trace("ConsumeItem", item.info.name);

                await CustomItemConsumer.ConsumeItem(item);
                await inventoryCache.Invalidate();

                if (item.info.name.Contains("premium", StringComparison.OrdinalIgnoreCase))
                {
                    await accountInfoCache.Invalidate();
                }
            }
        }

        /// <summary>
        /// Only logs the restore outcome; no cache is invalidated here.
        /// </summary>
        public static async Task RestorePurchases()
        {
            logger.Trace("RestorePurchases");

            var success = await billingManager.RestorePurchases();

            logger.Log("RestorePurchases", success);
        }

        /// <summary>
        /// Throws TechnicalWorksException when the title's global_enabled flag is false.
        /// </summary>
        public static async Task AssertGlobalEnabled()
        {
            var globalEnabled = await globalEnabledCache.GetValue();

            if (!globalEnabled)
            {
                throw new TechnicalWorksException();
            }
        }

        /// <summary>
        /// Throws VersionOutdatedException when the running version sorts below min_version. For
        /// example 1.2.0 against a minimum of 1.3.0 compares below zero and throws.
        /// </summary>
        public static async Task AssertVersion()
        {
            var minVersion = SemVer.Parse(await minVersionCache.GetValue());

            if (SemVer.currentVersion.CompareTo(minVersion) < 0)
            {
                throw new VersionOutdatedException();
            }
        }

        /// <summary>
        /// An unknown index yields a placeholder cursor with number −1 instead of null.
        /// </summary>
        public static async Task<SeasonCursor> GetSeasonCursor(int index)
        {
            var cursors = await seasonCursorsCache.GetValue();
            var cursor = cursors.FirstOrDefault(cursor => cursor.index == index);

            if (cursor == null)
            {
                cursor = new SeasonCursor { index = index, number = -1 };
            }

            return cursor;
        }

        public static async Task<SeasonCursor[]> GetLeaderboardSeasonCursors()
        {
            return (await seasonCursorsCache.GetValue()).Where(cursor => cursor.leaderboard && !cursor.IsOffSeason()).ToArray();
        }

        /// <summary>
        /// Reloads the cursors, then invalidates the leaderboard one index before the current
        /// season (current 5 → season 4) if that leaderboard is already cached, then refreshes
        /// inventory and statistics.
        /// </summary>
        public static async Task UpdateSeasonCursor()
        {
            await seasonCursorsCache.Invalidate();

            var currentSeasonCursorIndex = (await seasonCursorMediator.GetValue()).index;

            if (leaderboards.TryGetValue(currentSeasonCursorIndex - 1, out var cachedLeaderboard))
            {
                await cachedLeaderboard.Invalidate();
            }

            await UpdateRewards();
        }

        /// <summary>
        /// Creates and registers a 15-minute cache for a season the first time it is requested, so
        /// repeated calls for that season share one cache.
        /// </summary>
        public static Task<Leaderboard> GetLeaderboard(int season)
        {
            if (!leaderboards.TryGetValue(season, out var leaderboard))
            {
                leaderboard = new CachedObservable<Leaderboard>(() => PlayFabFunctions.GetLeaderboard(season), TimeSpan.FromMinutes(15));

                leaderboards.Add(season, leaderboard);
            }

            return leaderboard.GetValue();
        }

        public static async Task<Offer> UpdateOffer()
        {
            var offer = await PlayFabFunctions.GetCurrentOffer();

            currentOfferCache.SetValue(offer);

            return offer;
        }

        public static async Task UpdateInventory()
        {
            await inventoryCache.Invalidate();
        }

        /// <summary>
        /// Invalidating statistics also feeds the level, upgrade-point and season XP observables
        /// derived from it.
        /// </summary>
        public static async Task UpdateRewards()
        {
            await inventoryCache.Invalidate();
            await statisticsCache.Invalidate();
        }

        public static async Task UpdateChests()
        {
            await chestsStateCache.Invalidate();
        }

        public static async Task UpdateDailyTaskStates()
        {
            await dailyTasksAndStatesCache.Invalidate();
        }

        public static async Task UpdatePremium()
        {
            await premiumMembershipCache.Invalidate();
        }

        /// <summary>
        /// The 2000 ms pause runs before the chest or task caches are refreshed.
        /// season_reward_multiply refreshes nothing here. Ad placements are invalidated in the
        /// finally block, so this happens even when the reward call throws, and the exception still
        /// reaches the caller.
        /// </summary>
        public static async Task<AdRewardResults> RewardAdActivity(AdPlacementDetails placement)
        {
            try
            {
                var results = await PlayFabClientAPIAsync.RewardAdActivity(placement.PlacementId, placement.RewardId);

                await Task.Delay(2000);

                switch (placement.RewardName)
                {
                    case "chest_speed_up":
                        await UpdateChests();
                        break;
                    case "task_replace":
                        await UpdateDailyTaskStates();
                        break;
                    case "season_reward_multiply":
                        break;
                }

                return results;
            }
            finally
            {
                await adPlacementsCache.Invalidate();
            }
        }

        /// <summary>
        /// Promo rewards are invalidated in the finally block, whether or not the reward succeeded.
        /// </summary>
        public static async Task<PlayerReward> RewardPromoActivity(string promo)
        {
            try
            {
                var reward = await PlayFabFunctions.RewardPromoActivity(promo);

                await inventoryCache.Invalidate();

                return reward;
            }
            finally
            {
                await promoRewardsCache.Invalidate();
            }
        }

        /// <summary>
        /// Any exception is swallowed and null is returned, so callers must read null as failure.
        /// RewardSeason and the two chest reward methods below behave the same way.
        /// </summary>
        public static async Task<SeasonReward> RewardDailyTask(string taskId)
        {
            try
            {
                var reward = await PlayFabFunctions.RewardDailyTask(taskId);

                await statisticsCache.Invalidate();
                await dailyTasksAndStatesCache.Invalidate();

                return reward;
            }
            catch
            {
                return null;
            }
        }

        public static async Task<SeasonReward[]> RewardSeason(SeasonTrack track, int index)
        {
            try
            {
                var rewards = await PlayFabFunctions.RewardSeason(track, index);

                await UpdateRewards();
                await seasonsStatesCache.Invalidate();

                return rewards;
            }
            catch
            {
                return null;
            }
        }

        public static async Task<SeasonReward[]> RewardFreeChest(string chestId)
        {
            try
            {
                var seasonRewards = await PlayFabFunctions.RewardFreeChest(chestId);

                await UpdateRewards();
                await UpdateChests();

                return seasonRewards;
            }
            catch
            {
                return null;
            }
        }

        public static async Task<SeasonReward[]> RewardGameChest(string chestId)
        {
            try
            {
                var rewards = await PlayFabFunctions.RewardGameChest(chestId);

                await UpdateRewards();
                await UpdateChests();

                return rewards;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the Reward methods, failures from BuyGameChest, UnlockGameChest and
        /// EnqueueGameChest propagate to the caller.
        /// </summary>
        public static async Task BuyGameChest(string chestId)
        {
            await PlayFabFunctions.BuyGameChest(chestId);

            await UpdateChests();
        }

        public static async Task UnlockGameChest(string chestId)
        {
            await PlayFabFunctions.OpenGameChest(chestId);

            await UpdateChests();
        }

        public static async Task EnqueueGameChest(string chestId)
        {
            await PlayFabFunctions.EnqueueGameChest(chestId);

            await UpdateChests();
        }

        /// <summary>
        /// Invalidating upgradedSkillsCache feeds the spent-point, available-point and
        /// character-skill observables, and the inventory is reloaded as well.
        /// </summary>
        public static async Task UpgradeSkill(string type, string name)
        {
            await PlayFabFunctions.UpgradeSkill(type, name);

            await inventoryCache.Invalidate();
            await upgradedSkillsCache.Invalidate();
        }

        public static async Task SendGiftToFriend(string friendId, int gold, int silver)
        {
            logger.Trace("SendGiftToFriend", friendId, gold, silver);

            await PlayFabFunctions.SendGiftToFriend(friendId, gold, silver);

            await inventoryCache.Invalidate();
        }

        /// <summary>
        /// Normalizes an undefined gender to Man on the cached object itself. It keeps head, hair
        /// and default parts plus those the player owns (an inventory entry exists). A head is then
        /// added when nothing remains, when a single remaining part is not a suit, or when several
        /// parts contain no head. For example [hair] or [hair, jacket] gains a head, but [suit]
        /// does not.
        /// </summary>
        public static async Task<SkinData> GetCurrentSkin()
        {
            var currentSkin = await currentSkinCache.GetValue();

            if (currentSkin == null)
            {
                return null;
            }

            currentSkin.gender = Enum.IsDefined(typeof(Gender), currentSkin.gender)
                ? currentSkin.gender
                : Gender.Man;

            var items = await GameItems.GetValue();

            var infos =
                SkinManager.GetSkinsInfo(currentSkin)
                    .Where(x => x.category == SkinManager.HeadCategory || x.category == SkinManager.HairCategory
                                                                       || SkinManager.DefaultSkins.Contains(x)
                                                                       || items.Any(y =>
                                                                              y.inventoryItem != null
                                                                              && y.info == x))
                    .ToList();

            if (!infos.Any()
                || (infos.Count == 1 && infos[0].category != SkinManager.SuitCategory)
                || (infos.Count > 1 && infos.All(x => x.category != SkinManager.HeadCategory))
            )
            {
                // With no stored head name, no head is added even in those cases.
                if (!string.IsNullOrEmpty(currentSkin.head))
                {
                    var info = SkinManager.GetSkinInfo(currentSkin.head);

                    if (info.category == SkinManager.HeadCategory)
                    {
                        infos.Add(info);
                    }
                    else
                    {
                        // The stored head name resolves to a non-head part, so the first HeadInfo
                        // of the player's gender is used in its place.
                        info = SkinManager.Skins.First(x => x is HeadInfo head && head.gender == currentSkin.gender);
                        infos.Add(info);
                    }
                }
            }

            return new SkinData
                   {
                       gender = currentSkin.gender,
                       hair = currentSkin.hair,
                       hairColor = currentSkin.hairColor,
                       head = currentSkin.head,
                       skins = infos.Select(x => x.name).ToArray()
                   };
        }

        /// <summary>
        /// CurrentSkinChanged is dispatched only after the cache invalidation is awaited.
        /// </summary>
        public static async Task SetCurrentSkin(SkinData data)
        {
            await PlayFabFunctions.SetCurrentSkin(data);

            await currentSkinCache.Invalidate();

            EventBus.Dispatch(new CurrentSkinChanged());
        }

        public static async Task SetCurrentMonster(MonsterType monster)
        {
            await PlayFabFunctions.SetCurrentMonster(monster);

            await currentMonsterCache.Invalidate();
        }

        public static async Task SetDisplayName(string value)
        {
            await PlayFabFunctions.SetDisplayName(value);

            await accountInfoCache.Invalidate();
        }

        /// <summary>
        /// The cache is invalidated after a 1000 ms pause that follows the server call.
        /// </summary>
        public static async Task SetFlag(string value)
        {
            await PlayFabFunctions.SetFlag(value);
            await Task.Delay(1000);
            await flagCache.Invalidate();
        }

        /// <summary>
        /// Throws OperationCanceledException outside the menu scene, so no items are rebuilt during
        /// a match. It produces one GameItem per skin or shop info. Catalog, store and inventory
        /// entries match on storeId or name, with storeId preferred, so an info with storeId
        /// "x_pack" and name "x" takes "x_pack" when both exist.
        /// </summary>
        private static async Task<GameItem[]> BuildGameItems()
        {
            logger.Trace("BuildGameItems");

            if (GameManager.LevelManager.CurrentScene != SceneType.Menu)
            {
                throw new OperationCanceledException("Skip items update on game scene");
            }

            var infos = SkinManager.Skins.Concat(SceneSingleton<ShopManager>.Instance.Infos);
            var items = await catalogCache.GetValue();
            var customItems = await customCatalogCache.GetValue();
            var catalogItems = items.Concat(customItems).ToArray();
            var store = await storeCache.GetValue();
            var inventoryItems = await inventory.GetValue();
            var products = await productsCache.GetValue();
            var ruStoreProducts = await RuStoreBillingManager.Products.GetValue();
            var premiumMembership = await premiumMembershipCache.GetValue();

            return infos
                .Select(info =>
                        {
                            var catalogItem = catalogItems
                                .Where(item => item.ItemId == info.storeId || item.ItemId == info.name)
                                .OrderByDescending(item => item.ItemId == info.storeId)
                                .FirstOrDefault();

                            var storeItem = store.Store
                                .Where(item => item.ItemId == info.storeId || item.ItemId == info.name)
                                .OrderByDescending(item => item.ItemId == info.storeId)
                                .FirstOrDefault();

                            // The store price takes precedence over the catalog price. With
                            // neither entry the price is null.
                            var price = storeItem != null
                                ? SceneSingleton<ShopManager>.Instance.GetPrice(storeItem, store.StoreId)
                                : catalogItem != null
                                    ? SceneSingleton<ShopManager>.Instance.GetPrice(catalogItem)
                                    : null;

                            // Ownership is looked up only for infos that have a catalog item. An
                            // info without one is never reported as owned.
                            var inventoryItem = catalogItem != null
                                ? inventoryItems
                                    .Where(item => item.ItemId == info.storeId || item.ItemId == info.name)
                                    .OrderByDescending(item => item.ItemId == info.storeId)
                                    .FirstOrDefault()
                                : null;

                            // Billing products match on storeId only, never on the info name.
                            var product = products.FirstOrDefault(x => x.definition.id == info.storeId);

                            var ruStoreProduct =
                                ruStoreProducts.FirstOrDefault(x => x.productId == info.storeId);

                            // Membership data is attached only to catalog items whose membership
                            // is "Premium".
                            var membership =
                                catalogItem?.GetMembership() == "Premium"
                                    ? premiumMembership
                                    : null;

                            return new GameItem(info, catalogItem, storeItem, price, inventoryItem, product, ruStoreProduct, membership);
                        }
                )
                .ToArray()!;
        }

        /// <summary>
        /// Takes the last level whose jeton threshold is at or below the current jetons, so the
        /// list must be ordered by threshold. With thresholds 0, 100 and 250 and 180 jetons, the
        /// result is the level at 100. With no match it returns 1.
        /// </summary>
        private static async Task<int> CalculateCharacterCurrentLevel()
        {
            var levels = await levelsCache.GetValue();
            var jeton = await jetonMediator.GetValue();
            var currentLevel = levels.LastOrDefault(x => x.jeton <= jeton)?.level;

            return currentLevel ?? 1;
        }

        private static async Task<int> CalculateUpgradePoints()
        {
            var currentPoints = await currentUpgradePoints.GetValue();
            var spentPoints = await spentUpgradePoints.GetValue();

            return currentPoints - spentPoints;
        }

        /// <summary>
        /// Each skill's value is the config's realValue times the stored level, so realValue 5 at
        /// level 3 gives 15. Single throws if the config has no entry, or more than one, for a
        /// stored skill name. Null skills return empty lists.
        /// </summary>
        private static async Task<CharacterSkills> CalculateCharacterSkills(PlayerSkills skills)
        {
            var humanInfo = await humanUpgradeInfo.GetValue();
            var monsterInfo = await monsterUpgradeInfo.GetValue();
            
            var result = new CharacterSkills();
            
            if (skills != null)
            {
                foreach (var humanSkill in skills.human)
                {
                    var info = humanInfo.Single(x => x.name == humanSkill.name);

                    var characterSkill = new CharacterSkill
                    {
                        name = humanSkill.name,
                        value = info.realValue * humanSkill.level,
                        units = info.realUnits
                    };
                    
                    result.human.Add(characterSkill);
                }

                foreach (var monsterSkill in skills.monster)
                {
                    var info = monsterInfo.Single(x => x.name == monsterSkill.name);

                    var characterSkill = new CharacterSkill
                    {
                        name = monsterSkill.name,
                        value = info.realValue * monsterSkill.level,
                        units = info.realUnits
                    };
                    
                    result.monster.Add(characterSkill);
                }
            }

            return result;
        }

        /// <summary>
        /// True only when the item named "MonsterCoupon" has an inventory entry.
        /// </summary>
        private static bool CalculateMonsterCoupon(GameItem[] items)
        {
            return items.Any(x => x.info.name == "MonsterCoupon" && x.inventoryItem != null);
        }

        /// <summary>
        /// Premium players get their name wrapped in a rich-text color tag. A null or empty name is
        /// returned as it is, without reading premium status.
        /// </summary>
        private static async Task<string> CreateColoredDisplayName()
        {
            var displayName = await UserService.displayName.GetValue();

            if (string.IsNullOrEmpty(displayName))
            {
                return displayName;
            }

            var hasPremium = await UserService.hasPremium.GetValue();

            return hasPremium
                ? $"<color=#FDB515>{displayName}</color>"
                : displayName;
        }

        /// <summary>
        /// True when the stored referrer is a non-empty string.
        /// </summary>
        public static async Task<bool> HasReferrer()
        {
            return !string.IsNullOrEmpty(await referrerCache.GetValue());
        }
    }
}
