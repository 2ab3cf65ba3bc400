/*
 * Wraps a byte array and converts it implicitly to and from byte[], char[] (as UTF-8 text) and
 * ObscuredByteArray, and explicitly to and from Base64 text, so one value can be passed wherever
 * any of those types is expected.
 */
using System;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;

namespace ElteVan.Mimicry.Utility.Serialization
{
    public class Bytes
    {
        private readonly byte[] values;

        public Bytes(byte[] values)
        {
            // Keeps the given array by reference; the byte[] conversion returns that same array,
            // so a change made through one shows through the other.
            this.values = values;
        }

        // Base64
        public static Bytes FromBase64(string base64)
        {
            // Throws FormatException when the text is not valid Base64.
            return new Bytes(Convert.FromBase64String(base64));
        }

        public string ToBase64()
        {
            return Convert.ToBase64String(values);
        }

        // Implicit conversions

        public static implicit operator byte[](Bytes bytes)
        {
            return bytes.values;
        }

        public static implicit operator Bytes(byte[] bytes)
        {
            return new Bytes(bytes);
        }

        // char[]

        public static implicit operator char[](Bytes bytes)
        {
            return Encoding.UTF8.GetChars(bytes.values);
        }

        public static implicit operator Bytes(char[] chars)
        {
            return new Bytes(Encoding.UTF8.GetBytes(chars));
        }

        // ObscuredByteArray

        public static implicit operator ObscuredByteArray(Bytes bytes)
        {
            return bytes.values;
        }

        public static implicit operator Bytes(ObscuredByteArray chars)
        {
            return new Bytes(chars);
        }
    }
}
