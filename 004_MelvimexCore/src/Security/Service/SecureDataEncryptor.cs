/*
 * Encrypts and decrypts strings with Windows DPAPI in current-user scope. Each key gets its own
 * random 32-byte entropy, stored as a binary value named by the key under a fixed
 * HKEY_CURRENT_USER subkey. Encrypt makes fresh entropy, protects the UTF-8 bytes, saves the
 * entropy and returns Base64. Decrypt reads the same key's entropy back and unprotects the Base64
 * input. Each Encrypt overwrites the key's entropy, so only the latest ciphertext for a key can be
 * decrypted, and only by the same Windows user.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Melvimex.Common.Utils;
using Melvimex.Core.Security.Exception;

namespace Melvimex.Core.Security.Service
{
    public static class SecureDataEncryptor
    {
        public static string Encrypt(string key, string data)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new SecureDataEncryptionException($"{nameof(key)} cannot be null or empty.",
                    new ArgumentNullException(nameof(key)));
            }

            // Whitespace-only data is rejected as well as null or empty data.
            if (string.IsNullOrWhiteSpace(data))
            {
                throw new SecureDataEncryptionException($"{nameof(data)} cannot be null or empty.",
                    new ArgumentNullException(nameof(data)));
            }

            var bytes = Encoding.UTF8.GetBytes(data);
            if (bytes.Length == 0)
            {
                throw new SecureDataEncryptionException("Data cannot be null or empty.");
            }

            var entropy = CreateRandomEntropy();
            var encryptedBytes = ProtectedData.Protect(bytes, entropy, DataProtectionScope.CurrentUser);
            // The entropy is saved only after Protect succeeds, so a failed encryption leaves any
            // earlier entropy for this key in place.
            SaveEntropy(key, entropy);
            return Convert.ToBase64String(encryptedBytes);
        }

        public static string Decrypt(string key, string encryptedData)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new SecureDataDecryptionException($"{nameof(key)} cannot be null or empty.",
                    new ArgumentNullException(nameof(key)));
            }

            if (string.IsNullOrWhiteSpace(encryptedData))
            {
                throw new SecureDataDecryptionException($"{nameof(encryptedData)} cannot be null or empty.",
                    new ArgumentNullException(nameof(encryptedData)));
            }

            // A key that was never used for encryption has no registry value, so this is null and
            // decryption fails with "Entropy is invalid."
            var entropy = RetrieveEntropy(key);
            if (entropy == null || entropy.Length == 0)
            {
                throw new SecureDataDecryptionException("Entropy is invalid.");
            }

            try
            {
                // Malformed Base64 throws FormatException, which the general catch wraps.
                var b64EncodedByte = Convert.FromBase64String(encryptedData);
                var decryptedBtytes = ProtectedData.Unprotect(b64EncodedByte, entropy, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(decryptedBtytes);
            }
            catch (CryptographicException e)
            {
                // Wrong entropy, data protected by another user or altered bytes all end up here.
                throw new SecureDataDecryptionException(
                    "Failed to unprotect data due to cryptographic error.", e);
            }
            catch (System.Exception e)
            {
                throw new SecureDataDecryptionException("Failed to decrypt data", e);
            }
        }

        /// <summary>
        /// Joins the two parts with a hyphen, so ("Mail", "Token") gives "Mail-Token".
        /// </summary>
        public static string GetKey(string keyOwner, string keyName)
        {
            return keyOwner + "-" + keyName;
        }

        private static byte[] CreateRandomEntropy()
        {
            // Fresh entropy for every Encrypt call, filled by a cryptographic generator.
            var entropy = new byte[32];

            using (var provider = new RNGCryptoServiceProvider())
            {
                provider.GetBytes(entropy);
                return entropy;
            }
        }

        private static byte[] RetrieveEntropy(string key)
        {
            return ExecuteOnRegistryKey(registryKey => registryKey.GetValue(key) as byte[]);
        }

        private static void SaveEntropy(string key, byte[] entropy)
        {
            ExecuteOnRegistryKey(registryKey => { registryKey.SetValue(key, entropy, RegistryValueKind.Binary); });
        }

        private static void ExecuteOnRegistryKey(Action<RegistryKey> action)
        {
            // Adapts an Action to the Func overload by returning null.
            ExecuteOnRegistryKey<object>(registryKey =>
            {
                action.Invoke(registryKey);
                return null;
            });
        }

        /// <summary>
        /// Opens the fixed subkey chain under HKEY_CURRENT_USER, creating it if needed, and runs
        /// the action on the key returned. The registry keys collected in disposables are disposed
        /// only after the action's result is taken, so the result must not depend on the key
        /// staying open.
        /// </summary>
        private static T ExecuteOnRegistryKey<T>(Func<RegistryKey, T> action)
        {
            List<IDisposable> disposables = new List<IDisposable>();

            RegistryKey key = RegistryUtils.OpenOrCreateKeyChain(
                Microsoft.Win32.Registry.CurrentUser,
                @"Software\Melvimex\OfficePlugin\Secrets\",
                disposables);

            var result = action.Invoke(key);

            disposables.Map(i => i.Dispose());

            return result;
        }
    }
}
