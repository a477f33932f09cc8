/*
 * Keeps the loaded sync settings profiles, the current profile, and a most-recently-used list of
 * profile paths stored under HKEY_CURRENT_USER. Initialize must run first, because every load and
 * save goes through the worker it stores. Loads are cached in Settings by CurrentPath, so a file
 * is loaded only once. SetCurrent and SaveSettings move the current profile's path to the end of
 * _recent, rewrite the registry list, and publish CurrentSettingsChangedEvent or
 * SettingsUnsavedEvent. DeleteSettings asks for confirmation before it deletes a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using Prism.Events;
using Prism.Ioc;
using Melvimex.Synctool.App.Events;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.App.Services
{
    internal class SyncSettingService : ISyncSettingService
    {
        private ISyncAnalytics _analytics;
        private ISettingsChangeTrackerService _changeTracker;

        /// <summary>
        /// Ordered oldest to newest, so the last entry is the most recently used path.
        /// </summary>
        private List<string> _recent = new List<string>();

        private IEventAggregator _eventAggregator;

        private ISyncLogger _logger;

        private SyncWorker _worker;

        public SyncSettings Current { get; private set; }

        /// <summary>
        /// The profile cache; LoadSettingsFromFile returns an entry from here when its CurrentPath
        /// matches.
        /// </summary>
        public List<SyncSettings> Settings { get; private set; } = new List<SyncSettings>();

        public SyncSettings CreateNewSettings(string path)
        {
            var settings = _worker.CreateNewSettings(path);
            // The path joins _recent but reaches the registry only at the next WriteRecent.
            _recent.Add(path);
            Settings.Add(settings);
            return settings;
        }

        public bool DecryptSettings(SyncSettings settings, string password)
        {
            return _worker.DecryptSettings(settings, password);
        }

        public void Initialize(
            WorkerService workerService,
            IEventAggregator eventAggregator,
            ISyncAnalytics analytics,
            ISyncLogger logger,
            ISettingsChangeTrackerService changeTracker)
        {
            _eventAggregator = eventAggregator;
            _analytics = analytics;
            _worker = workerService.Worker;
            _logger = logger;
            _changeTracker = changeTracker;
        }

        public List<SyncSettings> LoadRecentSettings()
        {
            // Registry names sort so that Recent001 comes last, which keeps the newest path last
            // here. Paths that no longer exist on disk are dropped, and each remaining path may be
            // a file or a folder.
            _recent = ReadFromRegistry().Where(File.Exists).ToList();
            return _recent.SelectMany(LoadSettings).ToList();
        }

        public List<SyncSettings> LoadSettings(string path)
        {
            var settings = new List<SyncSettings>();
            try
            {
                // A directory loads every profile file in it; anything else loads as one profile.
                // Any exception, including a missing path, is logged. A folder that fails partway
                // returns none of its profiles, because settings is assigned only after
                // LoadSettingsFromFolder returns.
                var att = File.GetAttributes(path);
                if (att.HasFlag(FileAttributes.Directory))
                {
                    settings = LoadSettingsFromFolder(path);
                }
                else
                {
                    settings.Add(LoadSettingsFromFile(path));
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Error while loading settings {path}.", ex, ESyncLogLevel.Error);
            }
            // Distinct removes repeats, and WhereNotNull drops any null results from the worker.
            return settings.Distinct().WhereNotNull().ToList();
        }

        public void RemoveEncryption(SyncSettings settings)
        {
            _worker.RemoveSettingsEncryption(settings);
        }

        public void SaveAsTemplate(SyncSettings settings, string path)
        {
            _worker.SaveSettings(settings, path, true);
        }

        public void SaveSettings(SyncSettings settings, string path)
        {
            // The file is written first, then the change tracker records the save and returns the
            // changes passed to analytics.
            _worker.SaveSettings(settings, path);
            var changes = _changeTracker.OnSettingsSaved();
            // Analytics is optional, so the call is skipped when none was given.
            _analytics?.LogProfileSave(settings, changes);

            // The recent list and the event use Current, not the settings argument, so Current
            // must be non-null.
            if (!(string.IsNullOrWhiteSpace(Current.CurrentPath)))
            {
                _recent.Remove(Current.CurrentPath);
                _recent.Add(Current.CurrentPath);
                WriteRecent();
            }

            _eventAggregator.GetEvent<SettingsUnsavedEvent>().Publish(Current);
        }

        public void SetCurrent(SyncSettings current)
        {
            // The change tracker sees the new profile before Current is replaced. current must be
            // non-null, because its CurrentPath is read below.
            _changeTracker.OnSettingsChanged(current);
            Current = current;
            _analytics?.SetCurrentSettings(Current);
            _eventAggregator.GetEvent<CurrentSettingsChangedEvent>().Publish(current);
            if (!(string.IsNullOrWhiteSpace(Current.CurrentPath)))
            {
                // Removing and then adding moves the path to the end without duplicating it:
                // setting a as current in [a,b,c] gives [b,c,a].
                _recent.Remove(Current.CurrentPath);
                _recent.Add(Current.CurrentPath);
                WriteRecent();
            }
        }

        public string ShowSaveDialog()
        {
            var savefile_dialog = new System.Windows.Forms.SaveFileDialog
            {
                DefaultExt = ".xml", // Default file extension   
                Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*" // Filter files by extension  
            };
            // Returns the chosen file name, or null if the dialog is cancelled.
            if (savefile_dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return savefile_dialog.FileName;
            }
            return null;
        }

        private SyncSettings LoadSettingsFromFile(string path)
        {
            // Matched by exact string equality on CurrentPath, so the cached instance is returned
            // instead of reading the file again.
            var existing = Settings?.WhereNotNull()?.FirstOrDefault(s => s.CurrentPath == path);
            if (existing != null)
            {
                return existing;
            }

            var newSettings = _worker.LoadSettings(path);
            Settings.Add(newSettings);
            return newSettings;
        }

        private List<SyncSettings> LoadSettingsFromFolder(string path)
        {
            var settings = new List<SyncSettings>();

            // If the folder cannot be created or fails the permission check, the result is an
            // empty list.
            if (GeneralUtils.CreateFolderAndCheckPermissions(path))
            {
                var dir = new DirectoryInfo(path);
                foreach (var file in dir.GetFiles())
                {
                    // Only .xml files are loaded, and the two files named by the AppSettingsFile
                    // and SnowPlowClientSessionFile constants are skipped (case-insensitive).
                    if (file.Extension?.ToLower() == ".xml" &&
                        !file.Name.Equals(SyncGlobalConstants.AppSettingsFile, StringComparison.OrdinalIgnoreCase) &&
                        !file.Name.Equals(SyncGlobalConstants.SnowPlowClientSessionFile, StringComparison.OrdinalIgnoreCase))
                    {
                        settings.Add(LoadSettingsFromFile(file.FullName));
                    }
                }
            }
            return settings.Distinct().WhereNotNull().ToList();
        }

        /// <summary>
        /// Walks a backslash-separated path one key at a time. For "A\B\C" it creates or opens A,
        /// recurses with "B\C", and returns C. Every key it opens goes into toBeDisposed so the
        /// caller can release them.
        /// </summary>
        private RegistryKey OpenOrCreateKeyChain(RegistryKey regKey, string keyChain, List<IDisposable> toBeDisposed)
        {
            var key = keyChain.Split('\\').First();
            var newKey = regKey.CreateSubKey(key);
            toBeDisposed.Add(newKey);
            // For "A\" the length is 2 and key.Length + 1 is 2, so a trailing backslash ends the
            // walk without an empty key.
            if (keyChain.Length > key.Length + 1) // +1 because key will be followed by '\\'
            {
                return OpenOrCreateKeyChain(newKey, keyChain.Substring(key.Length + 1), toBeDisposed);
            }
            return newKey;
        }

        private List<string> ReadFromRegistry()
        {
            try
            {
                using (var regKey = Registry.CurrentUser)
                using (var profileKey = regKey.OpenSubKey(SyncGlobalConstants.RecentProfilesRegKey))
                {
                    // A missing key gives an empty list. Only values named with the "Recent"
                    // prefix and holding strings are read.
                    var keys = (profileKey?.GetValueNames() ?? new string[0]).Where(n => n.StartsWith("Recent"));
                    var dic = new Dictionary<string, string>();
                    foreach (var key in keys)
                    {
                        if (profileKey.GetValue(key) is string val)
                        {
                            dic[key] = val;
                        }
                    }
                    // Zero-padded names keep string order equal to numeric order, so Recent002
                    // comes before Recent010. Sorted descending, so Recent001, the newest, comes last.
                    return dic.OrderByDescending(kv => kv.Key).Select(kv => kv.Value).ToList();
                }
            }
            catch (Exception ex)
            {
                // Any registry failure is logged as a warning and treated as having no history.
                _logger.LogError("Error while reading recent profiles from registry.", ex, ESyncLogLevel.Warning);
                return new List<string>();
            }
        }

        private void WriteRecent()
        {
            var toBeDisposed = new List<IDisposable>();
            try
            {
                using (var regKey = Registry.CurrentUser)
                using (var profileKey = OpenOrCreateKeyChain(regKey, SyncGlobalConstants.RecentProfilesRegKey, toBeDisposed))
                {
                    // Written newest first: with _recent [a,b,c], Recent001=c, Recent002=b and
                    // Recent003=a. At most 100 entries are written, and higher-numbered values
                    // from earlier writes are not removed.
                    var toWrite = _recent.AsEnumerable().Reverse().ToList();
                    for (int i = 1; i <= toWrite.Count && i <= 100; i += 1)
                    {
                        profileKey.SetValue($"Recent{i:000}", toWrite[i - 1]);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Unable to write recent profiles to registery.", ex, ESyncLogLevel.Warning);
            }
            finally
            {
                // Releases every key opened along the chain, even when writing fails.
                toBeDisposed.ForEach(d => d.Dispose());
            }
        }

        public async Task<bool> DeleteSettings(SyncSettings settings)
        {
            // The dialog is awaited, and only an Affirmative answer deletes the file and removes
            // the profile from Settings; the method returns whether it did.
            var dialogService = ContainerLocator.Container.Resolve<IShowDialogService>();
            var result = await dialogService.ShowDialog($"Deleting Profile",
            $"Please confirm that you want to permanently delete the profile \"{settings.ProfileName}\", this cannot be undone.",
            MessageDialogStyle.AffirmativeAndNegative);

            if (result == MessageDialogResult.Affirmative)
            {
                // _recent and the registry are left untouched here, but LoadRecentSettings later
                // drops the deleted path through its File.Exists filter.
                File.Delete(settings.CurrentPath);
                Settings.Remove(settings);
                return true;
            }
            return false;
        }
    }
}
