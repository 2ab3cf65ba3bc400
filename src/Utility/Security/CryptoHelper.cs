/*
 * Turns strings and typed values into salted, XOR-masked byte arrays and back for RPC payloads,
 * and derives a per-version password. Every encrypt path draws a fresh 16-byte random salt,
 * derives a 16-byte key from the password and that salt with PBKDF2 in CreateKey, and writes the
 * salt in front of the output. Each decrypt path reads those first 16 bytes back and derives the
 * same key, so only the password has to be shared. The AES stream pair follows the same pattern
 * but uses the generated IV as the salt.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

using CodeStage.AntiCheat.ObscuredTypes;

using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Serialization;

namespace ElteVan.Mimicry.Utility.Security
{
    public static class CryptoHelper
    {
        /// <summary>
        /// Chunk size for the Stream.CopyTo calls; it changes only how much is moved per read, not
        /// the bytes produced.
        /// </summary>
        private const int BufferSize = 81920; // 80Kb
        /// <summary>
        /// PBKDF2 iteration count shared by every derivation; the encrypt and decrypt sides must
        /// use the same value or their keys differ.
        /// </summary>
        private const byte Iterations = 10;
        /// <summary>
        /// Length of every derived key; the XOR paths repeat this 16-byte key across the data, and
        /// the AES paths use it as a 128-bit key.
        /// </summary>
        private const byte AesKeyLengthBytes = 128 / 8; // 128 bit
        /// <summary>
        /// Size of the random salt prefix that each encrypt path writes first and each decrypt path
        /// strips off before unmasking.
        /// </summary>
        private const byte AesSaltLengthBytes = 128 / 8; // 128 bit

        /// <summary>
        /// Invalid UTF-8, which the arbitrary bytes from a wrong password often are, throws instead
        /// of being silently replaced.
        /// </summary>
        private static readonly UTF8Encoding utf8 = new UTF8Encoding(false, true); // No BOM, throw on invalid bytes

        // Obfuscated so that the key is not visible in plain text in the binary.
        private static readonly ObscuredByteArray passwordSalt =
            ObscuredByteArray
                .FromEncrypted("ENCRYPTED_PASSWORD_SALT_BASE64".FromBase64(), "PASSWORD_SALT_CRYPTO_KEY_BASE64".FromBase64())
                .Also(it => it.RandomizeCryptoKey());

        public static ObscuredByteArray CreateVersionPassword(string name)
        {
            SemVer version = SemVer.currentVersion;
            // Only Major and Minor enter the password string, so name "lobby" at version 2.3 gives
            // "lobby.2.3"; builds sharing those two numbers derive the same key, and builds that
            // differ in either do not.
            return CreateKey(utf8.GetBytes($"{name}.{version.Major}.{version.Minor}"), passwordSalt);
        }

        public static byte[] EncryptRPCString(string text, byte[] password)
        {
            // Output is the 16-byte salt followed by one masked byte per UTF-8 byte, so "hi"
            // becomes 18 bytes.
            return EncryptXor(utf8.GetBytes(text), password);
        }

        public static string DecryptRPCString(byte[] data, byte[] password)
        {
            // Expects the salt-prefixed layout that EncryptRPCString produces; the unmasked bytes
            // are then decoded with the strict encoder.
            return utf8.GetString(DecryptXor(data, password));
        }

        public static byte[] EncryptRPCArgument<T>(T value, byte[] password)
        {
            using MemoryStream output = new MemoryStream();

            // Write a random salt to the beginning of the output stream so that decryption doesn't require knowledge of the salt.
            byte[] salt = GenerateRandomBytes(AesSaltLengthBytes);
            // A new salt on every call means equal values encrypt to different bytes each time.
            byte[] key  = CreateKey(password, salt);
            output.Write(salt, 0, salt.Length);

            // The block must close before ToArray: disposing the writer disposes the CryptoStream,
            // which flushes any final block into output, and MemoryStream.ToArray still works
            // after the stream is closed.
            using (XorCryptoTransform xor = new XorCryptoTransform(key))
            using (CryptoStream       xos = new CryptoStream(output, xor, CryptoStreamMode.Write))
            using (BinaryWriter       bw  = new BinaryWriter(xos, utf8))
            {
                // T here must match the T later passed to DecryptRPCArgument, so that ReadValue
                // parses the bytes this writer lays out.
                bw.Write(value);
            }

            return output.ToArray();
        }

        public static T DecryptRPCArgument<T>(byte[] data, byte[] password)
        {
            using MemoryStream input = new MemoryStream(data, false);

            // Read the random salt from the beginning of the input stream so that the exact same keys can be generated.
            byte[] saltBytes = new byte[AesSaltLengthBytes];
            // Consumes the first 16 bytes, so the CryptoStream below starts reading at the masked
            // payload.
            input.Read(saltBytes, 0, AesSaltLengthBytes);

            using XorCryptoTransform xor = new XorCryptoTransform(CreateKey(password, saltBytes));
            using CryptoStream       xis = new CryptoStream(input, xor, CryptoStreamMode.Read);
            using BinaryReader       br  = new BinaryReader(xis, utf8);

            return br.ReadValue<T>();
        }

        private static void EncryptAes(Stream input, Stream output, byte[] password)
        {
            using Aes aes = Aes.Create();
            // The random IV doubles as the PBKDF2 salt, so one 16-byte prefix serves both
            // purposes.
            aes.GenerateIV();
            byte[] iv = aes.IV;

            using (Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(password, iv, Iterations))
            {
                aes.Key = rfc.GetBytes(AesKeyLengthBytes);
            }

            // The IV goes out ahead of any ciphertext so that DecryptAes can read it first.
            output.Write(iv, 0, iv.Length);

            using ICryptoTransform encryptor = aes.CreateEncryptor();
            using CryptoStream     cos       = new CryptoStream(output, encryptor, CryptoStreamMode.Write);
            // Disposing cos when the method returns writes the final padded AES block.
            input.CopyTo(cos, BufferSize);
        }

        private static void DecryptAes(Stream input, Stream output, byte[] password)
        {
            using Aes aes    = Aes.Create();
            // Reads the 16-byte IV prefix; AesKeyLengthBytes equals the AES block and IV size of
            // 16, and the same bytes rebuild the key.
            byte[]    saltIv = new byte[AesKeyLengthBytes];
            input.Read(saltIv, 0, AesKeyLengthBytes);
            aes.IV = saltIv;

            using (Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(password, saltIv, Iterations))
            {
                aes.Key = rfc.GetBytes(AesKeyLengthBytes);
            }

            using ICryptoTransform decryptor = aes.CreateDecryptor();
            using CryptoStream     cis       = new CryptoStream(input, decryptor, CryptoStreamMode.Read);
            cis.CopyTo(output, BufferSize);
        }

        private static byte[] EncryptXor(byte[] data, byte[] password)
        {
            // Write a random salt to the beginning of the output stream so that decryption doesn't require knowledge of the salt.
            byte[] salt = GenerateRandomBytes(AesSaltLengthBytes);
            byte[] key  = CreateKey(password, salt);

            // Layout is the salt at offsets 0 to 15, then the masked data from offset 16 on.
            byte[] output = new byte[salt.Length + data.Length];
            System.Buffer.BlockCopy(salt, 0, output, 0, salt.Length);

            for (int i = 0; i < data.Length; i++)
            {
                // The 16-byte key repeats, so data byte 17 is XORed with key[17 % 16], which is
                // key[1].
                output[salt.Length + i] = (byte) (data[i] ^ key[i % key.Length]);
            }

            return output;
        }

        private static void EncryptXor(Stream input, Stream output, byte[] password)
        {
            // Write a random salt to the beginning of the output stream so that decryption doesn't require knowledge of the salt.
            byte[] salt = GenerateRandomBytes(AesSaltLengthBytes);
            byte[] key  = CreateKey(password, salt);
            // The salt is written straight to output, ahead of the CryptoStream, so it stays
            // unmasked.
            output.Write(salt, 0, salt.Length);

            using XorCryptoTransform transform = new XorCryptoTransform(key);
            using CryptoStream       cos       = new CryptoStream(output, transform, CryptoStreamMode.Write);
            input.CopyTo(cos, BufferSize);
        }

        private static byte[] DecryptXor(byte[] data, byte[] password)
        {
            // Read the random salt from the beginning of the input stream so that the exact same keys can be generated.
            byte[] salt = new byte[AesSaltLengthBytes];
            // Requires data to be at least 16 bytes long; shorter input makes this copy throw.
            System.Buffer.BlockCopy(data, 0, salt, 0, salt.Length);

            byte[] key    = CreateKey(password, salt);
            // Everything after the salt is payload, so an 18-byte input yields 2 bytes.
            byte[] output = new byte[data.Length - salt.Length];
            for (int i = 0; i < output.Length; i++)
            {
                // The same repeating-key XOR as encryption, since XOR with the same key byte
                // undoes itself.
                output[i] = (byte) (data[salt.Length + i] ^ key[i % key.Length]);
            }

            return output;
        }

        private static void DecryptXor(Stream input, Stream output, byte[] password)
        {
            // Read the random salt from the beginning of the input stream so that the exact same keys can be generated.
            byte[] salt = new byte[AesSaltLengthBytes];
            input.Read(salt, 0, AesSaltLengthBytes);

            using XorCryptoTransform transform = new XorCryptoTransform(CreateKey(password, salt));
            using CryptoStream       cis       = new CryptoStream(input, transform, CryptoStreamMode.Read);
            cis.CopyTo(output, BufferSize);
        }

        /// <summary>
        /// Deterministic: the same password and salt always yield the same 16 bytes, which is what
        /// lets decryption rebuild the key from the stored salt.
        /// </summary>
        private static byte[] CreateKey(byte[] password, byte[] salt)
        {
            using Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(password, salt, Iterations);
            return rfc.GetBytes(AesKeyLengthBytes);
        }

        private static byte[] GenerateRandomBytes(int length)
        {
            byte[] value = new byte[length];
            // Fills the buffer from the cryptographic random number generator.
            RandomNumberGenerator.Fill(value);
            return value;
        }
    }
}
