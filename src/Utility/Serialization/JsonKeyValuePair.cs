/*
 * Pair of public fields that Unity serialization writes as "key" and "value"; it is the element
 * type of JsonDictionary.
 */
using System;

namespace ElteVan.Mimicry.Utility.Serialization
{
    [Serializable]
    public class JsonKeyValuePair<TKey, TValue>
    {
        public TKey key;
        public TValue value;

        public JsonKeyValuePair(TKey key, TValue value)
        {
            this.key = key;
            this.value = value;
        }
    }
}
