/*
 * Holds the task of one Steam purchase together with the PlayFab order id it waits for. Cancelled
 * builds a placeholder that is already canceled and has a null id.
 */
using System.Threading.Tasks;
using PlayFab.ClientModels;

namespace ElteVan.Mimicry.User.Steam
{
    public class SteamPurchasePromise : TaskCompletionSource<ConfirmPurchaseResult>
    {
        public SteamPurchasePromise(string orderId)
        {
            OrderId = orderId;
        }

        public string OrderId { get; }

        public static SteamPurchasePromise Cancelled()
        {
            var promise = new SteamPurchasePromise(null);
            promise.SetCanceled();
            return promise;
        }
    }
}
