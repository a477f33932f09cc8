/*
 * Encrypts, decrypts or strips encryption on a SyncSettings instance, all returning void, and
 * checks a password against it with a bool result.
 */
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Settings
{
    interface ISettingsEncryption
    {
        bool CheckPassword(SyncSettings settings, string password);
        void DecryptData(SyncSettings settings, ISyncProgress progress);
        void EncryptData(SyncSettings settings, ISyncProgress progress);
        void RemoveEncryption(SyncSettings settings);
    }
}
