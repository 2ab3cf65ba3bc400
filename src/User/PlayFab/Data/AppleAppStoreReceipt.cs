/*
 * Serializable store receipt with store name, transaction id and payload, parsed from JSON with
 * Unity's JsonUtility.
 */
using System;
using UnityEngine;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class AppleAppStoreReceipt
    {
        public String Store;
        public String TransactionID;
        public String Payload;

        public static AppleAppStoreReceipt FromJson(string json) => JsonUtility.FromJson<AppleAppStoreReceipt>(json);
    }
}
