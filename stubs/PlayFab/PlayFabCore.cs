// Stand-in for the PlayFab SDK core (settings, errors, plugins, device data): a working replacement.
using System;
using System.Collections.Generic;
using PlayFab.Json;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId = "LOCAL";
    }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
        public object CustomData;

        public override string ToString() => GenerateErrorReport();

        public string GenerateErrorReport()
        {
            // If ErrorMessage is empty, the report here is just the endpoint and a colon, whereas
            // the SDK's report falls back to the HTTP code, status and error name.
            var report = ApiEndpoint + ": " + ErrorMessage;
            if (ErrorDetails != null)
            {
                foreach (var pair in ErrorDetails)
                {
                    report += "\n" + pair.Key + ": " + string.Join(", ", pair.Value);
                }
            }
            return report;
        }
    }

    public enum PlayFabErrorCode
    {
        Unknown = 1,
        ConnectionError = 2,
        JsonParseError = 3,
        UnknownError = 500,
        InvalidParams = 1000,
        AccountNotFound = 1001,
        AccountBanned = 1002,
        InvalidUsernameOrPassword = 1003,
        EmailAddressNotAvailable = 1006,
        InvalidSteamTicket = 1010,
        AccountAlreadyLinked = 1011,
        LinkedAccountAlreadyClaimed = 1012,
        AccountNotLinked = 1014,
        FailedByPaymentProvider = 1015,
        InvalidReceipt = 1021,
        ReceiptAlreadyUsed = 1022,
        FileNotFound = 1045,
        ItemNotFound = 1047,
        WrongVirtualCurrency = 1052,
        WrongPrice = 1053,
        NameNotAvailable = 1058,
        InsufficientFunds = 1059,
        InvalidPaymentProvider = 1063,
        NotAuthenticated = 1074,
        NotAuthorized = 1089,
        PurchaseDoesNotExist = 1080,
        InvalidPurchaseTransactionStatus = 1081,
        PushNotEnabledForAccount = 1094,
        JavascriptException = 1099,
        CloudScriptNotFound = 1136,
        InvalidEmailOrPassword = 1142,
        FeatureNotConfiguredForTitle = 1177,
        CloudScriptAPIRequestError = 1210,
        OverLimit = 1214,
        StoreNotFound = 1221,
        InvalidAdPlacementAndReward = 1268,
        AllAdPlacementViewsAlreadyConsumed = 1269,
        MembershipNotFound = 1331,
        NoResultsFound = 10000,
        DownStreamError,
        FunctionOutOfMemory,
        FunctionFailed,
        LimitExceeded,
        MaxItemInstances,
        GoogleServiceAccountInUse,
        ProcessingError,
        JavascriptTypedException,
        PushNotEnabledForPlayer,
        PurchaseFailed,
        PaymentInfoUptoDate,
        PaymentUpdated,
        CurrencyNotAvailable
    }

    public class PlayFabAuthenticationContext
    {
        public string ClientSessionTicket;
        public string PlayFabId;
        public string EntityToken;
        public string EntityId;
        public string EntityType;

        public bool IsClientLoggedIn() => !string.IsNullOrEmpty(ClientSessionTicket);
    }

    public enum PluginContract
    {
        PlayFab_Serializer,
        PlayFab_Transport
    }

    public interface IPlayFabPlugin
    {
    }

    public interface ISerializerPlugin : IPlayFabPlugin
    {
        T DeserializeObject<T>(string json);
        string SerializeObject(object json);
    }

    public static class PluginManager
    {
        private static readonly Dictionary<PluginContract, IPlayFabPlugin> plugins = new();

        public static T GetPlugin<T>(PluginContract contract) where T : IPlayFabPlugin
        {
            lock (plugins)
            {
                if (!plugins.TryGetValue(contract, out var plugin))
                {
                    // Only the serializer contract gets a default plugin here; any other contract
                    // caches and returns null, whereas the SDK creates its own transport plugin.
                    plugin = contract == PluginContract.PlayFab_Serializer ? new SimpleJsonInstance() : null;
                    plugins[contract] = plugin;
                }
                return (T)plugin;
            }
        }
    }

    /// <summary>
    /// Device facts that the client reports; subclasses add their own public fields.
    /// </summary>
    public class PlayFabDataGatherer
    {
        public string ProductName;
        public string ProductBundle;
        public string Version;
        public string Platform;

        /// <summary>
        /// Only these four product and platform fields are gathered, whereas the SDK's gatherer
        /// also fills many device, graphics and system fields.
        /// </summary>
        public PlayFabDataGatherer()
        {
            ProductName = UnityEngine.Application.productName;
            ProductBundle = UnityEngine.Application.identifier;
            Version = UnityEngine.Application.version;
            Platform = UnityEngine.Application.platform.ToString();
        }
    }
}

namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon
    {
        public PlayFabAuthenticationContext AuthenticationContext;
    }

    public class PlayFabResultCommon
    {
        public PlayFabRequestCommon Request;
        public object CustomData;
    }
}
