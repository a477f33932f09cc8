using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Melvimex.Synctool.Worker.Utils
{
    /// <summary>
    /// Decrypts base64 text laid out as a 32-byte salt, then a 32-byte IV, then the ciphertext. The
    /// key is derived from a passphrase with PBKDF2.
    /// </summary>
    internal class EncryptionUtils
    {
        private static readonly string _defaultEncryptionKey = "<default-encryption-key>";
        private const int DerivationIterations = 1000;
        private const int Keysize = 256;

        /// <summary>
        /// Public callers can only use the built-in passphrase, because the overload that takes one
        /// is private.
        /// </summary>
        public static string Decrypt(string cipherText) => Decrypt(cipherText, _defaultEncryptionKey);

        /// <summary>
        /// Whitespace-only input also returns an empty string. Non-base64 input throws
        /// FormatException from Convert.FromBase64String.
        /// </summary>
        private static string Decrypt(string cipherText, string passPhrase)
        {
            //if encrypting an empty string, decrypting will always return an empty string, which is treated as an error.
            //to handle this case, only decrypt non-empty strings.
            if (!string.IsNullOrWhiteSpace(cipherText))
            {
                // Get the complete stream of bytes that represent:
                // [32 bytes of Salt] + [32 bytes of IV] + [n bytes of CipherText]
                byte[] cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);
                // Get the saltbytes by extracting the first 32 bytes from the supplied cipherText bytes.
                byte[] saltStringBytes =
                    cipherTextBytesWithSaltAndIv.Take(32).ToArray();
                // Get the IV bytes by extracting the next 32 bytes from the supplied cipherText bytes.
                byte[] ivStringBytes =
                    cipherTextBytesWithSaltAndIv.Skip(32).Take(32).ToArray();
                // Get the actual cipher text bytes by removing the first 64 bytes from the cipherText string.
                byte[] cipherTextBytes = cipherTextBytesWithSaltAndIv.Skip(32 + 32)
                    .Take(cipherTextBytesWithSaltAndIv.Length - 32 - 32).ToArray();
                // The salt comes from the message itself, so the same passphrase yields a
                // different key for each message. The salt and the 1000 iterations must match the
                // encrypting side.
                using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
                {
                    // 256 / 8 = 32 key bytes.
                    var keyBytes = password.GetBytes(Keysize / 8);
                    using (var symmetricKey = new RijndaelManaged())
                    {
                        // A 256-bit block needs a 32-byte IV, which matches the 32-byte slice
                        // above. AES fixes the block at 128 bits, so existing ciphertexts only
                        // decrypt with this Rijndael setting.
                        symmetricKey.BlockSize = 256;
                        symmetricKey.Mode = CipherMode.CBC;
                        symmetricKey.Padding = PaddingMode.PKCS7;
                        using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes))
                        {
                            using (var memoryStream = new MemoryStream(cipherTextBytes))
                            {
                                using (var cryptoStream
                                    = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                                {
                                    // With PKCS7 the plaintext is never longer than the
                                    // ciphertext, so this buffer is large enough.
                                    // decryptedByteCount trims the unused tail.
                                    byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                                    int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                                    memoryStream.Close();
                                    cryptoStream.Close();
                                    return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                                }
                            }
                        }
                    }
                }
            }

            // Reached only for null, empty or whitespace input.
            return string.Empty;
        }
    }
}
