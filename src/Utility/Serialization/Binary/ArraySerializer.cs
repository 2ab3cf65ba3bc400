/*
 * Writes an array as an Int32 length followed by each element in order, then reads it back the
 * same way. The element serializer comes from BinarySerializerFactory and is fetched once, at
 * construction.
 */
using System.IO;

namespace ElteVan.Mimicry.Utility.Serialization.Binary
{
    public class ArraySerializer<T> : IBinarySerializer<T[]>
    {
        private readonly IBinarySerializer<T> itemSerializer;

        public ArraySerializer()
        {
            itemSerializer = BinarySerializerFactory.GetSerializer<T>();
        }

        public void Serialize(T[] value, BinaryWriter writer)
        {
            writer.Write(value.Length);

            foreach (var item in value)
            {
                itemSerializer.Serialize(item, writer);
            }
        }

        public T[] Deserialize(BinaryReader reader)
        {
            var length = reader.ReadInt32();
            // Before allocating, rejects a negative length and, on seekable streams, a count
            // larger than the bytes left, so a corrupt prefix fails rather than allocating a huge
            // array.
            if (length < 0)
            {
                throw new InvalidDataException("Array length is negative");
            }

            var stream = reader.BaseStream;
            if (stream.CanSeek && length > stream.Length - stream.Position)
            {
                throw new EndOfStreamException("Array length exceeds the remaining data");
            }

            var values = new T[length];
            for (var i = 0; i < length; i++)
            {
                values[i] = itemSerializer.Deserialize(reader);
            }

            return values;
        }
    }
}
