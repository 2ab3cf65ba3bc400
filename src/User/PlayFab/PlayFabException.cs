/*
 * Wraps a PlayFab API error in an exception that carries two texts: a technical message built from
 * the error's message or HTTP status, its code and every detail entry, and a player-facing message
 * taken from the game's localized strings. The constructor passes both to the base class, so both
 * are built before Error is assigned. Known codes map to fixed strings. InvalidParams errors are
 * matched against a fixed list of known detail phrases. Anything unmatched falls back to a generic
 * unknown-error text tagged with the code.
 */
using System.Linq;
using System.Text;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Localization;
using PlayFab;
namespace ElteVan.Mimicry.User.PlayFab
{
    public class PlayFabException : LocalizedException
    {
        /// <summary>
        /// Order matters here: GetFirstErrorDetail returns the first entry that any detail message
        /// contains, so earlier phrases win when several details are present. Each entry must also
        /// equal a case label in GetInvalidParamsMessage, because the switch there runs on the
        /// returned phrase, not on the full detail. The last two entries are only prefixes, so they
        /// match by substring.
        /// </summary>
        private static readonly string[] sortedErrorDetails = new string[8]
        {
            "The Email field is required.",
            "Email address is not valid.",
            "The Password field is required.",
            "One of the following properties must be defined: Password, EncryptedRequest",
            "Password must be between 6 and 100 characters.",
            "The DisplayName field is required.",
            "DisplayName value was ",
            "The field DisplayName must be a string with a minimum length of "
        };

        /// <summary>
        /// Read from the GameManager singleton on each use, so that singleton must exist whenever
        /// one of these exceptions is built.
        /// </summary>
        private static LocalizedStrings Strings => Singleton<GameManager>.Instance.LocalizedStrings;

        public PlayFabError Error { get; }
        public PlayFabException(PlayFabError error) : base(GetMessage(error), GetLocalizedMessage(error))
        {
            Error = error;
        }

        private static string GetMessage(PlayFabError error)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(error.ErrorMessage))
            {
                // Example: message "Invalid input parameters" with code InvalidParams gives
                // "Invalid input parameters [InvalidParams]".
                stringBuilder.Append(error.ErrorMessage).Append(" [").Append(error.Error).Append("]");
            }
            else
            {
                // Without a message, the HTTP code and status stand in before the bracketed error
                // code.
                stringBuilder.Append(error.HttpCode).Append(" ").Append(error.HttpStatus).Append(" [")
                    .Append(error.Error)
                    .Append("]");
            }

            if (error.ErrorDetails != null)
            {
                foreach (var errorDetail in error.ErrorDetails)
                {
                    // Each message gets its own line, so a key with several messages repeats the
                    // key on each line.
                    foreach (string item in errorDetail.Value)
                    {
                        stringBuilder.AppendLine().Append(errorDetail.Key).Append(": ").Append(item);
                    }
                }
            }

            return stringBuilder.ToString();
        }

        private static string GetLocalizedMessage(PlayFabError error)
        {
            switch (error.Error)
            {
                case PlayFabErrorCode.InvalidParams:
                    return GetInvalidParamsMessage(error);
                case PlayFabErrorCode.EmailAddressNotAvailable:
                    return Strings.emailAddressNotAvailable;
                case PlayFabErrorCode.NameNotAvailable:
                    return Strings.nameNotAvailable;
                case PlayFabErrorCode.AccountNotFound:
                    return Strings.accountNotFound;
                case PlayFabErrorCode.InvalidEmailOrPassword:
                    return Strings.invalidEmailOrPassword;
                case PlayFabErrorCode.LinkedAccountAlreadyClaimed:
                case PlayFabErrorCode.GoogleServiceAccountInUse:
                    return Strings.linkedAccountAlreadyClaimed;
                case PlayFabErrorCode.OverLimit:
                    return GetOverLimitMessage(error);
                case PlayFabErrorCode.ConnectionError:
                case PlayFabErrorCode.ProcessingError:
                    return GetConnectionErrorMessage(error);
                case PlayFabErrorCode.ReceiptAlreadyUsed:
                    return $"{Strings.receiptAlreadyUsed} [{error.Error}]";
                default:
                    return GetUnknownErrorMessage(error);
            }
        }

        private static string GetInvalidParamsMessage(PlayFabError error)
        {
            // When details are present, the raw ErrorMessage is ignored. If no detail contains a
            // known phrase, GetFirstErrorDetail yields null, which matches no case and reaches the
            // default.
            switch (error.ErrorDetails != null ? GetFirstErrorDetail(error.ErrorDetails) : error.ErrorMessage)
            {
                case "The Email field is required.":
                    return Strings.invalidParamsEmailRequired;
                case "Email address is not valid.":
                    return Strings.invalidParamsEmailInvalid;
                case "The Password field is required.":
                case "One of the following properties must be defined: Password, EncryptedRequest":
                    return Strings.invalidParamsPasswordRequired;
                case "Password must be between 6 and 100 characters.":
                    return Strings.invalidParamsPasswordInvalidLength;
                case "The DisplayName field is required.":
                    return Strings.invalidParamsDisplayNameRequired;
                case "DisplayName value was ":
                case "The field DisplayName must be a string with a minimum length of ":
                    return Strings.invalidParamsDisplayNameInvalidLength;
                default:
                    return GetUnknownErrorMessage(error);
            }
        }

        private static string GetFirstErrorDetail(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> errorDetails)
        {
            // Flattens the messages of all keys, so the field each message came from is not used
            // in matching.
            var messages = errorDetails.Values.SelectMany(list => list).ToArray();
            return sortedErrorDetails.FirstOrDefault(errorDetail => messages.Any(message => message.Contains(errorDetail)));
        }

        private static string GetOverLimitMessage(PlayFabError error)
        {
            // OverLimit gets a specific text only for the report-player endpoint. Other endpoints
            // get the generic unknown-error text.
            if (error.ApiEndpoint == "/Client/ReportPlayer")
            {
                return Strings.overLimitReport;
            }

            return GetUnknownErrorMessage(error);
        }

        private static string GetConnectionErrorMessage(PlayFabError error)
        {
            return $"{Strings.connectionError} [{error.Error}]";
        }

        private static string GetUnknownErrorMessage(PlayFabError error)
        {
            return $"{Strings.unknownError} [{error.Error}]";
        }
    }
}
