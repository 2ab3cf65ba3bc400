/*
 * Writes a value with BinarySerializerFactory's serializer for T. For argument types that
 * BinaryWriter overloads itself, such as int or string, C# picks the instance Write instead.
 */
using System.IO;
using ElteVan.Mimicry.Utility.Serialization.Binary;

namespace ElteVan.Mimicry.Utility.Extensions
{
    public static class BinaryWriterExtension
    {
        public static void Write<T>(this BinaryWriter writer, T value)
        {
            BinarySerializerFactory.GetSerializer<T>().Serialize(value, writer);
        }
    }
}
