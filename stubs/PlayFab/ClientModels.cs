// Stand-in for PlayFab.ClientModels (request and result shapes of the client API): a plain stand-in.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    public enum CloudScriptRevisionOption { Live, Latest, Specific }

    public enum TransactionStatus
    {
        CreateCart, Init, Approved, Succeeded, FailedByProvider, DisputePending, RefundPending, Refunded,
        RefundFailed, ChargedBack, FailedByUber, FailedByPlayFab, Revoked, TradePending, Traded, Upgraded,
        StackPending, Stacked, Other, Failed
    }

    public enum AdActivity { Opened, Closed, Start, End }

    public class EntityKey { public string Id; public string Type; }

    public class EmptyResponse : PlayFabResultCommon { }
    public class EmptyResult : PlayFabResultCommon { }

    /// <summary>
    /// The PlayFab SDK's request classes, this one included, also carry a CustomTags dictionary;
    /// none of the requests in this stub has that field.
    /// </summary>
    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
        public CloudScriptRevisionOption? RevisionSelection;
        public int? SpecificRevision;
    }

    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public int APIRequestsIssued;
        public ScriptExecutionError Error;
        public double ExecutionTimeSeconds;
        public string FunctionName;
        public object FunctionResult;
        public bool? FunctionResultTooLarge;
        public int HttpRequestsIssued;
        public List<LogStatement> Logs;
        public bool? LogsTooLarge;
        public int Revision;
    }

    public class LogStatement { public object Data; public string Level; public string Message; }

    public class ScriptExecutionError { public string Error; public string Message; public string StackTrace; }

    public class ItemInstance
    {
        public string Annotation;
        public List<string> BundleContents;
        public string BundleParent;
        public string CatalogVersion;
        public Dictionary<string, string> CustomData;
        public string DisplayName;
        public DateTime? Expiration;
        public string ItemClass;
        public string ItemId;
        public string ItemInstanceId;
        public DateTime? PurchaseDate;
        public int? RemainingUses;
        public string UnitCurrency;
        public uint UnitPrice;
        public int? UsesIncrementedBy;
    }

    public class CatalogItemConsumableInfo { public uint? UsageCount; public uint? UsagePeriod; public string UsagePeriodGroup; }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public List<string> BundledResultTables;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class CatalogItem
    {
        public CatalogItemBundleInfo Bundle;
        public string CatalogVersion;
        public CatalogItemConsumableInfo Consumable;
        public string CustomData;
        public string Description;
        public string DisplayName;
        public bool IsStackable;
        public string ItemClass;
        public string ItemId;
        public Dictionary<string, uint> RealCurrencyPrices;
        public List<string> Tags;
        public Dictionary<string, uint> VirtualCurrencyPrices;
    }

    public class StoreItem
    {
        public object CustomData;
        public uint? DisplayPosition;
        public string ItemId;
        public Dictionary<string, uint> RealCurrencyPrices;
        public Dictionary<string, uint> VirtualCurrencyPrices;
    }

    public class GetUserInventoryRequest : PlayFabRequestCommon { }

    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    public class GetCatalogItemsRequest : PlayFabRequestCommon { public string CatalogVersion; }
    public class GetCatalogItemsResult : PlayFabResultCommon { public List<CatalogItem> Catalog; }

    public class GetStoreItemsRequest : PlayFabRequestCommon { public string CatalogVersion; public string StoreId; }

    /// <summary>
    /// The PlayFab SDK's GetStoreItemsResult also has MarketingData and Source fields, which this
    /// stub leaves out.
    /// </summary>
    public class GetStoreItemsResult : PlayFabResultCommon
    {
        public string CatalogVersion;
        public List<StoreItem> Store;
        public string StoreId;
    }

    public class PurchaseItemRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
        public string ItemId;
        public int Price;
        public string StoreId;
        public string VirtualCurrency;
    }

    public class PurchaseItemResult : PlayFabResultCommon { public List<ItemInstance> Items; }

    public class PurchaseReceiptFulfillment
    {
        public List<ItemInstance> FulfilledItems;
        public string RecordedPriceSKU;
        public double? RecordedTransactionTotal;
    }

    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon
    {
        public string CurrencyCode;
        public uint? PurchasePrice;
        public string ReceiptJson;
        public string Signature;
    }

    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon { public List<PurchaseReceiptFulfillment> Fulfillments; }

    public class ValidateIOSReceiptRequest : PlayFabRequestCommon
    {
        public string CurrencyCode;
        public int PurchasePrice;
        public string ReceiptData;
    }

    public class ValidateIOSReceiptResult : PlayFabResultCommon { public List<PurchaseReceiptFulfillment> Fulfillments; }

    public class ItemPurchaseRequest
    {
        public string Annotation;
        public string ItemId;
        public uint Quantity;
        public List<string> UpgradeFromItems;
    }

    public class StartPurchaseRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
        public List<ItemPurchaseRequest> Items;
        public string StoreId;
    }

    public class CartItem
    {
        public string Description;
        public string DisplayName;
        public string ItemClass;
        public string ItemId;
        public Dictionary<string, uint> VirtualCurrencyPrices;
    }

    public class PaymentOption
    {
        public string Currency;
        public uint Price;
        public string ProviderName;
        public uint StoreCredit;
    }

    public class StartPurchaseResult : PlayFabResultCommon
    {
        public List<CartItem> Contents;
        public string OrderId;
        public List<PaymentOption> PaymentOptions;
        public Dictionary<string, int> VirtualCurrencyBalances;
    }

    public class PayForPurchaseRequest : PlayFabRequestCommon
    {
        public string Currency;
        public string OrderId;
        public string ProviderName;
        public string ProviderTransactionId;
    }

    public class PayForPurchaseResult : PlayFabResultCommon
    {
        public uint CreditApplied;
        public string OrderId;
        public string ProviderData;
        public string ProviderToken;
        public string PurchaseConfirmationPageURL;
        public string PurchaseCurrency;
        public uint PurchasePrice;
        public TransactionStatus? Status;
        public Dictionary<string, int> VCAmount;
        public Dictionary<string, int> VirtualCurrency;
    }

    public class ConfirmPurchaseRequest : PlayFabRequestCommon { public string OrderId; }

    public class ConfirmPurchaseResult : PlayFabResultCommon
    {
        public List<ItemInstance> Items;
        public string OrderId;
        public DateTime PurchaseDate;
    }

    public class GetTitleDataRequest : PlayFabRequestCommon { public List<string> Keys; }
    public class GetTitleDataResult : PlayFabResultCommon { public Dictionary<string, string> Data; }

    public enum UserDataPermission { Private, Public }

    public class UserDataRecord { public DateTime LastUpdated; public UserDataPermission? Permission; public string Value; }

    public class GetUserDataRequest : PlayFabRequestCommon { public List<string> Keys; public string PlayFabId; }

    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
        public uint DataVersion;
    }

    public class StatisticValue { public string StatisticName; public int Value; public uint Version; }

    public class GetPlayerStatisticsRequest : PlayFabRequestCommon { public List<string> StatisticNames; }
    public class GetPlayerStatisticsResult : PlayFabResultCommon { public List<StatisticValue> Statistics; }

    public class FriendInfo
    {
        public string FriendPlayFabId;
        public List<string> Tags;
        public string TitleDisplayName;
        public string Username;
    }

    public class GetFriendsListRequest : PlayFabRequestCommon { }
    public class GetFriendsListResult : PlayFabResultCommon { public List<FriendInfo> Friends; }

    /// <summary>
    /// This stub has only three of the SDK's request flags. The PlayFab SDK class also has flags
    /// such as GetUserInventory, GetUserVirtualCurrency and GetPlayerStatistics, so a request built
    /// against this stub can't set them.
    /// </summary>
    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetTitleData;
        public List<string> TitleDataKeys;
    }

    /// <summary>
    /// This payload carries only account info and title data. In the PlayFab SDK it also holds
    /// fields such as UserInventory, UserVirtualCurrency and PlayerStatistics, which this stub
    /// lacks.
    /// </summary>
    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public Dictionary<string, string> TitleData;
    }

    public class GetPlayerCombinedInfoRequest : PlayFabRequestCommon
    {
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string PlayFabId;
    }

    public class GetPlayerCombinedInfoResult : PlayFabResultCommon
    {
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
        public string PlayFabId;
    }

    /// <summary>
    /// The PlayFab SDK's UserTitleInfo also has fields such as FirstLogin, LastLogin and AvatarUrl,
    /// which this stub leaves out.
    /// </summary>
    public class UserTitleInfo { public DateTime Created; public string DisplayName; public bool? isBanned; }
    public class UserPrivateAccountInfo { public string Email; }
    public class UserCustomIdInfo { public string CustomId; }
    public class UserGoogleInfo { public string GoogleEmail; public string GoogleId; }
    public class UserGooglePlayGamesInfo { public string GooglePlayGamesPlayerDisplayName; public string GooglePlayGamesPlayerId; }
    public class UserAppleIdInfo { public string AppleSubjectId; }
    public class UserSteamInfo { public string SteamId; public string SteamName; }

    /// <summary>
    /// Only the Apple, custom ID, Google, Google Play Games, Steam, private and title parts are
    /// kept here. The PlayFab SDK's UserAccountInfo also has other linked-account fields, such as
    /// FacebookInfo, which this stub leaves out.
    /// </summary>
    public class UserAccountInfo
    {
        public UserAppleIdInfo AppleAccountInfo;
        public DateTime Created;
        public UserCustomIdInfo CustomIdInfo;
        public UserGoogleInfo GoogleInfo;
        public UserGooglePlayGamesInfo GooglePlayGamesInfo;
        public string PlayFabId;
        public UserPrivateAccountInfo PrivateInfo;
        public UserSteamInfo SteamInfo;
        public UserTitleInfo TitleInfo;
        public string Username;
    }

    public class GetAccountInfoRequest : PlayFabRequestCommon { }
    public class GetAccountInfoResult : PlayFabResultCommon { public UserAccountInfo AccountInfo; }

    /// <summary>
    /// The PlayFab SDK's PlayerProfileModel has many more fields, for example LastLogin, Statistics
    /// and Tags. This stub keeps only the creation time, display name and player ID.
    /// </summary>
    public class PlayerProfileModel { public DateTime? Created; public string DisplayName; public string PlayerId; }
    public class GetPlayerProfileRequest : PlayFabRequestCommon { }
    public class GetPlayerProfileResult : PlayFabResultCommon { public PlayerProfileModel PlayerProfile; }

    /// <summary>
    /// Unlike the PlayFab SDK's LoginResult, this one has no EntityToken or SettingsForUser field.
    /// </summary>
    public class LoginResult : PlayFabResultCommon
    {
        public PlayFabAuthenticationContext AuthenticationContext;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
        public DateTime? LastLoginTime;
        public bool NewlyCreated;
        public string PlayFabId;
        public string SessionTicket;
    }

    public class LoginWithCustomIDRequest : PlayFabRequestCommon
    {
        public bool? CreateAccount;
        public string CustomId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string TitleId;
    }

    public class LoginWithEmailAddressRequest : PlayFabRequestCommon
    {
        public string Email;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string Password;
        public string TitleId;
    }

    public class LoginWithGoogleAccountRequest : PlayFabRequestCommon
    {
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string ServerAuthCode;
        public string TitleId;
    }

    public class LoginWithGooglePlayGamesServicesRequest : PlayFabRequestCommon
    {
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string ServerAuthCode;
        public string TitleId;
    }

    public class LoginWithAppleRequest : PlayFabRequestCommon
    {
        public bool? CreateAccount;
        public string IdentityToken;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string TitleId;
    }

    public class RegisterPlayFabUserRequest : PlayFabRequestCommon
    {
        public string DisplayName;
        public string Email;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string Password;
        public bool? RequireBothUsernameAndEmail;
        public string TitleId;
        public string Username;
    }

    public class RegisterPlayFabUserResult : PlayFabResultCommon
    {
        public PlayFabAuthenticationContext AuthenticationContext;
        public string PlayFabId;
        public string SessionTicket;
        public string Username;
    }

    public class AddUsernamePasswordRequest : PlayFabRequestCommon { public string Email; public string Password; public string Username; }
    public class AddUsernamePasswordResult : PlayFabResultCommon { public string Username; }

    public class SendAccountRecoveryEmailRequest : PlayFabRequestCommon { public string Email; public string EmailTemplateId; public string TitleId; }
    public class SendAccountRecoveryEmailResult : PlayFabResultCommon { }

    public class LinkCustomIDRequest : PlayFabRequestCommon { public string CustomId; public bool? ForceLink; }
    public class LinkCustomIDResult : PlayFabResultCommon { }

    public class LinkGooglePlayGamesServicesAccountRequest : PlayFabRequestCommon { public bool? ForceLink; public string ServerAuthCode; }
    public class LinkGooglePlayGamesServicesAccountResult : PlayFabResultCommon { }

    public class LinkAppleRequest : PlayFabRequestCommon { public bool? ForceLink; public string IdentityToken; }

    public class LinkSteamAccountRequest : PlayFabRequestCommon { public bool? ForceLink; public string SteamTicket; }
    public class LinkSteamAccountResult : PlayFabResultCommon { }
    public class UnlinkSteamAccountRequest : PlayFabRequestCommon { }
    public class UnlinkSteamAccountResult : PlayFabResultCommon { }

    public class GetPhotonAuthenticationTokenRequest : PlayFabRequestCommon { public string PhotonApplicationId; }
    public class GetPhotonAuthenticationTokenResult : PlayFabResultCommon { public string PhotonCustomAuthenticationToken; }

    public class AdPlacementDetails
    {
        public string PlacementId;
        public string PlacementName;
        public int? PlacementViewsRemaining;
        public double? PlacementViewsResetMinutes;
        public string RewardAssetUrl;
        public string RewardDescription;
        public string RewardId;
        public string RewardName;
    }

    public class GetAdPlacementsRequest : PlayFabRequestCommon { public string AppId; }
    public class GetAdPlacementsResult : PlayFabResultCommon { public List<AdPlacementDetails> AdPlacements; }

    public class ReportAdActivityRequest : PlayFabRequestCommon
    {
        public AdActivity Activity;
        public string PlacementId;
        public string RewardId;
    }

    public class ReportAdActivityResult : PlayFabResultCommon { }

    public class RewardAdActivityRequest : PlayFabRequestCommon { public string PlacementId; public string RewardId; }

    public class AdRewardResults
    {
        public List<ItemInstance> GrantedItems;
        public Dictionary<string, int> GrantedVirtualCurrencies;
        public Dictionary<string, int> IncrementedStatistics;
    }

    public class RewardAdActivityResult : PlayFabResultCommon
    {
        public string AdActivityEventId;
        public List<string> DebugResults;
        public string PlacementId;
        public string PlacementName;
        public int? PlacementViewsRemaining;
        public double? PlacementViewsResetMinutes;
        public AdRewardResults RewardResults;
    }

    public class AndroidDevicePushNotificationRegistrationRequest : PlayFabRequestCommon
    {
        public string ConfirmationMessage;
        public string DeviceToken;
        public bool? SendPushNotificationConfirmation;
    }

    public class AndroidDevicePushNotificationRegistrationResult : PlayFabResultCommon { }

    public class RegisterForIOSPushNotificationRequest : PlayFabRequestCommon
    {
        public string ConfirmationMessage;
        public string DeviceToken;
        public bool? SendPushNotificationConfirmation;
    }

    public class RegisterForIOSPushNotificationResult : PlayFabResultCommon { }

    public class DeviceInfoRequest : PlayFabRequestCommon { public Dictionary<string, object> Info; }

    public class MembershipModel
    {
        public bool IsActive;
        public DateTime MembershipExpiration;
        public string MembershipId;
        public DateTime? OverrideExpiration;
    }
}
