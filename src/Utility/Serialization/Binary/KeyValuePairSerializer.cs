/*
 * Serializes a KeyValuePair as its key followed by its value, each written with the serializer the
 * factory supplies for that type.
 */
using System.Collections.Generic;
using System.IO;

namespace ElteVan.Mimicry.Utility.Serialization.Binary
{
    public class KeyValuePairSerializer<TKey, TValue> : IBinarySerializer<KeyValuePair<TKey, TValue>>
    {
        private readonly IBinarySerializer<TKey> keySerializer;
        private readonly IBinarySerializer<TValue> valueSerializer;

        public KeyValuePairSerializer()
        {
            // Resolved once per instance, and the factory caches this pair serializer; an
            // unsupported key or value type makes construction throw.
            keySerializer = BinarySerializerFactory.GetSerializer<TKey>();
            valueSerializer = BinarySerializerFactory.GetSerializer<TValue>();
        }

        public void Serialize(KeyValuePair<TKey, TValue> value, BinaryWriter writer)
        {
            keySerializer.Serialize(value.Key, writer);
            valueSerializer.Serialize(value.Value, writer);
        }

        public KeyValuePair<TKey, TValue> Deserialize(BinaryReader reader)
        {
            // Read order must match Serialize: key first, then value.
            TKey key = keySerializer.Deserialize(reader);
            TValue value = valueSerializer.Deserialize(reader);

            return new KeyValuePair<TKey, TValue>(key, value);
        }
    }
}
