/*
 * An exception for RuStore failures, built either from a RuStoreError or from a payment failure
 * code. A payment failure code becomes an error whose description holds the code's number. The
 * technical text and an unknown-error string go to the localized base, and helper methods check
 * for already-paid codes or a not-authorized description.
 */
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using RuStore;

namespace ElteVan.Mimicry.User.RuStore
{
    public class RuStoreException : LocalizedException
    {
        public RuStoreError Error { get; }
        public RuStorePaymentFailureCode PaymentFailureCode { get; }

        /// <summary>
        /// For example, a code with value 3 gives the description PaymentFailure.3. The code is
        /// also kept, so IsPaymentFailure can compare against it.
        /// </summary>
        public RuStoreException(string name, RuStorePaymentFailureCode code) : this(new RuStoreError
        {
            name = name,
            description = $"PaymentFailure.{(int)code}"
        })
        {
            PaymentFailureCode = code;
        }

        /// <summary>
        /// Exceptions created directly through this constructor leave PaymentFailureCode at its
        /// default value.
        /// </summary>
        public RuStoreException(RuStoreError error) : base($"{error.name} {error.description}", GetUnknownErrorString(error))
        {
            Error = error;
        }

        public bool IsAlreadyPaidFailure()
        {
            return IsPaymentFailure(RuStorePaymentFailureCode.ConsumableAlreadyPaid) ||
                   IsPaymentFailure(RuStorePaymentFailureCode.NonConsumableAlreadyConfirmed) ||
                   IsPaymentFailure(RuStorePaymentFailureCode.SubscriptionAlreadyConfirmed);
        }

        public bool IsPaymentFailure(RuStorePaymentFailureCode code)
        {
            return PaymentFailureCode == code;
        }
        
        public bool IsNotAuthorized()
        {
            // This matches the exact description text, so any other wording is not treated as
            // unauthorized.
            return Error.description == "RuStore User Not Authorized";
        }

        private static string GetUnknownErrorString(RuStoreError error)
        {
            return $"{Strings.unknownError} [{error.description}]";
        }
    }
}
