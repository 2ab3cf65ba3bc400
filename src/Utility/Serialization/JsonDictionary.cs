/*
 * Stores key/value entries as a serialized array of JsonKeyValuePair objects, so Unity
 * serialization writes them under "pairs" as an array of key/value objects. Entries keep the
 * source's enumeration order, duplicate keys stay as they come, and the collection offers
 * enumeration and Count but no lookup by key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ElteVan.Mimicry.Utility.Serialization
{
    [Serializable]
    public class JsonDictionary<TKey, TValue> : IReadOnlyCollection<JsonKeyValuePair<TKey, TValue>>
    {
        [SerializeField] JsonKeyValuePair<TKey, TValue>[] pairs;

        public JsonDictionary(IEnumerable<KeyValuePair<TKey, TValue>> source)
        {
            pairs = source.Select(x => new JsonKeyValuePair<TKey, TValue>(x.Key, x.Value)).ToArray();
        }

        public IEnumerator<JsonKeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return pairs.AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count => pairs.Length;
    }
}
