/*
 * Holds one secret as bytes and persists it with Windows DPAPI in the current-user scope. Save
 * draws a fresh random 32-byte entropy value, stores it in the current user's registry under a
 * value named after the key id, and returns the protected data as Base64 for the caller to keep.
 * Recover needs that same string and the stored entropy to restore the bytes. Registry keys opened
 * along the way are kept in a list and closed by Dispose, which also zeroes the held bytes.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Melvimex.Synctool.Worker.Utils
{
    internal class SecureData : IDisposable
    {
        private static readonly string MelvimexSecureRegLocation = @"Software\Melvimex\SyncTool\Secrets\";
        private readonly string _regValue;
        private readonly List<IDisposable> _disposeAll = new List<IDisposable>();
        private readonly string _regValuePrefix = "apikey";
        public byte[] Data
        {
            get
            {
                return _data;
            }
            set
            {
                // The previous array is zeroed before the new one is taken.
                ClearData();
                _data = value;
            }
        }

        private byte[] _data;

        public string StringData
        {
            get
            {
                if(Data != null)
                {
                    return Encoding.UTF8.GetString(Data);
                }
                return null;
            }
            set
            {
                // Empty or whitespace text stores null, which makes Save throw.
                Data = string.IsNullOrWhiteSpace(value) ? null : Encoding.UTF8.GetBytes(value);
            }
        }

        public SecureData(string apiKeyUuid)
        {
            // The registry value name is "apikey-" followed by the given id, so each id gets its
            // own entropy value.
            this._regValue = this._regValuePrefix + "-" + apiKeyUuid;
            this._data = new byte[0];
        }

        public SecureData(string data, string apiKeyUuid) : this(apiKeyUuid)
        {
            this.StringData = data;
        }

        public void Dispose()
        {
            ClearData();
            foreach(IDisposable dispose in _disposeAll)
            {
                dispose.Dispose();
            }
            _disposeAll.Clear();
        }

        public void Migrate()
        {
            try
            {
                // Moves entropy saved under the bare prefix name to this instance's value name and
                // deletes the old value. Failures are ignored, and nothing changes when the old
                // value is absent.
                RegistryKey secretsKey = OpenOrCreateKeyChain(Registry.CurrentUser, MelvimexSecureRegLocation, _disposeAll);
                byte[] oldSalt = secretsKey.GetValue(_regValuePrefix) as byte[];
                if (oldSalt != null)
                {
                    secretsKey.SetValue(_regValue, oldSalt, RegistryValueKind.Binary);
                    secretsKey.DeleteValue(_regValuePrefix, false);
                }
            }
            catch
            {
            }
        }

        public bool Recover(string secureString)
        {
            try
            {
                // Cleared first, so a failed recovery leaves Data null rather than holding old
                // bytes.
                ClearData();
                byte[] salt = OpenOrCreateKeyChain(Registry.CurrentUser, MelvimexSecureRegLocation, _disposeAll).GetValue(_regValue) as byte[];
                if (salt == null || secureString == null)
                    return false;
                // Bad Base64, the wrong entropy, or data protected by another user all end in the
                // catch and give false.
                byte[] encryptedData = System.Convert.FromBase64String(secureString);
                _data = ProtectedData.Unprotect(encryptedData, salt, DataProtectionScope.CurrentUser);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void RemoveData()
        {
            // Uses a local list so the keys are closed in finally instead of waiting for Dispose.
            List<IDisposable> toBeDisposed = new List<IDisposable>();
            try
            {
                RegistryKey secretsKey = OpenOrCreateKeyChain(Registry.CurrentUser, MelvimexSecureRegLocation, toBeDisposed);
                if (secretsKey.GetValueNames().Contains(this._regValue))
                {
                    secretsKey.DeleteValue(this._regValue, false);
                }
            }
            catch
            {
                return;
            }
            finally
            {
                foreach(IDisposable dispose in toBeDisposed)
                {
                    dispose.Dispose();
                }
            }
        }

        public string Save()
        {
            if (_data == null || _data.Length == 0)
            {
                throw new Exception("Data cannot be null or empty");
            }
            // Every call makes new entropy and overwrites the stored value, so Base64 strings
            // returned by earlier Save calls for the same id can no longer be recovered.
            byte[] salt = new byte[32];
            using (RNGCryptoServiceProvider saltProvider = new RNGCryptoServiceProvider())
                saltProvider.GetBytes(salt);
            string encryptedData = Convert.ToBase64String(ProtectedData.Protect(_data, salt, DataProtectionScope.CurrentUser));
            RegistryKey regKey = OpenOrCreateKeyChain(Registry.CurrentUser, MelvimexSecureRegLocation, _disposeAll);
            regKey.SetValue(this._regValue, salt, RegistryValueKind.Binary);
            return encryptedData;
        }

        /// <summary>
        /// Creates or opens each backslash-separated segment in turn. Example: "Software\A\B\"
        /// opens Software, then A, then B. At that point "B\" is only one character longer than
        /// "B", which ends the recursion, so the trailing backslash adds no empty key.
        /// </summary>
        private static RegistryKey OpenOrCreateKeyChain(RegistryKey regKey, string keyChain, List<IDisposable> toBeDisposed)
        {
            string firstPath = keyChain.Split('\\').First();
            RegistryKey newKey = regKey.CreateSubKey(firstPath);
            toBeDisposed.Add(newKey);
            if (keyChain.Length > (firstPath.Length + 1))
            {
                return OpenOrCreateKeyChain(newKey, keyChain.Substring(firstPath.Length + 1), toBeDisposed);
            }
            else
            {
                return newKey;
            }
        }

        private void ClearData()
        {
            // Overwrites each byte with zero before dropping the reference, so the plaintext does
            // not stay in this array.
            if(_data != null)
            {
                for(int i = 0; i < _data.Length; i++)
                {
                    _data[i] = 0x00;
                }
                _data = null;
            }
        }
    }
}
