/*
 * Starts the Steam client for a fixed app id, issues auth session tickets and runs PlayFab
 * purchases paid through Steam. PurchaseItem starts the order and requests Steam payment. It then
 * waits on a stored promise that is completed by the authorization callback, which arrives through
 * the Steam callbacks pumped in Update. A callback whose order id differs from the pending one is
 * confirmed on its own and reported through onPurchaseSucceed. If initialization fails, the
 * component disables itself, so callbacks stop and every public call throws SteamNotInitialized.
 */
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Serialization;
using PlayFab.ClientModels;
using Steamworks;
using Steamworks.Data;
using UnityEngine.Events;

namespace ElteVan.Mimicry.User.Steam
{
    using PlayFab = ElteVan.Mimicry.User.PlayFab.PlayFabClientAPIAsync;

    public class SteamManager : SceneSingleton<SteamManager>
    {
        private void Awake()
        {
            // A failed init leaves the component disabled, and the enabled checks below rely on
            // that.
            enabled = TryInit();
        }

        private bool TryInit()
        {
            logger.Trace(nameof(TryInit));
            try
            {
                SteamClient.Init(AppId, true);
                // The authorization handler is registered only after the client starts
                // successfully.
                subscriptions.Add(new MicroTxnAuthorizationResponseSubscription(OnMicroTxnAuthorizationResponded));
                logger.Log(nameof(TryInit), "completed", SteamClient.AppId, SteamClient.SteamId, SteamClient.Name);
                return true;
            }
            catch (System.Exception error)
            {
                logger.Error(nameof(TryInit), "failed", error);
                return false;
            }
        }

        public async Task<string> GetAuthSessionTicket()
        {
            logger.Trace(nameof(GetAuthSessionTicket));
            if (!enabled)
            {
                throw new SteamException(SteamError.SteamNotInitialized);
            }

            // The ticket bytes are returned as a hex string.
            return Hex.ToHex((await SteamUser.GetAuthSessionTicketAsync(SteamClient.SteamId)).Data);
        }

        public async Task<ConfirmPurchaseResult> PurchaseItem(GameItem item)
        {
            logger.Trace(nameof(PurchaseItem), item.catalogItem.ItemId);
            if (!enabled)
            {
                throw new SteamException(SteamError.SteamNotInitialized);
            }

            var price = item.price;
            var purchase = await PlayFab.StartPurchase(item.catalogItem.ItemId, price.storeId);
            logger.Trace(nameof(PurchaseItem), "payment options", purchase.PaymentOptions.Select(option => option.ProviderName).ToString(", "));
            // PlayFab must list Steam among the payment providers for this item; otherwise the
            // purchase stops before any order is paid.
            if (purchase.PaymentOptions.Find(option => option.ProviderName == "Steam") == null)
            {
                throw new SteamException(SteamError.SteamPaymentNotAvailable);
            }

            var orderId = purchase.OrderId;
            // The promise is stored before payment is requested, so a callback arriving during
            // PayForPurchase finds the matching order. A newer purchase replaces it, and the
            // earlier order is then handled as orphaned.
            lastPurchasePromise = new SteamPurchasePromise(orderId);
            var result = await PlayFab.PayForPurchase(orderId, "Steam");
            logger.Trace(nameof(PurchaseItem), "status", result.Status);
            // The PayForPurchase status is only logged; the result comes from the Steam
            // authorization callback.
            return await lastPurchasePromise.Task;
        }

        /// <summary>
        /// For the pending order, authorization leads to PlayFab confirmation, which completes the
        /// promise or faults it with the error. A denial cancels it, so the awaiting PurchaseItem
        /// throws a cancellation exception. Other orders of this app are confirmed without a
        /// waiting caller.
        /// </summary>
        private async void OnMicroTxnAuthorizationResponded(uint appId, string orderId, bool authorized)
        {
            logger.Trace(nameof(OnMicroTxnAuthorizationResponded), appId, orderId, authorized);
            if (appId == AppId)
            {
                // The initial placeholder has a null OrderId, while callback ids are hex strings,
                // so callbacks before any purchase take the orphaned path.
                if (orderId == lastPurchasePromise.OrderId)
                {
                    if (authorized)
                    {
                        try
                        {
                            var result = await PlayFab.ConfirmPurchase(orderId);
                            lastPurchasePromise.SetResult(result);
                        }
                        catch (System.Exception error)
                        {
                            lastPurchasePromise.SetException(error);
                        }
                    }
                    else
                    {
                        lastPurchasePromise.SetCanceled();
                    }
                }
                else
                {
                    logger.Warn("orphaned order", orderId, "is handled");
                    if (authorized)
                    {
                        try
                        {
                            var result = await PlayFab.ConfirmPurchase(orderId);
                            onPurchaseSucceed.Invoke(result);
                        }
                        catch (System.Exception error)
                        {
                            logger.Error("orphaned order is not confirmed");
                            logger.Error(error);
                        }
                    }
                    else
                    {
                        logger.Warn("orphaned order is not authorized");
                    }
                }
            }
            else
            {
                logger.Warn("order is ignored - different App");
            }
        }

        private void Update()
        {
            // Steam callbacks, including purchase authorizations, are only dispatched while this
            // runs, so nothing is delivered while the component is disabled.
            SteamClient.RunCallbacks();
        }

        protected override void OnDestroy()
        {
            SteamClient.Shutdown();
        }

        public bool IsSupported()
        {
            return true;
        }

        /// <summary>
        /// Raised only for confirmed orphaned orders; purchases started by PurchaseItem report
        /// through their returned task.
        /// </summary>
        public readonly UnityEvent<ConfirmPurchaseResult> onPurchaseSucceed = new();

        private readonly Subscriptions subscriptions = new();

        /// <summary>
        /// Starts as an already-canceled promise, so the order id comparison in the callback has an
        /// object to read before any purchase.
        /// </summary>
        private SteamPurchasePromise lastPurchasePromise = SteamPurchasePromise.Cancelled();

        private const uint AppId = 1804170u;
    }
}
