/*
 * Contract for writing a T to a BinaryWriter and reading one back.
 */
using System.IO;

namespace ElteVan.Mimicry.Utility.Serialization.Binary
{
    public interface IBinarySerializer<T>
    {
        void Serialize(T value, BinaryWriter writer);

        T Deserialize(BinaryReader reader);
    }
}
