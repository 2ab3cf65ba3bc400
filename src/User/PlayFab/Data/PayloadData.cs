/*
 * Receipt payload holding a signature and a json string; FromJson parses the outer object, then
 * parses that json string again into JsonData.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class PayloadData
    {
        public JsonData JsonData;
        public String signature;
        public String json;

        public static PayloadData FromJson(string json)
        {
            var data = JsonUtility.FromJson<PayloadData>(json);
            data.JsonData = JsonUtility.FromJson<JsonData>(data.json);
            return data;
        }
    }
}
