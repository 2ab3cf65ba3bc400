/*
 * Delegates to the BinaryWriter and BinaryReader string methods, which write and read a length
 * prefix followed by the encoded characters.
 */
using System.IO;

namespace ElteVan.Mimicry.Utility.Serialization.Binary
{
    public class StringSerializer : IBinarySerializer<string>
    {
        public void Serialize(string value, BinaryWriter writer)
        {
            writer.Write(value);
        }

        public string Deserialize(BinaryReader reader)
        {
            return reader.ReadString();
        }
    }
}
