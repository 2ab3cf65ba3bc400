// Stand-in for the PlayFab client and entity-data APIs: a working replacement; every call is answered by
// the local store (PlayFabStore) and its callback is posted to the caller's SynchronizationContext.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.DataModels;
using PlayFab.Internal;
using PlayFab.Json;
using PlayFab.SharedModels;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn() => PlayFabStore.IsLoggedIn;

        public static void ForgetAllCredentials() => PlayFabStore.Logout();

        /// <summary>
        /// Unlike the SDK, which sends an HTTP request and runs the callback when the reply
        /// arrives, this stub answers at once under PlayFabStore.Lock and defers only the callback.
        /// An exception other than PlayFabStoreException escapes to the caller here and never
        /// reaches errorCallback.
        /// </summary>
        internal static void Call<TResult>(string endpoint, PlayFabRequestCommon request, Action<TResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData, Func<TResult> handler, bool needsLogin = true)
            where TResult : PlayFabResultCommon
        {
            var context = System.Threading.SynchronizationContext.Current;
            TResult result = null;
            PlayFabError error = null;
            try
            {
                lock (PlayFabStore.Lock)
                {
                    // The SDK throws a PlayFabException at the call itself when the client is not
                    // logged in. This stub instead sends errorCallback a NotAuthenticated error
                    // with HTTP code 401.
                    if (needsLogin && !PlayFabStore.IsLoggedIn)
                    {
                        throw new PlayFabStoreException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                    }
                    // Through JSON and back, as over the wire: the caller never shares the store's objects.
                    result = PlayFabSimpleJson.DeserializeObject<TResult>(PlayFabSimpleJson.SerializeObject(handler()));
                    PlayFabStore.Save();
                }
                result.Request = request;
                result.CustomData = customData;
            }
            catch (PlayFabStoreException e)
            {
                error = new PlayFabError
                {
                    ApiEndpoint = endpoint,
                    HttpCode = e.Code == PlayFabErrorCode.NotAuthenticated ? 401 : 400,
                    HttpStatus = e.Code == PlayFabErrorCode.NotAuthenticated ? "Unauthorized" : "BadRequest",
                    Error = e.Code,
                    ErrorMessage = e.Message,
                    ErrorDetails = e.Details,
                    CustomData = customData
                };
            }
            PlayFabHttp.Post(context, () =>
            {
                if (error == null)
                {
                    resultCallback?.Invoke(result);
                }
                else
                {
                    errorCallback?.Invoke(error);
                }
            });
        }

        /// <summary>
        /// extraHeaders is ignored here and by every method below, while the SDK adds them to the
        /// HTTP request.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/LoginWithCustomID", request, resultCallback, errorCallback, customData, () => PlayFabStore.LoginWithCustomId(request), false);

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/LoginWithEmailAddress", request, resultCallback, errorCallback, customData, () => PlayFabStore.LoginWithEmail(request), false);

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/RegisterPlayFabUser", request, resultCallback, errorCallback, customData, () => PlayFabStore.Register(request), false);

        public static void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request, Action<SendAccountRecoveryEmailResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/SendAccountRecoveryEmail", request, resultCallback, errorCallback, customData, () => PlayFabStore.SendRecoveryEmail(request), false);

        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call<LoginResult>("/Client/LoginWithGoogleAccount", request, resultCallback, errorCallback, customData, () => PlayFabStore.NotConfigured<LoginResult>("Google"), false);

        public static void LoginWithGooglePlayGamesServices(LoginWithGooglePlayGamesServicesRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call<LoginResult>("/Client/LoginWithGooglePlayGamesServices", request, resultCallback, errorCallback, customData, () => PlayFabStore.NotConfigured<LoginResult>("Google Play Games"), false);

        public static void LoginWithApple(LoginWithAppleRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call<LoginResult>("/Client/LoginWithApple", request, resultCallback, errorCallback, customData, () => PlayFabStore.NotConfigured<LoginResult>("Apple"), false);

        public static void LinkGooglePlayGamesServicesAccount(LinkGooglePlayGamesServicesAccountRequest request, Action<LinkGooglePlayGamesServicesAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call<LinkGooglePlayGamesServicesAccountResult>("/Client/LinkGooglePlayGamesServicesAccount", request, resultCallback, errorCallback, customData, () => PlayFabStore.NotConfigured<LinkGooglePlayGamesServicesAccountResult>("Google Play Games"));

        public static void LinkApple(LinkAppleRequest request, Action<EmptyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call<EmptyResult>("/Client/LinkApple", request, resultCallback, errorCallback, customData, () => PlayFabStore.NotConfigured<EmptyResult>("Apple"));

        public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/AddUsernamePassword", request, resultCallback, errorCallback, customData, () => PlayFabStore.AddUsernamePassword(request));

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/LinkCustomID", request, resultCallback, errorCallback, customData, () => PlayFabStore.LinkCustomId(request));

        public static void LinkSteamAccount(LinkSteamAccountRequest request, Action<LinkSteamAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/LinkSteamAccount", request, resultCallback, errorCallback, customData, () => PlayFabStore.LinkSteam(request));

        public static void UnlinkSteamAccount(UnlinkSteamAccountRequest request, Action<UnlinkSteamAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/UnlinkSteamAccount", request, resultCallback, errorCallback, customData, PlayFabStore.UnlinkSteam);

        /// <summary>
        /// The SDK returns a token issued for Photon. This stub hands back the session ticket and
        /// ignores the request's PhotonApplicationId.
        /// </summary>
        public static void GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest request, Action<GetPhotonAuthenticationTokenResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/GetPhotonAuthenticationToken", request, resultCallback, errorCallback, customData,
                () => new GetPhotonAuthenticationTokenResult { PhotonCustomAuthenticationToken = PlayFabStore.Session.ClientSessionTicket });

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/GetAccountInfo", request, resultCallback, errorCallback, customData,
                () => new GetAccountInfoResult { AccountInfo = PlayFabStore.AccountInfo(PlayFabStore.Current) });

        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/GetPlayerProfile", request, resultCallback, errorCallback, customData, PlayFabStore.GetProfile);

        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/GetPlayerCombinedInfo", request, resultCallback, errorCallback, customData, () => new GetPlayerCombinedInfoResult
            {
                PlayFabId = PlayFabStore.Current.PlayFabId,
                InfoResultPayload = PlayFabStore.Payload(PlayFabStore.Current, request.InfoRequestParameters)
            });

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/GetTitleData", request, resultCallback, errorCallback, customData,
                () => new GetTitleDataResult { Data = PlayFabStore.Pick(PlayFabStore.Title.TitleData, request.Keys) });

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/GetUserReadOnlyData", request, resultCallback, errorCallback, customData, () => PlayFabStore.GetUserData(request, true));

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/GetPlayerStatistics", request, resultCallback, errorCallback, customData, () => PlayFabStore.GetStatistics(request));

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/GetFriendsList", request, resultCallback, errorCallback, customData, PlayFabStore.GetFriends);

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/GetUserInventory", request, resultCallback, errorCallback, customData, () => new GetUserInventoryResult
            {
                Inventory = PlayFabStore.Current.Inventory,
                VirtualCurrency = PlayFabStore.Current.Currencies
            });

        /// <summary>
        /// The request's CatalogVersion is ignored, so every call gets the one title catalog,
        /// whereas the SDK reads the named catalog version.
        /// </summary>
        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/GetCatalogItems", request, resultCallback, errorCallback, customData,
                () => new GetCatalogItemsResult { Catalog = PlayFabStore.Title.Catalog });

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/PurchaseItem", request, resultCallback, errorCallback, customData, () => PlayFabStore.PurchaseItem(request));

        public static void StartPurchase(StartPurchaseRequest request, Action<StartPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/StartPurchase", request, resultCallback, errorCallback, customData, () => PlayFabStore.StartPurchase(request));

        public static void PayForPurchase(PayForPurchaseRequest request, Action<PayForPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/PayForPurchase", request, resultCallback, errorCallback, customData, () => PlayFabStore.PayForPurchase(request));

        public static void ConfirmPurchase(ConfirmPurchaseRequest request, Action<ConfirmPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/ConfirmPurchase", request, resultCallback, errorCallback, customData, () => PlayFabStore.ConfirmPurchase(request));

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call<ValidateGooglePlayPurchaseResult>("/Client/ValidateGooglePlayPurchase", request, resultCallback, errorCallback, customData, PlayFabStore.Unpaid<ValidateGooglePlayPurchaseResult>);

        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request, Action<ValidateIOSReceiptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call<ValidateIOSReceiptResult>("/Client/ValidateIOSReceipt", request, resultCallback, errorCallback, customData, PlayFabStore.Unpaid<ValidateIOSReceiptResult>);

        public static void GetAdPlacements(GetAdPlacementsRequest request, Action<GetAdPlacementsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/GetAdPlacements", request, resultCallback, errorCallback, customData, PlayFabStore.GetAdPlacements);

        /// <summary>
        /// Nothing is recorded here: the SDK reports the ad activity to PlayFab, but the stub only
        /// returns an empty result.
        /// </summary>
        public static void ReportAdActivity(ReportAdActivityRequest request, Action<ReportAdActivityResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/ReportAdActivity", request, resultCallback, errorCallback, customData, () => new ReportAdActivityResult());

        public static void RewardAdActivity(RewardAdActivityRequest request, Action<RewardAdActivityResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/RewardAdActivity", request, resultCallback, errorCallback, customData, () => PlayFabStore.RewardAd(request));

        public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call<AndroidDevicePushNotificationRegistrationResult>("/Client/AndroidDevicePushNotificationRegistration", request, resultCallback, errorCallback, customData, () => PlayFabStore.NotConfigured<AndroidDevicePushNotificationRegistrationResult>("Push notification"));

        public static void RegisterForIOSPushNotification(RegisterForIOSPushNotificationRequest request, Action<RegisterForIOSPushNotificationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call<RegisterForIOSPushNotificationResult>("/Client/RegisterForIOSPushNotification", request, resultCallback, errorCallback, customData, () => PlayFabStore.NotConfigured<RegisterForIOSPushNotificationResult>("Push notification"));

        public static void ReportDeviceInfo(DeviceInfoRequest request, Action<EmptyResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/ReportDeviceInfo", request, resultCallback, errorCallback, customData, () =>
            {
                PlayFabStore.Current.DeviceReports.Add(request.Info);
                return new EmptyResponse();
            });

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Call("/Client/ExecuteCloudScript", request, resultCallback, errorCallback, customData, () => CloudScript.Execute(request));
    }

    public static class PlayFabDataAPI
    {
        /// <summary>
        /// The SDK requires an entity login for these calls, but here Call checks only the client
        /// login.
        /// </summary>
        public static void InitiateFileUploads(InitiateFileUploadsRequest request, Action<InitiateFileUploadsResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            PlayFabClientAPI.Call("/File/InitiateFileUploads", request, resultCallback, errorCallback, customData, () => PlayFabStore.InitiateUploads(request));

        public static void FinalizeFileUploads(FinalizeFileUploadsRequest request, Action<FinalizeFileUploadsResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            PlayFabClientAPI.Call("/File/FinalizeFileUploads", request, resultCallback, errorCallback, customData, () => PlayFabStore.FinishUploads<FinalizeFileUploadsResponse>(request.Entity, request.FileNames, true));

        public static void AbortFileUploads(AbortFileUploadsRequest request, Action<AbortFileUploadsResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            PlayFabClientAPI.Call("/File/AbortFileUploads", request, resultCallback, errorCallback, customData, () => PlayFabStore.FinishUploads<AbortFileUploadsResponse>(request.Entity, request.FileNames, false));
    }
}
