/*
 * Stores an ObscuredInt as its plain 4-byte int value and wraps the value read back in a new
 * ObscuredInt.
 */
using System.IO;

using CodeStage.AntiCheat.ObscuredTypes;

namespace ElteVan.Mimicry.Utility.Serialization.Binary
{
    public class ObscuredIntSerializer : IBinarySerializer<ObscuredInt>
    {
        public void Serialize(ObscuredInt value, BinaryWriter writer)
        {
            writer.Write((int) value);
        }

        public ObscuredInt Deserialize(BinaryReader reader)
        {
            return (ObscuredInt) reader.ReadInt32();
        }
    }
}
