/*
 * Google Play receipt parsed in two stages: first the outer receipt JSON, then its Payload string
 * is parsed again into PayloadData, which itself holds further nested JSON.
 */
using System;
using UnityEngine;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class GooglePlayReceipt
    {
        public PayloadData PayloadData;
        public String Store;
        public String TransactionID;
        public String Payload;

        public static GooglePlayReceipt FromJson(string json)
        {
            var receipt = JsonUtility.FromJson<GooglePlayReceipt>(json);
            receipt.PayloadData = PayloadData.FromJson(receipt.Payload);
            return receipt;
        }
    }
}
