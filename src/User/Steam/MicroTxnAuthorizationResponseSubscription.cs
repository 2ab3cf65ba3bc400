/*
 * Adapts Steam's micro-transaction authorization callback to a handler taking a plain app id and a
 * hex order id. The constructor registers the handler and Unsubscribe removes it.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Serialization;
using Steamworks;

namespace ElteVan.Mimicry.User.Steam
{
    public class MicroTxnAuthorizationResponseSubscription : ISubscription
    {
        public MicroTxnAuthorizationResponseSubscription(Action<uint, string, bool> action)
        {
            this.action = (appId, orderId, authorized) =>
            {
                action(appId.Value, Hex.ToHex(orderId), authorized);
            };
            SteamUser.OnMicroTxnAuthorizationResponse += this.action;
        }

        public void Unsubscribe()
        {
            SteamUser.OnMicroTxnAuthorizationResponse -= action;
        }

        /// <summary>
        /// The wrapper delegate is kept so that Unsubscribe removes the exact instance that was
        /// added, which a new lambda would not match.
        /// </summary>
        private readonly Action<AppId, ulong, bool> action;
    }
}
