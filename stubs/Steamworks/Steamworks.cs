// Stand-in for Facepunch.Steamworks (plain stand-in of a running Steam client: a local user id and name
// and an auth-session ticket; microtransactions answer unpaid).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
    public struct AppId
    {
        public uint Value;

        public static implicit operator AppId(uint value) => new AppId { Value = value };
        public static implicit operator uint(AppId appId) => appId.Value;
        public override string ToString() => Value.ToString();
    }

    public struct SteamId
    {
        public ulong Value;

        public static implicit operator SteamId(ulong value) => new SteamId { Value = value };
        public static implicit operator ulong(SteamId steamId) => steamId.Value;
        public override string ToString() => Value.ToString();
    }

    public static class SteamClient
    {
        public static bool IsValid { get; private set; }
        public static AppId AppId { get; private set; }

        // The first individual account id of the public universe, standing for the local user.
        public static SteamId SteamId => 76561197960265729UL;

        public static string Name => Environment.UserName;

        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            AppId = appid;
            IsValid = true;
        }

        public static void RunCallbacks() => SteamUser.RunCallbacks();

        /// <summary>
        /// The client's callbacks end with it, as with a process that ends; a later Init starts without them.
        /// </summary>
        public static void Shutdown()
        {
            IsValid = false;
            SteamUser.Shutdown();
        }
    }

    public static class SteamUser
    {
        private static readonly Queue<ulong> pendingOrders = new Queue<ulong>();
        private static readonly HashSet<ulong> authorizedOrders = new HashSet<ulong>();

        public static event Action<AppId, ulong, bool> OnMicroTxnAuthorizationResponse;

        /// <summary>
        /// Whether the user authorizes microtransactions; unpaid unless a test sets it.
        /// </summary>
        public static bool AuthorizesMicroTxn;

        /// <summary>
        /// Called by the store when it asks Steam to authorize an order; answered on the next RunCallbacks.
        /// </summary>
        public static void RequestMicroTxnAuthorization(ulong orderId)
        {
            lock (pendingOrders) pendingOrders.Enqueue(orderId);
        }

        /// <summary>
        /// Whether the user authorized the order (as Steam's server tells the store when it finalizes it).
        /// </summary>
        internal static bool IsMicroTxnAuthorized(ulong orderId)
        {
            lock (pendingOrders) return authorizedOrders.Contains(orderId);
        }

        /// <summary>
        /// The ticket carries the local SteamId (8 bytes, little-endian).
        /// </summary>
        public static Task<AuthTicket> GetAuthSessionTicketAsync(SteamId identity, double timeoutSeconds = 10)
        {
            if (!SteamClient.IsValid)
            {
                throw new InvalidOperationException("Steam is not initialized");
            }
            return Task.FromResult(new AuthTicket { Data = BitConverter.GetBytes(identity.Value) });
        }

        internal static void Shutdown()
        {
            OnMicroTxnAuthorizationResponse = null;
            lock (pendingOrders) pendingOrders.Clear();
        }

        internal static void RunCallbacks()
        {
            while (true)
            {
                ulong orderId;
                var authorized = AuthorizesMicroTxn;
                lock (pendingOrders)
                {
                    if (!pendingOrders.TryDequeue(out orderId)) return;
                    if (authorized) authorizedOrders.Add(orderId);
                }
                OnMicroTxnAuthorizationResponse?.Invoke(SteamClient.AppId, orderId, authorized);
            }
        }
    }
}

namespace Steamworks.Data
{
    public class AuthTicket
    {
        public byte[] Data;
    }
}
