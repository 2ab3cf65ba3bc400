/*
 * Wraps a PlayFab error for a banned account. The reason is the only key of the error details and
 * the expiry is that key's first value.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Utility;
using PlayFab;

namespace ElteVan.Mimicry.User.PlayFab
{
    public class AccountBannedException : PlayFabException
    {
        private const string TimeFormat = "yyyy-MM-ddTHH:mm:ss";
        
        public string Reason { get; }
        public DateTime Expires { get; }

        public AccountBannedException(PlayFabError error) : base(error)
        {
            // Single throws unless the error details hold exactly one key.
            var reason = error.ErrorDetails.Keys.Single();
            var expiresString = error.ErrorDetails[reason][0];
            Reason = reason;
            // The expiry is parsed as UTC in TimeFormat and shown in local time. It falls back to
            // DateTime.MinValue if parsing fails.
            Expires = DateTimeHelper.TryParseUtc(expiresString, TimeFormat, out var expiresUtc) ? expiresUtc.ToLocalTime() : DateTime.MinValue;
        }
    }
}
