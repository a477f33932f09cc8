/*
 * Encrypts and decrypts, in place, every non-null string property marked Encryptable across a
 * SyncSettings object graph. It uses AES-CBC with a key derived from either the user's custom
 * password or a built-in default password, plus a random salt stored in the settings. For custom
 * passwords a separate PBKDF2 check value is also stored, so CheckPassword can verify a password
 * before decryption. EncryptData and DecryptData set and clear IsEncrypted, so a repeated call
 * returns early. Each field gets its own random IV, stored in front of the ciphertext, and the
 * result is Base64 text with a "_v2_" prefix for Version 2 attributes.
 */
using System;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Settings.Current;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Linq;

namespace Melvimex.Synctool.Worker.Settings
{
    internal class SettingsEncryption : WorkerBase, ISettingsEncryption
    {
        public SettingsEncryption(TypeRegistery factories) : base(null, factories)
        {
        }

        /// <summary>
        /// Recomputes the check value from the candidate password and the stored salt with the same
        /// derivation EncryptData used, then compares the Base64 strings. On a match it also stores
        /// the password in settings.Password. A missing or non-Base64 salt makes
        /// Convert.FromBase64String throw.
        /// </summary>
        public bool CheckPassword(SyncSettings settings, string password)
        {            
            var saltBytes = Convert.FromBase64String(settings.EncryptPasswordSalt);
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, saltBytes, _hashIterations))
            {            
                // Twenty derived bytes Base64-encode to a 28-character string: seven 4-character
                // groups, ending in one '=' of padding.
                var passwordCheck = Convert.ToBase64String(pbkdf2.GetBytes(_keyLength));

                // Set the password when password is correct
                if (settings.EncryptPasswordCheck == passwordCheck)
                    settings.Password = password;

                return settings.EncryptPasswordCheck == passwordCheck;
            }
        }
            
        public void DecryptData(SyncSettings settings, ISyncProgress progress)
        {
            // Already-plain settings are left alone, which keeps a second call from decrypting
            // twice.
            if (settings.IsEncrypted == false)
                return;

            // Return when there is no password and custom password is used
            if (settings.EncryptWithCustomPassword == true && String.IsNullOrWhiteSpace(settings.Password))
                return;

            string password;
            if (settings.EncryptWithCustomPassword)
            {
                password = settings.Password;

                if (!CheckPassword(settings, password))
                    progress.ReportError("Unable to decrypt data, invalid password", true, EEventId.DecryptionError);
            }
            else
            {
                // With no custom password, the default password is combined with the stored salt,
                // so the salt alone makes the key specific to these settings.
                password = _defaultPassword;
            }

            var salt = Convert.FromBase64String(settings.EncryptPasswordSalt);
            // The key comes from a different derivation than the check value in CheckPassword
            // (PasswordDeriveBytes with SHA256 and 65536 iterations). The stored check string is
            // therefore never the AES key, even for the same password and salt.
            var key = GetKey(password, salt);
            // The traverser writes each lambda result back into its property, so a field that
            // fails to decrypt becomes "".
            SettingsTraverser.ApplyWithAttribute(settings, typeof(EncryptableAttribute), (object a, string s) => DecryptField(a as EncryptableAttribute, s, key, progress));
            // The flag is cleared only after all marked fields have been processed.
            settings.IsEncrypted = false;
        }

        public void EncryptData(SyncSettings settings, ISyncProgress progress)
        {
            if (settings.IsEncrypted)
                return;


            // Return when there is no password and custom password is used
            if (settings.EncryptWithCustomPassword == true && String.IsNullOrWhiteSpace(settings.Password))
                return;


            string password;
            byte[] salt;
            // A custom password keeps its salt only while the stored check still matches, so an
            // unchanged password reuses the same key. Any new or changed password gets a fresh
            // salt and a fresh check value.
            if (settings.EncryptWithCustomPassword)
            {
                password = settings.Password;

                // Update settings when no salt is present or when the check does not pass 
                bool updateSettings = String.IsNullOrWhiteSpace(settings.EncryptPasswordSalt) || String.IsNullOrWhiteSpace(settings.EncryptPasswordCheck) || !CheckPassword(settings, password);
                if (updateSettings)
                {
                    // Sixteen random bytes give a 24-character Base64 salt.
                    var rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
                    rng.GetBytes(salt = new byte[16]);
                    settings.EncryptPasswordSalt = Convert.ToBase64String(salt);

                    // Uses the same PBKDF2 parameters as CheckPassword, so a later CheckPassword
                    // with this password will match.
                    using (var pbkdf2 = new Rfc2898DeriveBytes(settings.Password, salt, _hashIterations))
                    {                       
                        var passwordCheck = Convert.ToBase64String(pbkdf2.GetBytes(_keyLength));
                        settings.EncryptPasswordCheck = passwordCheck;
                    }
                }
                else
                {
                    salt = Convert.FromBase64String(settings.EncryptPasswordSalt);
                }
            }
            else
            {
                // With the default password, a leftover check value means the salt was set up for
                // a custom password. In that case a new salt is made and the check value is
                // dropped.
                password = _defaultPassword;

                // Update settings when no salt is present or when there is a password check 
                bool updateSettings = String.IsNullOrWhiteSpace(settings.EncryptPasswordSalt) || !String.IsNullOrWhiteSpace(settings.EncryptPasswordCheck);
                if (updateSettings)
                {
                    var rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
                    rng.GetBytes(salt = new byte[16]);
                    settings.EncryptPasswordSalt = Convert.ToBase64String(salt);
                    // A null check value marks the settings as using the default password. The
                    // custom-password branch treats it as "needs new salt" if custom mode is
                    // switched on later.
                    settings.EncryptPasswordCheck = null;
                }
                else
                {
                    salt = Convert.FromBase64String(settings.EncryptPasswordSalt);
                }
            }

            // The key is derived only after the salt is settled, so DecryptData, which reads the
            // same stored salt, derives the same key.
            var key = GetKey(password, salt);
            SettingsTraverser.ApplyWithAttribute(settings, typeof(EncryptableAttribute), (object a, string s) => EncryptField(a as EncryptableAttribute, s, key, progress));
            // The flag is set after every marked field is replaced by its ciphertext; DecryptData
            // relies on it to decide whether to run.
            settings.IsEncrypted = true;
        }

        /// <summary>
        /// Encrypted values cannot be read once the salt and check are gone, so they are blanked to
        /// "". Values that are not encrypted stay as they are. Afterwards all password state is
        /// cleared and the settings count as unencrypted.
        /// </summary>
        public void RemoveEncryption(SyncSettings settings)
        {
            if (settings.IsEncrypted)
                SettingsTraverser.ApplyWithAttribute(settings, typeof(EncryptableAttribute), (object a, string s) => "");

            settings.Password = null;
            settings.EncryptPasswordCheck = null;
            settings.EncryptPasswordSalt = null;
            settings.IsEncrypted = false;
        }

        private string DecryptField(EncryptableAttribute attribute, string encryptedString, byte[] key, ISyncProgress progress)
        {
            // Blank values are returned unchanged, matching EncryptField, which never encrypts
            // them.
            if (string.IsNullOrWhiteSpace(encryptedString))
                return encryptedString;

            try
            {
                byte[] bytes;
                // For Version 2 fields, only values with the "_v2_" prefix are decrypted. A value
                // without the prefix is returned exactly as stored.
                if (attribute.Version == 2)
                {
                    if (encryptedString.StartsWith("_v2_"))
                        bytes = Convert.FromBase64String(encryptedString.Substring(4));
                    else
                        return encryptedString;
                }
                else
                {
                    bytes = Convert.FromBase64String(encryptedString);                   
                }

                // Layout is [IV length][IV][ciphertext]. With a 16-byte AES IV, byte 0 is 16,
                // bytes 1 to 16 are the IV, and the ciphertext starts at byte 17.
                int ivLength = (int)bytes[0];
                var iv = bytes.Skip(1).Take(ivLength).ToArray();
                var data = bytes.Skip(ivLength + 1).ToArray();

                using (var aes = Aes.Create())
                {
                    // GetKey returns 32 bytes, so this is AES-256.
                    aes.Key = key;
                    aes.IV = iv;
                    aes.Mode = CipherMode.CBC;
                    using (var decryptor = aes.CreateDecryptor())
                    using (var memoryStream = new MemoryStream())
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(data, 0, data.Length);
                        // Closing the CryptoStream flushes the final block and strips padding
                        // before the buffer is read. MemoryStream.ToArray still works after the
                        // stream is closed.
                        cryptoStream.Close();
                        return Encoding.UTF8.GetString(memoryStream.ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                // Bad Base64, a wrong key or broken padding all end here; the error is reported
                // and the field is blanked.
                progress.ReportError("Failed to decrypt data", true, EEventId.DecryptionError, e.Message);
                return "";
            }
        }

        private string EncryptField(EncryptableAttribute attribute, string plainText, byte[] key, ISyncProgress progress)
        {
            if (string.IsNullOrWhiteSpace(plainText))
                return plainText;

            try
            {
                using (var aes = Aes.Create())
                {
                    aes.Key = key;
                    // A fresh random IV for every field means the same plaintext gives different
                    // ciphertext on each call.
                    aes.GenerateIV();
                    aes.Mode = CipherMode.CBC;
                    var iv = aes.IV;

                    using (var encryptor = aes.CreateEncryptor())
                    using (var memoryStream = new MemoryStream())
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    using (var sw = new StreamWriter(cryptoStream))
                    {
                        // StreamWriter's default UTF-8 encoding matches the Encoding.UTF8 decode
                        // in DecryptField.
                        sw.Write(plainText);
                        // Closing the writer also closes the CryptoStream, which writes the padded
                        // final block; the second Close has no further effect.
                        sw.Close();
                        cryptoStream.Close();

                        var data = memoryStream.ToArray();
                        // Example: a 5-character value fills one 16-byte block, so 1 + 16 + 16 =
                        // 33 bytes. That encodes to 44 Base64 characters, or 48 with the "_v2_"
                        // prefix.
                        var combinedIvData = iv.Prepend((byte)iv.Length).Concat(data).ToArray();
                        string encrypted = Convert.ToBase64String(combinedIvData.ToArray());
                        if (attribute.Version == 2)
                            return "_v2_" + encrypted;
                        else
                            return encrypted;
                    }
                }
            }
            catch (Exception e)
            {
                progress.ReportError("Failed to encrypt data", true, EEventId.EncryptionError, e.Message);
                return "";
            }
        }

        /// <summary>
        /// The same password and salt always give the same 32 bytes, which is what lets decryption
        /// reproduce the encryption key.
        /// </summary>
        private byte[] GetKey(string password, byte[] salt)
        {
            using(var keyDeriver = new PasswordDeriveBytes(password, salt, "SHA256", _passwordIterations))
            {
                return keyDeriver.GetBytes(32);
            }
        }

        // The default password when a custom password is disabled
        private static readonly string _defaultPassword = "DEFAULT_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Length of the PBKDF2 password check value, not of the AES key, which GetKey makes 32
        /// bytes.
        /// </summary>
        private const int _keyLength = 20;
        /// <summary>
        /// Iteration count for the AES key derivation in GetKey.
        /// </summary>
        private const int _passwordIterations = 65536;
        /// <summary>
        /// Iteration count for the password check value in CheckPassword and EncryptData.
        /// </summary>
        private const int _hashIterations = 65535;
        private const int _saltLength = 16;
    }
}
