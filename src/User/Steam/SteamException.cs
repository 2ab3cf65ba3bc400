/*
 * Wraps a SteamError in an exception whose base receives the error's name and a localized message.
 * The localized text appends the error name in brackets.
 */
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Localization;

namespace ElteVan.Mimicry.User.Steam
{
    public class SteamException : LocalizedException
    {
        public SteamException(SteamError error) : base(error.ToString(), GetLocalizedMessage(error))
        {
            Error = error;
        }

        public SteamError Error { get; }

        private static string GetLocalizedMessage(SteamError error)
        {
            // Both known errors share the not-initialized text. SteamPaymentNotAvailable, for
            // example, yields that text followed by "[SteamPaymentNotAvailable]". Any other value
            // gets the unknown-error text and logs a warning.
            return error switch
            {
                SteamError.SteamNotInitialized or SteamError.SteamPaymentNotAvailable => $"{Strings.steamNotInitialized} [{error}]",
                _ => GetUnknownErrorMessage(error),
            };
        }

        private static string GetUnknownErrorMessage(SteamError error)
        {
            logger.Warn("GetUnknownErrorMessage", error);
            return $"{Strings.unknownError} [{error}]";
        }

        private static readonly Logger logger = Logger.Create<PlayFab.PlayFabException>();
    }
}
