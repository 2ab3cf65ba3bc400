/*
 * Serializable price: an unsigned 32-bit amount plus a currency string.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class Price
    {
        public UInt32 amount;
        public string currency;
    }
}
