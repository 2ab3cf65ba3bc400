/*
 * Wraps the callback-based PlayFab client and data SDK calls in awaitable tasks for login, account
 * linking, title and player data, statistics, store purchases, receipt validation, ads, push
 * registration, device reporting and file upload. Almost every method follows the same pattern: it
 * logs a trace entry, creates a PlayFabPromise, passes that promise's SetResult and SetError to
 * the SDK call as its callbacks, and returns or awaits promise.Task. Some methods then unwrap one
 * field of the response. The login methods share one static set of info-request parameters. File
 * upload chains three calls: initiate, then an HTTP PUT, then finalize, with an abort on a
 * downstream error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Crosstales.Common.Util;
using ElteVan.Mimicry.User.Integrity;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.User.PlayFab.PlayFabTasks;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using Photon.Pun;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.DataModels;
using PlayFab.Internal;
using UnityEngine;
using Generic = System.Collections.Generic;
using Logger = ElteVan.Mimicry.Utility.Logger;
using Object = UnityEngine.Object;
using AbortFileUploadsResponse = PlayFab.DataModels.AbortFileUploadsResponse;
using ExecuteCloudScriptResult = PlayFab.ClientModels.ExecuteCloudScriptResult;
using FinalizeFileUploadsResponse = PlayFab.DataModels.FinalizeFileUploadsResponse;
using InitiateFileUploadsResponse = PlayFab.DataModels.InitiateFileUploadsResponse;
using LoginResult = PlayFab.ClientModels.LoginResult;
using EntityKey = PlayFab.DataModels.EntityKey;
using EmptyResponse = PlayFab.ClientModels.EmptyResponse;
using UnityEngine.Purchasing;
using UserService = ElteVan.Mimicry.User.UserService;

namespace ElteVan.Mimicry.User.PlayFab
{
    public static class PlayFabClientAPIAsync
    {
        /// <summary>
        /// Every login method here sends this same shared instance as its InfoRequestParameters.
        /// The login result therefore carries account info and the three listed title-data keys.
        /// The object itself is mutable, so any change to its properties affects all later logins.
        /// </summary>
        public static readonly GetPlayerCombinedInfoRequestParams loginInfoRequestParams = new()
        {
            GetUserAccountInfo = true,
            GetTitleData = true,
            TitleDataKeys = new List<string>
                {"global_enabled", "min_version", "cloud_script_revisions"}
        };
        
        /// <summary>
        /// The logger is created at Trace level, so every trace call in this class is emitted.
        /// </summary>
        private static readonly Logger logger = Logger.Create(typeof(PlayFabClientAPIAsync), LogLevel.Trace);

        /// <summary>
        /// A static constructor runs before the first access to any member of this class. The hook
        /// is therefore set before any request goes through these wrappers, though only once the
        /// class is first touched.
        /// </summary>
        static PlayFabClientAPIAsync()
        {
            // PlayFab's web requests validate server certificates through NetworkHelper's callback
            // instead of only the default validation.
            PlayFabWebRequest.CustomCertValidationHook = NetworkHelper.RemoteCertificateValidationCallback;
        }

        public static Task<ExecuteCloudScriptResult> ExecuteCloudScript(string name, object args,
            CloudScriptRevisionOption revisionOption, int? specificRevision = null)
        {
            // An absent specific revision is logged as an empty string rather than null.
            logger.Trace("ExecuteCloudScript", name, revisionOption, specificRevision?.ToString() ?? "");
            // The promise's SetResult and SetError act as the SDK's success and error callbacks,
            // and the returned task is settled through them. Every wrapper below uses the same
            // bridge.
            var promise = new PlayFabPromise<ExecuteCloudScriptResult>();
            // GeneratePlayStreamEvent is tied to Debug.isDebugBuild, so PlayStream events for
            // script calls are only requested in debug builds. SpecificRevision matters only when
            // revisionOption selects a specific revision.
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
                {
                    FunctionName = name,
                    FunctionParameter = args,
                    GeneratePlayStreamEvent = Debug.isDebugBuild,
                    RevisionSelection = revisionOption,
                    SpecificRevision = specificRevision
                }, promise.SetResult, promise.SetError
            );

            return promise.Task;
        }

        public static Task<GetUserInventoryResult> GetUserInventory()
        {
            logger.Trace("GetUserInventory");
            var promise = new PlayFabPromise<GetUserInventoryResult>();
            PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), promise.SetResult, promise.SetError);
            return promise.Task;
        }

        /// <summary>
        /// Awaits the full catalog response and returns only its Catalog list.
        /// </summary>
        public static async Task<Generic.List<CatalogItem>> GetCatalogItems()
        {
            logger.Trace("GetCatalogItems");
            var promise = new PlayFabPromise<GetCatalogItemsResult>();
            PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), promise.SetResult, promise.SetError);
            var response = await promise.Task;
            return response.Catalog;
        }

        /// <summary>
        /// Builds its result locally and never calls the server. It always yields store id
        /// "default_store" with an empty item list.
        /// </summary>
        public static async Task<GetStoreItemsResult> GetStoreItems()
        {
            return new GetStoreItemsResult
            {
                StoreId = "default_store",
                Store = new List<StoreItem>()
            };
        }

        /// <summary>
        /// The uint price is cast to int for the request. The method returns only the granted item
        /// instances from the response.
        /// </summary>
        public static async Task<Generic.List<ItemInstance>> PurchaseItem(string itemId, uint price, string coin,
            string storeId)
        {
            logger.Trace("PurchaseItem", itemId, price, coin, storeId);
            var promise = new PlayFabPromise<PurchaseItemResult>();
            PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest
            {
                ItemId = itemId,
                Price = (int) price,
                VirtualCurrency = coin,
                StoreId = storeId
            }, promise.SetResult, promise.SetError);
            var response = await promise.Task;
            return response.Items;
        }

        /// <summary>
        /// Logs a warning with the current platform and returns an already completed empty
        /// fulfillment list. It makes no server call for any platform.
        /// </summary>
        public static Task<Generic.List<PurchaseReceiptFulfillment>> ValidatePurchase(Product product)
        {
            logger.Trace("ValidatePurchase", product.definition.id);
            logger.Warn("ValidatePurchase", "ignored for current platform", Application.platform);
            return Task.FromResult(new Generic.List<PurchaseReceiptFulfillment>());
        }

        /// <summary>
        /// Parses the store receipt to get the Google Play payload json and signature. The price is
        /// sent in minor units: localizedPrice 4.99 times 100 gives 499. The cast truncates, so
        /// 0.999 becomes 99.
        /// </summary>
        private static async Task<Generic.List<PurchaseReceiptFulfillment>> ValidateGooglePlayPurchase(Product product)
        {
            var receipt = GooglePlayReceipt.FromJson(product.receipt);
            var promise = new PlayFabPromise<ValidateGooglePlayPurchaseResult>();
            PlayFabClientAPI.ValidateGooglePlayPurchase(new ValidateGooglePlayPurchaseRequest
                {
                    ReceiptJson = receipt.PayloadData.json,
                    Signature = receipt.PayloadData.signature,
                    PurchasePrice = (uint) (product.metadata.localizedPrice * 100m),
                    CurrencyCode = product.metadata.isoCurrencyCode,
                }, promise.SetResult, promise.SetError
            );
            var result = await promise.Task;
            return result.Fulfillments;
        }

        /// <summary>
        /// This is the Apple counterpart of the Google Play validator. It sends the receipt payload
        /// and the price times 100 cast to int, so 1.99 becomes 199. It returns the fulfillments
        /// from the validation result.
        /// </summary>
        private static async Task<Generic.List<PurchaseReceiptFulfillment>> ValidateIOSReceipt(Product product)
        {
            var receipt = AppleAppStoreReceipt.FromJson(product.receipt);
            var promise = new PlayFabPromise<ValidateIOSReceiptResult>();
            PlayFabClientAPI.ValidateIOSReceipt(new ValidateIOSReceiptRequest
                {
                    ReceiptData = receipt.Payload,
                    PurchasePrice = (int) (product.metadata.localizedPrice * 100m),
                    CurrencyCode = product.metadata.isoCurrencyCode,
                }, promise.SetResult, promise.SetError
            );
            var result = await promise.Task;
            return result.Fulfillments;
        }

        /// <summary>
        /// Opens a purchase order for exactly one unit of itemId in storeId, with a fixed
        /// annotation. The resulting order id is what PayForPurchase and ConfirmPurchase take
        /// afterwards.
        /// </summary>
        public static Task<StartPurchaseResult> StartPurchase(string itemId, string storeId)
        {
            logger.Trace("StartPurchase", itemId, storeId);
            var promise = new PlayFabPromise<StartPurchaseResult>();
            
            PlayFabClientAPI.StartPurchase(new StartPurchaseRequest
                {
                    StoreId = storeId,
                    Items = new Generic.List<ItemPurchaseRequest>
                    {
                        new()
                        {
                            ItemId = itemId,
                            Quantity = 1,
                            Annotation = "Purchased via in-game store",
                        }
                    }
                }, promise.SetResult, promise.SetError
            );

            return promise.Task;
        }

        /// <summary>
        /// Currency is always "RM". Only the provider name "Test" gets a freshly generated GUID as
        /// its transaction id; every other provider sends null.
        /// </summary>
        public static Task<PayForPurchaseResult> PayForPurchase(string orderId, string providerName)
        {
            logger.Trace("PayForPurchase", orderId, providerName);
            var promise = new PlayFabPromise<PayForPurchaseResult>();
            
            PlayFabClientAPI.PayForPurchase(new PayForPurchaseRequest
                {
                    OrderId = orderId,
                    ProviderName = providerName,
                    Currency = "RM",
                    ProviderTransactionId = providerName == "Test" ? Guid.NewGuid().ToString() : null
                }, promise.SetResult, promise.SetError
            );

            return promise.Task;
        }

        /// <summary>
        /// Confirms the order with the given id.
        /// </summary>
        public static Task<ConfirmPurchaseResult> ConfirmPurchase(string orderId)
        {
            logger.Trace("ConfirmPurchase", orderId);
            var promise = new PlayFabPromise<ConfirmPurchaseResult>();
            PlayFabClientAPI.ConfirmPurchase(new ConfirmPurchaseRequest
            {
                OrderId = orderId
            }, promise.SetResult, promise.SetError);
            return promise.Task;
        }

        /// <summary>
        /// Requests a single key and reads it with the dictionary indexer. If the server omits the
        /// key, the indexer throws KeyNotFoundException; no default is returned.
        /// </summary>
        public static async Task<string> GetTitleData(string key)
        {
            logger.Trace("GetTitleData", key);
            var promise = new PlayFabPromise<GetTitleDataResult>();
            PlayFabClientAPI.GetTitleData(new GetTitleDataRequest
            {
                Keys = new List<string> {key}
            }, promise.SetResult, promise.SetError);

            var response = await promise.Task;
            return response.Data[key];
        }

        /// <summary>
        /// Fetches the raw string through the non-generic overload, so a missing key throws there
        /// first. The string is then parsed as JSON into T.
        /// </summary>
        public static async Task<T> GetTitleData<T>(string key)
        {
            var response = await GetTitleData(key);
            return PlayFabJsonUtility.Parse<T>(response);
        }

        /// <summary>
        /// Unlike GetTitleData, a key absent from the response yields defaultValue without parsing.
        /// A present record's Value is parsed as JSON into T.
        /// </summary>
        public static async Task<T> GetUserReadOnlyData<T>(string key, T defaultValue = default)
        {
            logger.Trace("GetUserReadOnlyData", key);
            var promise = new PlayFabPromise<GetUserDataResult>();
            PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest
            {
                Keys = new List<string> {key}
            }, promise.SetResult, promise.SetError);
            var response = await promise.Task;
            return response.Data.TryGetValue(key, out var record)
                ? PlayFabJsonUtility.Parse<T>(record.Value)
                : defaultValue;
        }

        /// <summary>
        /// Takes the first statistic returned, since only one name was requested. An empty result
        /// gives 0.
        /// </summary>
        public static async Task<int> GetPlayerStatistics(string name)
        {
            logger.Trace("GetPlayerStatistics", name);
            var promise = new PlayFabPromise<GetPlayerStatisticsResult>();
            PlayFabClientAPI.GetPlayerStatistics(
                new GetPlayerStatisticsRequest {StatisticNames = new List<string> {name}},
                promise.SetResult, promise.SetError);
            var result = await promise.Task;

            return result.Statistics.FirstOrDefault()?.Value ?? 0;
        }

        /// <summary>
        /// Builds one entry per requested name and matches server statistics by StatisticName.
        /// Example: for names "a" and "b", if the server returns only "a" = 5, the result is {a: 5,
        /// b: 0}. Duplicate names make ToDictionary throw ArgumentException.
        /// </summary>
        public static async Task<Generic.Dictionary<string, int>> GetPlayerStatistics(params string[] names)
        {
            logger.Trace("GetPlayerStatistics", string.Join(", ", names));
            var promise = new PlayFabPromise<GetPlayerStatisticsResult>();
            PlayFabClientAPI.GetPlayerStatistics(
                new GetPlayerStatisticsRequest {StatisticNames = names.ToList()},
                promise.SetResult, promise.SetError);
            var result = await promise.Task;

            return names.ToDictionary(name => name,
                name => result.Statistics.Find(statistic => statistic.StatisticName == name)?.Value ?? 0);
        }

        /// <summary>
        /// Copies the friends list into an array.
        /// </summary>
        public static async Task<FriendInfo[]> GetFriendsList()
        {
            logger.Trace("GetFriendsList");
            var promise = new PlayFabPromise<GetFriendsListResult>();

            PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest(),
                promise.SetResult, promise.SetError);

            var response = await promise.Task;
            return response.Friends.ToArray();
        }

        public static bool IsLoggedIn()
        {
            return PlayFabClientAPI.IsClientLoggedIn();
        }

        /// <summary>
        /// The password is passed through ToLogString before logging rather than logged directly.
        /// The title id comes from PlayFabSettings.
        /// </summary>
        public static Task<LoginResult> LoginWithEmailAddress(string email, string password)
        {
            logger.Trace("LoginWithEmailAddress", email, password.ToLogString());
            var promise = new PlayFabPromise<LoginResult>();

            PlayFabClientAPI.LoginWithEmailAddress(new LoginWithEmailAddressRequest
            {
                TitleId = PlayFabSettings.TitleId,
                Email = email,
                Password = password,
                InfoRequestParameters = loginInfoRequestParams,
            }, promise.SetResult, promise.SetError);

            return promise.Task;
        }

        /// <summary>
        /// RequireBothUsernameAndEmail is false, so registration proceeds with email and password
        /// and no username.
        /// </summary>
        public static Task<RegisterPlayFabUserResult> RegisterPlayFabUser(string email, string password)
        {
            logger.Trace("RegisterPlayFabUser", email, password.ToLogString());
            var promise = new PlayFabPromise<RegisterPlayFabUserResult>();

            PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest
            {
                Email = email,
                Password = password,
                RequireBothUsernameAndEmail = false
            }, promise.SetResult, promise.SetError);

            return promise.Task;
        }

        /// <summary>
        /// The trace logs email and password, not the username.
        /// </summary>
        public static Task<AddUsernamePasswordResult> AddEmailPassword(string username, string email, string password)
        {
            logger.Trace("AddEmailPassword", email, password.ToLogString());
            var promise = new PlayFabPromise<AddUsernamePasswordResult>();

            PlayFabClientAPI.AddUsernamePassword(new AddUsernamePasswordRequest
            {
                Username = username,
                Email = email,
                Password = password,
            }, promise.SetResult, promise.SetError);

            return promise.Task;
        }

        public static Task<SendAccountRecoveryEmailResult> SendAccountRecoveryEmail(string email)
        {
            logger.Trace("SendAccountRecoveryEmail", email);
            var promise = new PlayFabPromise<SendAccountRecoveryEmailResult>();

            PlayFabClientAPI.SendAccountRecoveryEmail(new SendAccountRecoveryEmailRequest
            {
                TitleId = PlayFabSettings.TitleId,
                Email = email,
            }, promise.SetResult, promise.SetError);

            return promise.Task;
        }

        /// <summary>
        /// The createAccount flag decides whether an unknown custom id creates a new account or
        /// fails the login. The log entry records which case was used.
        /// </summary>
        public static Task<LoginResult> LoginWithCustomID(string token, bool createAccount)
        {
            logger.Trace("LoginWithCustomID", token.ToLogString(), createAccount ? "w/ register" : "w/o register");
            var promise = new PlayFabPromise<LoginResult>();

            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest
            {
                TitleId = PlayFabSettings.TitleId,
                CustomId = token,
                CreateAccount = createAccount,
                InfoRequestParameters = loginInfoRequestParams,
            }, promise.SetResult, promise.SetError);

            return promise.Task;
        }

        /// <summary>
        /// Links the custom id to the currently logged-in account and awaits the result before
        /// returning it.
        /// </summary>
        public static async Task<LinkCustomIDResult> LinkCustomID(string token)
        {
            logger.Trace("LinkCustomID", token.ToLogString());
            var promise = new PlayFabPromise<LinkCustomIDResult>();

            PlayFabClientAPI.LinkCustomID(new LinkCustomIDRequest
            {
                CustomId = token,
            }, promise.SetResult, promise.SetError);

            return await promise.Task;
        }

        /// <summary>
        /// Marked obsolete in favour of LoginWithGooglePlayGamesServices below, which takes the
        /// same arguments and the same info parameters.
        /// </summary>
        [Obsolete("LoginWithGooglePlayGamesServices")]
        public static Task<LoginResult> LoginWithGoogleAccount(string serverAuthCode, bool loginOrCreate)
        {
            logger.Trace("LoginWithGoogleAccount", serverAuthCode.ToLogString(),
                loginOrCreate ? "w/ create" : "w/o create");
            var promise = new PlayFabPromise<LoginResult>();

            PlayFabClientAPI.LoginWithGoogleAccount(new LoginWithGoogleAccountRequest
            {
                TitleId = PlayFabSettings.TitleId,
                ServerAuthCode = serverAuthCode,
                CreateAccount = loginOrCreate,
                InfoRequestParameters = loginInfoRequestParams,
            }, promise.SetResult, promise.SetError);

            return promise.Task;
        }

        /// <summary>
        /// loginOrCreate maps directly to CreateAccount.
        /// </summary>
        public static Task<LoginResult> LoginWithGooglePlayGamesServices(string serverAuthCode, bool loginOrCreate)
        {
            logger.Trace("LoginWithGooglePlayGamesServices", serverAuthCode.ToLogString(),
                loginOrCreate ? "w/ create" : "w/o create");
            var promise = new PlayFabPromise<LoginResult>();

            PlayFabClientAPI.LoginWithGooglePlayGamesServices(new LoginWithGooglePlayGamesServicesRequest
            {
                TitleId = PlayFabSettings.TitleId,
                ServerAuthCode = serverAuthCode,
                CreateAccount = loginOrCreate,
                InfoRequestParameters = loginInfoRequestParams,
            }, promise.SetResult, promise.SetError);

            return promise.Task;
        }

        /// <summary>
        /// Links a Play Games server auth code to the account already logged in. It requests no
        /// login info.
        /// </summary>
        public static Task<LinkGooglePlayGamesServicesAccountResult> LinkGooglePlayGamesServicesAccount(
            string serverAuthCode)
        {
            logger.Trace("LinkGooglePlayGamesServicesAccount", serverAuthCode.ToLogString());
            var promise = new PlayFabPromise<LinkGooglePlayGamesServicesAccountResult>();

            PlayFabClientAPI.LinkGooglePlayGamesServicesAccount(new LinkGooglePlayGamesServicesAccountRequest
            {
                ServerAuthCode = serverAuthCode,
            }, promise.SetResult, promise.SetError);

            return promise.Task;
        }

        /// <summary>
        /// CreateAccount is always true, so an unknown Apple identity creates a new account.
        /// </summary>
        public static Task<LoginResult> LoginWithApple(string identityToken)
        {
            logger.Trace("LoginWithApple", identityToken.ToLogString());
            var promise = new PlayFabPromise<LoginResult>();

            PlayFabClientAPI.LoginWithApple(new LoginWithAppleRequest
            {
                TitleId = PlayFabSettings.TitleId,
                IdentityToken = identityToken,
                CreateAccount = true,
                InfoRequestParameters = loginInfoRequestParams,
            }, promise.SetResult, promise.SetError);

            return promise.Task;
        }

        /// <summary>
        /// Links the Apple identity token to the current account.
        /// </summary>
        public static Task<EmptyResult> LinkApple(string identityToken)
        {
            logger.Trace("LinkApple", identityToken.ToLogString());
            var promise = new PlayFabPromise<EmptyResult>();

            PlayFabClientAPI.LinkApple(new LinkAppleRequest
            {
                IdentityToken = identityToken,
            }, promise.SetResult, promise.SetError);

            return promise.Task;
        }

        /// <summary>
        /// ForceLink is true, so the ticket is linked even if it is already linked to another
        /// account.
        /// </summary>
        public static Task<LinkSteamAccountResult> LinkSteamAccount(string steamTicket)
        {
            logger.Trace("LinkSteamAccount", steamTicket.ToLogString());
            var promise = new PlayFabPromise<LinkSteamAccountResult>();

            PlayFabClientAPI.LinkSteamAccount(new LinkSteamAccountRequest
            {
                SteamTicket = steamTicket,
                ForceLink = true,
            }, promise.SetResult, promise.SetError);

            return promise.Task;
        }

        /// <summary>
        /// Sends an empty request. The SDK applies it to the logged-in player.
        /// </summary>
        public static Task<UnlinkSteamAccountResult> UnlinkSteamAccount()
        {
            logger.Trace("UnlinkSteamAccount");
            var promise = new PlayFabPromise<UnlinkSteamAccountResult>();

            PlayFabClientAPI.UnlinkSteamAccount(new UnlinkSteamAccountRequest
            {
            }, promise.SetResult, promise.SetError);

            return promise.Task;
        }

        /// <summary>
        /// The playFabId argument is only logged. The token is requested for the Photon realtime
        /// app id read from PhotonNetwork's server settings.
        /// </summary>
        public static async Task<GetPhotonAuthenticationTokenResult> GetPhotonAuthenticationToken(string playFabId)
        {
            logger.Trace("GetPhotonAuthenticationToken", playFabId);
            var promise = new PlayFabPromise<GetPhotonAuthenticationTokenResult>();
            PlayFabClientAPI.GetPhotonAuthenticationToken(new GetPhotonAuthenticationTokenRequest
            {
                PhotonApplicationId = PhotonNetwork.PhotonServerSettings.AppSettings.AppIdRealtime
            }, promise.SetResult, promise.SetError);
            return await promise.Task;
        }

        /// <summary>
        /// Returns only the AccountInfo part of the response.
        /// </summary>
        public static async Task<UserAccountInfo> GetAccountInfo()
        {
            logger.Trace("GetAccountInfo");
            var promise = new PlayFabPromise<GetAccountInfoResult>();
            PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest(), promise.SetResult, promise.SetError);
            return (await promise.Task).AccountInfo;
        }

        public static async Task<PlayerProfileModel> GetPlayerProfile()
        {
            logger.Trace("GetPlayerProfile");
            var promise = new PlayFabPromise<GetPlayerProfileResult>();
            PlayFabClientAPI.GetPlayerProfile(new GetPlayerProfileRequest(), promise.SetResult,
                promise.SetError);
            return (await promise.Task).PlayerProfile;
        }

        /// <summary>
        /// Unlike the login calls, this one lets the caller choose which parts of the combined info
        /// to request.
        /// </summary>
        public static async Task<GetPlayerCombinedInfoResultPayload> GetPlayerCombinedInfo(
            GetPlayerCombinedInfoRequestParams @params)
        {
            logger.Trace("GetPlayerCombinedInfo");
            var promise = new PlayFabPromise<GetPlayerCombinedInfoResult>();
            PlayFabClientAPI.GetPlayerCombinedInfo(new GetPlayerCombinedInfoRequest {InfoRequestParameters = @params}, promise.SetResult, promise.SetError);
            return (await promise.Task).InfoResultPayload;
        }

        /// <summary>
        /// Clears the credentials the PlayFab client holds, which affects what IsLoggedIn reports
        /// afterwards.
        /// </summary>
        public static void ForgetAllCredentials()
        {
            logger.Trace("ForgetAllCredentials");
            PlayFabClientAPI.ForgetAllCredentials();
        }

        /// <summary>
        /// Requests placements for a fixed app id and returns them as an array.
        /// </summary>
        public static async Task<AdPlacementDetails[]> GetAdPlacements()
        {
            logger.Trace("GetAdPlacements");
            var promise = new PlayFabPromise<GetAdPlacementsResult>();
            PlayFabClientAPI.GetAdPlacements(
                new GetAdPlacementsRequest {AppId = "com.example.horror.online"},
                promise.SetResult, promise.SetError
            );

            var response = await promise.Task;
            return response.AdPlacements.ToArray();
        }

        /// <summary>
        /// Reports one ad activity for a placement and reward pair and returns the raw result.
        /// </summary>
        public static Task<ReportAdActivityResult> ReportAdActivity(AdActivity activity, string placementId,
            string rewardId)
        {
            logger.Trace("ReportAdActivity", placementId, rewardId);
            var promise = new PlayFabPromise<ReportAdActivityResult>();
            PlayFabClientAPI.ReportAdActivity(new ReportAdActivityRequest
                {
                    Activity = activity,
                    PlacementId = placementId,
                    RewardId = rewardId
                }, promise.SetResult, promise.SetError
            );
            return promise.Task;
        }

        /// <summary>
        /// Logs the server's DebugResults before returning only RewardResults.
        /// </summary>
        public static async Task<AdRewardResults> RewardAdActivity(string placementId, string rewardId)
        {
            logger.Trace("RewardAdActivity", placementId, rewardId);
            var promise = new PlayFabPromise<RewardAdActivityResult>();
            PlayFabClientAPI.RewardAdActivity(
                new RewardAdActivityRequest
                {
                    PlacementId = placementId,
                    RewardId = rewardId
                }, promise.SetResult, promise.SetError
            );

            var response = await promise.Task;
            logger.Trace("RewardAdActivity", response.DebugResults.ToString(", "));
            return response.RewardResults;
        }

        /// <summary>
        /// A confirmation push is requested only in debug builds. The method awaits the call, so
        /// failures surface to the caller, but it discards the result.
        /// </summary>
        public static async Task AndroidDevicePushNotificationRegistration(string deviceToken)
        {
            logger.Trace("AndroidDevicePushNotificationRegistration", deviceToken.ToLogString());
            var promise = new PlayFabPromise<AndroidDevicePushNotificationRegistrationResult>();
            PlayFabClientAPI.AndroidDevicePushNotificationRegistration(new AndroidDevicePushNotificationRegistrationRequest
            {
                DeviceToken = deviceToken,
                SendPushNotificationConfirmation = Debug.isDebugBuild,
                ConfirmationMessage = "Push notifications registered successfully",
            }, promise.SetResult, promise.SetError
            );
            await promise.Task;
        }

        /// <summary>
        /// This is the iOS counterpart of the Android registration above, with the same debug-only
        /// confirmation push.
        /// </summary>
        public static async Task RegisterForIOSPushNotification(string deviceToken)
        {
            logger.Trace("RegisterForIOSPushNotification", deviceToken.ToLogString());
            var promise = new PlayFabPromise<RegisterForIOSPushNotificationResult>();
            PlayFabClientAPI.RegisterForIOSPushNotification(new RegisterForIOSPushNotificationRequest
            {
                DeviceToken = deviceToken,
                SendPushNotificationConfirmation = Debug.isDebugBuild,
                ConfirmationMessage = "Push notifications registered successfully",
            }, promise.SetResult, promise.SetError
            );
            await promise.Task;
        }

        /// <summary>
        /// It writes no trace entry. The device info dictionary comes from MimicryDataGatherer
        /// built with the given bundle.
        /// </summary>
        public static Task ReportDeviceInfo(BundleInfo bundle)
        {
            var promise = new PlayFabPromise<EmptyResponse>();
            
            PlayFabClientAPI.ReportDeviceInfo(
                new DeviceInfoRequest
                {
                    Info = new MimicryDataGatherer(bundle).ToDictionary()
                }, promise.SetResult, promise.SetError);

            return promise.Task;
        }

        /// <summary>
        /// The steps must run in this order. Initiating yields the upload URL, the content is PUT
        /// to that URL, and finalizing commits the file.
        /// </summary>
        public static async Task UploadFile(string fileName, string content)
        {
            logger.Trace("UploadFile", fileName, content.Length);
            try
            {
                // This call reserves the upload for the current user entity and returns the URL
                // that the PUT targets.
                var url = await InitiateFileUploads(fileName);
                var result = await PlayFabHttpAsync.Put(url, content);
                logger.Trace("UploadFile", "result:", result);
                
                // Finalizing runs only after the PUT returns. Without it the uploaded content is
                // not committed.
                await FinalizeFileUploads(fileName);
            }
            catch (PlayFabException exception) when (exception.Error.Error == PlayFabErrorCode.DownStreamError)
            {
                await AbortFileUploads(fileName);
                // The bare throw rethrows the original exception with its stack trace, after the
                // abort completes.
                throw;
            }
        }

        /// <summary>
        /// Exactly one file name is requested, so the first upload detail is the one for fileName.
        /// The entity key is read from UserService each time the method is called.
        /// </summary>
        private static async Task<string> InitiateFileUploads(string fileName)
        {
            logger.Trace("InitiateFileUploads", fileName);
            var promise = new PlayFabPromise<InitiateFileUploadsResponse>();

            PlayFabDataAPI.InitiateFileUploads(new InitiateFileUploadsRequest
                {
                    FileNames = new List<string> { fileName },
                    Entity = new EntityKey
                    {
                        Id = UserService.UserEntityKey.Id,
                        Type = UserService.UserEntityKey.Type
                    }
                },
                promise.SetResult, promise.SetError);

            var response = await promise.Task;
            // An empty UploadDetails list would make this index throw.
            return response.UploadDetails[0].UploadUrl;
        }

        /// <summary>
        /// Finalizes the same single file for the same user entity that the upload was initiated
        /// for.
        /// </summary>
        private static async Task FinalizeFileUploads(string fileName)
        {
            logger.Trace("FinalizeFileUploads", fileName);
            var promise = new PlayFabPromise<FinalizeFileUploadsResponse>();

            PlayFabDataAPI.FinalizeFileUploads(new FinalizeFileUploadsRequest
                {
                    FileNames = new List<string> { fileName },
                    Entity = new EntityKey
                    {
                        Id = UserService.UserEntityKey.Id,
                        Type = UserService.UserEntityKey.Type
                    }
                },
                promise.SetResult, promise.SetError);

            await promise.Task;
        }

        /// <summary>
        /// Cancels the pending upload of this file for the current user entity. It returns the task
        /// directly, and UploadFile awaits it before rethrowing.
        /// </summary>
        private static Task<AbortFileUploadsResponse> AbortFileUploads(string fileName)
        {
            logger.Trace("AbortFileUploads", fileName);
            var promise = new PlayFabPromise<AbortFileUploadsResponse>();

            PlayFabDataAPI.AbortFileUploads(new AbortFileUploadsRequest
                {
                    Entity = new EntityKey
                    {
                        Id = UserService.UserEntityKey.Id,
                        Type = UserService.UserEntityKey.Type
                    },
                    FileNames = new List<string> { fileName }
                },
                promise.SetResult, promise.SetError);

            return promise.Task;
        }
    }
}
