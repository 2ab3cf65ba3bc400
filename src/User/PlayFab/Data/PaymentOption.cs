/*
 * Serializable payment choice: provider name, decimal price and currency.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class PaymentOption
    {
        public string providerName;
        public decimal price;
        public string currency;
    }
}
