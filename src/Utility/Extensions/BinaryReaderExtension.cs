/*
 * Reads one value of type T from a BinaryReader with the serializer that BinarySerializerFactory
 * returns for T.
 */
using System.IO;
using ElteVan.Mimicry.Utility.Serialization.Binary;

namespace ElteVan.Mimicry.Utility.Extensions
{
    public static class BinaryReaderExtension
    {
        public static T ReadValue<T>(this BinaryReader reader)
        {
            return BinarySerializerFactory.GetSerializer<T>().Deserialize(reader);
        }
    }
}
