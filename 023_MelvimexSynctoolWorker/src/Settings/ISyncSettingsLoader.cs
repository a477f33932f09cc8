/*
 * Creates, loads, saves and templates SyncSettings by file path, and handles their password.
 * DecryptSettings returns a bool for the given password, while ResetPassword needs only the
 * settings.
 */
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Settings
{
    interface ISyncSettingsLoader
    {
        SyncSettings CreateNewSettings(string path);
        bool DecryptSettings(SyncSettings settings, string password, ISyncProgress progress);
        /// <summary>
        /// Takes no path argument, so the location must come from the settings object itself.
        /// </summary>
        void DeleteSettingsFromCurrentFilePath(SyncSettings settings, ISyncProgress progres);
        SyncSettings LoadFromFile(string path, ISyncProgress progress);
        void ResetPassword(SyncSettings settings);
        void Save(SyncSettings settings, string path, ISyncProgress progres);
        void SaveAsTemplate(SyncSettings settings, string path, ISyncProgress progress);
    }
}
