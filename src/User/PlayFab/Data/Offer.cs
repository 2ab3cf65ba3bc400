using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    /// <summary>
    /// Serializable class of offer data.
    /// </summary>
    [Serializable]
    public class Offer
    {
        public string storeId;
        public int remainingSeconds;
    }
}
