/*
 * Contract for keeping a list of SyncSettings with one marked current, moving settings to and from
 * file paths, and handling their password encryption.
 */
using MahApps.Metro.Controls.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Target;

namespace Melvimex.Synctool.App.Services.Interfaces
{
    public interface ISyncSettingService
    {
        SyncSettings Current { get; }
        List<SyncSettings> Settings { get; }

        SyncSettings CreateNewSettings(string path);
        /// <summary>
        /// Takes the settings and a password and returns a bool rather than a new settings object.
        /// </summary>
        bool DecryptSettings(SyncSettings settings, string password);
        List<SyncSettings> LoadRecentSettings();
        List<SyncSettings> LoadSettings(string path);
        void RemoveEncryption(SyncSettings settings);
        void SaveAsTemplate(SyncSettings settings, string path);
        void SaveSettings(SyncSettings settings, string path);
        void SetCurrent(SyncSettings current);
        /// <summary>
        /// The nullable return means callers must handle a null path before saving.
        /// </summary>
        string? ShowSaveDialog();
        /// <summary>
        /// The only asynchronous member here, with its bool result wrapped in a task.
        /// </summary>
        Task<bool> DeleteSettings(SyncSettings settings);
    }
}
