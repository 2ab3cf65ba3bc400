/*
 * Builds an exception for a failed CloudScript function that carries two texts: a diagnostic
 * message chosen by error code, and a player-facing localized message chosen by code, function
 * name and sometimes the error's message text. Error codes arrive as strings and are parsed, with
 * UnknownError as the fallback. A helper also pulls a custom JSON error out of a script stack
 * trace. Localized strings come from the GameManager singleton on each access, so building the
 * exception needs that instance in place.
 */
using System.Text.RegularExpressions;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Data;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using I2.Loc;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace ElteVan.Mimicry.User.PlayFab
{
    public class PlayFabScriptExecutionException : LocalizedException
    {
        static LocalizedStrings Strings => Singleton<GameManager>.Instance.LocalizedStrings;

        public string FunctionName { get; }
        public ScriptExecutionError Error { get; }
        /// <summary>
        /// Parses the stored string again on each read; an unrecognised code reads as UnknownError.
        /// </summary>
        public PlayFabErrorCode ErrorCode => Error.Error.ParseOrDefault(PlayFabErrorCode.UnknownError);

        /// <summary>
        /// Wraps a known code and message in a ScriptExecutionError with an empty stack trace, so
        /// for codes that use the full format the diagnostic message ends in a bare newline.
        /// </summary>
        public PlayFabScriptExecutionException(string functionName, PlayFabErrorCode code, string message) : this(
            functionName,
            new ScriptExecutionError {
                Error = code.ToString(),
                Message = message,
                StackTrace = ""
            }
        ) { }

        /// <summary>
        /// Both messages are computed in the base call before the properties are set, so they
        /// depend only on the arguments.
        /// </summary>
        public PlayFabScriptExecutionException(string functionName, ScriptExecutionError error) : base(
            GetMessage(functionName, error),
            GetLocalizedMessage(functionName, error)
        )
        {
            FunctionName = functionName;
            Error = error;
        }

        /// <summary>
        /// JavascriptException leaves out the message but keeps the function name, code and stack
        /// trace; a typed JS exception keeps only the message and code; API request errors put a
        /// stock sentence in place of an empty message.
        /// </summary>
        static string GetMessage(string functionName, ScriptExecutionError error)
        {
            var code = error.Error.ParseOrDefault(PlayFabErrorCode.UnknownError);
            return code switch {
                PlayFabErrorCode.JavascriptException => GetJavascriptExceptionMessage(functionName, error),
                PlayFabErrorCode.CloudScriptAPIRequestError => GetCloudScriptAPIRequestErrorMessage(functionName, error),
                PlayFabErrorCode.JavascriptTypedException => GetShortErrorMessage(error),
                _ => GetFullErrorMessage(functionName, error)
            };
        }

        static string GetCloudScriptAPIRequestErrorMessage(string functionName, ScriptExecutionError error)
        {
            // For function f with an empty message, the result is "f The script called …
            // [CloudScriptAPIRequestError]", then a newline and the stack trace.
            var message = error.Message.IsNullOrEmpty()
                ? "The script called a PlayFab API, which returned an error. See the Error logs for details."
                : error.Message;

            return functionName + " " + message + " [" + error.Error + "]\n" + error.StackTrace;
        }

        static string GetJavascriptExceptionMessage(string functionName, ScriptExecutionError error) =>
            functionName + " [" + error.Error + "] " + error.StackTrace;

        static string GetShortErrorMessage(ScriptExecutionError error) => error.Message + " [" + error.Error + "]";

        static string GetFullErrorMessage(string functionName, ScriptExecutionError error) =>
            functionName + " " + error.Message + " [" + error.Error + "]\n" + error.StackTrace;

        /// <summary>
        /// Payment-related codes share a generic purchase error, both push codes share one handler,
        /// and any unmatched code becomes the unknown-error string tagged with the raw code.
        /// </summary>
        static string GetLocalizedMessage(string functionName, ScriptExecutionError error)
        {
            var code = error.Error.ParseOrDefault(PlayFabErrorCode.UnknownError);
            return code switch {
                PlayFabErrorCode.OverLimit => GetOverLimitMessage(functionName, error),
                PlayFabErrorCode.InvalidParams => GetInvalidParamsMessage(functionName, error),
                PlayFabErrorCode.NameNotAvailable => Strings.nameNotAvailable,
                PlayFabErrorCode.PushNotEnabledForAccount => GetPushNotEnabledForAccountMessage(functionName, error),
                PlayFabErrorCode.PushNotEnabledForPlayer => GetPushNotEnabledForAccountMessage(functionName, error),
                PlayFabErrorCode.AccountNotFound => GetAccountNotFoundMessage(functionName, error),
                PlayFabErrorCode.PurchaseFailed => GetPaymentErrorMessage(error),
                PlayFabErrorCode.PurchaseDoesNotExist => GetPurchaseDoesNotExistMessage(functionName, error),
                PlayFabErrorCode.PaymentInfoUptoDate => GetPaymentErrorMessage(error),
                PlayFabErrorCode.PaymentUpdated => GetPaymentErrorMessage(error),
                PlayFabErrorCode.CurrencyNotAvailable => GetPaymentErrorMessage(error),
                PlayFabErrorCode.FailedByPaymentProvider => GetPaymentErrorMessage(error),
                PlayFabErrorCode.InsufficientFunds => GetInsufficientFundsMessage(error),
                _ => GetUnknownErrorMessage(error)
            };
        }

        /// <summary>
        /// Only reporting, referrals and gifts have limit messages; any other function falls back
        /// to unknown error.
        /// </summary>
        static string GetOverLimitMessage(string functionName, ScriptExecutionError error)
        {
            return functionName switch {
                "reportUser" => Strings.overLimitReport,
                "redeemReferral" => Strings.overLimitReferrals,
                "sendGiftToFriend" => Strings.overLimitGifts,
                _ => GetUnknownErrorMessage(error)
            };
        }

        /// <summary>
        /// Matches the message text exactly within each function, so any other wording falls
        /// through to the fallback strings.
        /// </summary>
        static string GetInvalidParamsMessage(string functionName, ScriptExecutionError error)
        {
            switch (functionName) {
                case "redeemReferral":
                    switch (error.Message) {
                        case "ReferralNotAvailable":
                            return Strings.invalidParamsReferralNotAvailable;
                        case "ReferralAlreadyUsed":
                            return Strings.invalidParamsReferralAlreadyUsed;
                        case "ReferrerDeviceInvalid":
                            return Strings.invalidParamsReferrerDeviceInvalid;
                        case "ReferralDeviceInvalid":
                            return Strings.invalidParamsReferralDeviceInvalid;
                        case "ReferralDeviceUsed":
                            return Strings.invalidParamsReferralDeviceUsed;
                        default:
                            // A message that begins with the PlayFabId parameter complaint is
                            // shown as a referral account not found; any other unknown referral
                            // message is shown with its raw text in brackets.
                            if (error.Message.StartsWith("Invalid input parameters: PlayFabId")) {
                                return Strings.accountNotFoundReferral;
                            } else {
                                return $"{Strings.invalidParamsReferralUnknownError} [{error.Message}]";
                            }
                    }

                case "setDisplayName":
                    switch (error.Message) {
                        case "Bad words":
                        case "DisplayName contains invalid characters":
                            return Strings.nameNotAllowed;
                        default:
                            // The required and length complaints are matched as substrings, so
                            // they can sit inside a longer message; any other name error reads as
                            // not allowed.
                            if (error.Message.Contains("The DisplayName field is required.")) {
                                return Strings.invalidParamsDisplayNameRequired;
                            } else if (error.Message.Contains(
                                    "The field DisplayName must be a string with a minimum length of "
                                ))
                            {
                                return Strings.invalidParamsDisplayNameInvalidLength;
                            } else {
                                return Strings.nameNotAllowed;
                            }
                    }

                default:
                    // Skill, points and gift messages are recognised for any function other than
                    // the two above.
                    switch (error.Message) {
                        case "skill level is maximum":
                            return Strings.invalidParamsSkillLevelMaximum;
                        case "insufficient points":
                            return Strings.invalidParamsInsufficientPoints;
                        case "GiftInvalid":
                            return Strings.invalidParamsGiftInvalid;
                        default:
                            return GetUnknownErrorMessage(error);
                    }
            }
        }

        static string GetPushNotEnabledForAccountMessage(string functionName, ScriptExecutionError error)
        {
            // Only sendInvitation has a push-specific string; other functions get the
            // unknown-error text.
            return functionName switch {
                "sendInvitation" => Strings.pushNotEnabledForAccount,
                _ => GetUnknownErrorMessage(error)
            };
        }

        static string GetAccountNotFoundMessage(string functionName, ScriptExecutionError error)
        {
            return functionName switch {
                "redeemReferral" => Strings.accountNotFoundReferral,
                _ => GetUnknownErrorMessage(error)
            };
        }

        /// <summary>
        /// For getCustomPurchaseStatus a missing purchase reads as an already-used receipt;
        /// elsewhere it is a generic purchase error.
        /// </summary>
        static string GetPurchaseDoesNotExistMessage(string functionName, ScriptExecutionError error)
        {
            return functionName switch {
                "getCustomPurchaseStatus" => $"{Strings.receiptAlreadyUsed} [{error.Error}]",
                _ => GetPaymentErrorMessage(error)
            };
        }

        static string GetPaymentErrorMessage(ScriptExecutionError error) =>
            $"{Strings.purchaseError} [{error.Error}]";

        /// <summary>
        /// Treats the error message as a coin identifier and uses that coin's not-enough title, but
        /// only when a ShopManager exists in the scene and recognises the coin; otherwise it gives
        /// unknown error.
        /// </summary>
        static string GetInsufficientFundsMessage(ScriptExecutionError error)
        {
            if (SceneSingleton<ShopManager>.HasInstance &&
                SceneSingleton<ShopManager>.Instance.TryGetSupportedCoin(error.Message, out var info))
            {
                return info.notEnoughTitle;
            } else {
                return GetUnknownErrorMessage(error);
            }
        }

        /// <summary>
        /// Example: code X gives the localized unknown-error string followed by " [X]".
        /// </summary>
        static string GetUnknownErrorMessage(ScriptExecutionError error) =>
            $"{Strings.unknownError} [{error.Error}]";

        /// <summary>
        /// Captures a JSON object that starts right after "Error: " and ends with a closing brace
        /// at the end of that same line, then captures all following lines.
        /// </summary>
        static readonly Regex jsCustomErrorRegex = new Regex(@"Error: (\{.+\})\n((.|\n)*)");

        public static bool TryGetCustomJavascriptError(ScriptExecutionError source, out ScriptExecutionError result) =>
            TryGetCustomJavascriptError(source.StackTrace, out result);

        /// <summary>
        /// The match can start anywhere in the trace. The error is rebuilt from the captured code
        /// and message, and the rest of the trace follows a new "Error: message" line; "Error:
        /// {"code":"InvalidParams","message":"GiftInvalid"}" followed by frames gives code
        /// InvalidParams and message GiftInvalid.
        /// </summary>
        public static bool TryGetCustomJavascriptError(string stackTrace, out ScriptExecutionError result)
        {
            var match = jsCustomErrorRegex.Match(stackTrace);
            if (match.Success) {
                var customError = JsonUtility.FromJson<CustomJavascriptError>(match.Groups[1].Value);
                var customErrorException = match.Groups[2].Value;
                result = new ScriptExecutionError {
                    Error = customError.code,
                    Message = customError.message,
                    StackTrace = "Error: " + customError.message + "\n" + customErrorException
                };
                return true;
            } else {
                result = null;
                return false;
            }
        }
    }

    /// <summary>
    /// Serializable shape of the JSON object inside a custom script error: a code string and a
    /// message.
    /// </summary>
    [System.Serializable]
    public class CustomJavascriptError
    {
        public string code;
        public string message;
    }
}
