/*
 * Applies a repeating-key XOR stream transform through the ICryptoTransform interface, so it can
 * be used with CryptoStream. Because XOR is its own inverse, the same transform both encrypts and
 * decrypts. Its position in the key carries across calls, so each instance serves one stream.
 */
using System;
using System.Security.Cryptography;

namespace ElteVan.Mimicry.Utility.Security
{
    public class XorCryptoTransform : ICryptoTransform
    {
        private readonly int _keyLength;
        private readonly byte[] _key;
        /// <summary>
        /// Count of bytes processed so far; never reset, which is why CanReuseTransform is false.
        /// </summary>
        private int _position;

        public XorCryptoTransform(byte[] key)
        {
            // The caller's array is stored, not copied, so Dispose zeroes the caller's key bytes
            // too.
            _key = key ?? throw new ArgumentNullException(nameof(key));
            _keyLength = key.Length;
        }

        public bool CanReuseTransform => false;

        public bool CanTransformMultipleBlocks => true;

        /// <summary>
        /// A block size of 1 lets the transform handle any length without padding.
        /// </summary>
        public int InputBlockSize => 1;

        public int OutputBlockSize => 1;

        public void Dispose()
        {
            CryptographicOperations.ZeroMemory(_key);
        }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer,
            int outputOffset)
        {
            if (inputBuffer == null)
                throw new ArgumentNullException(nameof(inputBuffer));
            if (outputBuffer == null)
                throw new ArgumentNullException(nameof(outputBuffer));
            // The key index runs on across calls, so splitting data across calls gives the same
            // result as one call. With a 3-byte key, byte 4 uses key[1]. An empty key
            // throws DivideByZeroException when inputCount > 0.
            for (var i = 0; i < inputCount; i++) outputBuffer[outputOffset + i] = (byte)(inputBuffer[inputOffset + i] ^ _key[_position++ % _keyLength]);
            return inputCount;
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            // Allocates exactly inputCount bytes and continues the key position; an inputCount of
            // 0 returns an empty array and leaves the position unchanged.
            var outputBuffer = new byte[inputCount];
            TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, 0);
            return outputBuffer;
        }
    }
}
