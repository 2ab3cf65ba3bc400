/*
 * Turns a billing payment result into the promise's outcome. A success resolves with the payment
 * and a cancellation cancels the promise. Failures, invalid states and unknown results reject with
 * a RuStoreException.
 */
using RuStore;
using RuStore.BillingClient;

namespace ElteVan.Mimicry.User.RuStore
{
    public class RuStorePurchasePromise : RuStorePromise<PaymentSuccess>
    {
        public void Resolve(PaymentResult result)
        {
            switch (result)
            {
                case PaymentSuccess success:
                    base.Resolve(success);
                    break;
                case PaymentCancelled:
                    Cancel();
                    break;
                case PaymentFailure failure:
                {
                    // A missing error code becomes the enum's default value, so the failure still
                    // rejects carrying a code.
                    var code = (RuStorePaymentFailureCode)(failure.errorCode ?? default);
                    Reject(new RuStoreException("PaymentResult", code));
                    break;
                }
                case InvalidPaymentState:
                    Reject(new RuStoreError { name = "PaymentResult", description = "InvalidPaymentState" });
                    break;
                default:
                    // Other result types reject with their type name as the description. A null
                    // result also ends up here, because type patterns never match null, and is
                    // described as "null".
                    Reject(new RuStoreError { name = "PaymentResult", description = result?.GetType().Name ?? "null" });
                    break;
            }
        }
    }
}
