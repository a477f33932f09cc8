/*
 * Lists the known settings profiles and lets the user open, import, create or delete them. Every
 * path that opens a profile goes through LoadSelected, which first runs the password check and
 * only then makes the profile current in the settings service and shows "ProfileOverview". The
 * Settings collection is filled from the service at construction and refilled after a successful
 * delete.
 */
using MahApps.Metro.Controls.Dialogs;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class ProfileSelectorViewModel : ViewModelBase
    {
        private readonly IRegionManager _regionManager;
        private readonly ISyncSettingService _settingService;
        private DelegateCommand<SyncSettings> _loadSelectedCommand;
        private DelegateCommand _loadSettingsCommand;
        private DelegateCommand _newSettingsCommand;

        public ProfileSelectorViewModel(ISyncSettingService settingService, IRegionManager regionManager)
        {
            _regionManager = regionManager;
            _settingService = settingService;
            // Copies the service's profiles into the bound collection once; later changes in the
            // service show up only after a delete refills it.
            Settings.AddRange(_settingService.Settings);
        }

        public DelegateCommand<SyncSettings> DeleteSettingsCommand
        {
            // Created on first access and reused, like the other commands.
            get => _deleteSettingsCommand ?? (_deleteSettingsCommand = new DelegateCommand<SyncSettings>(DeleteSettings));
        }


        public DelegateCommand<SyncSettings> LoadSelectedCommand
            => _loadSelectedCommand ?? (_loadSelectedCommand = new DelegateCommand<SyncSettings>(LoadSelected));

        public DelegateCommand LoadSettingsCommand => _loadSettingsCommand ?? (_loadSettingsCommand = new DelegateCommand(LoadSettings));

        public DelegateCommand NewSettingsCommand => _newSettingsCommand ?? (_newSettingsCommand = new DelegateCommand(NewSettings));

        public ObservableCollection<SyncSettings> Settings { get; set; } = new ObservableCollection<SyncSettings>();

        private DelegateCommand<SyncSettings> _deleteSettingsCommand;

        /// <summary>
        /// Returns true when the profile can be opened: either it does not use custom-password
        /// encryption or is not encrypted, or it was decrypted, or the user confirmed removing the
        /// encryption.
        /// </summary>
        private async Task<bool> CheckSettingsPassword(SyncSettings settings)
        {
            if (settings.EncryptWithCustomPassword && settings.IsEncrypted)
            {
                var password = await ContainerLocator.Container
                   .Resolve<IShowDialogService>().ShowPasswordDialog("Enter Password", "Please enter the password needed to open this synctool settings profile.");
                // A null or empty result, for example from a cancelled prompt, stops the open
                // without trying to decrypt.
                if (string.IsNullOrEmpty(password))
                {
                    return false;
                }

                // A failed decryption offers a way out. The user must confirm twice, first
                // "Remove" and then the warning dialog, before the encryption is removed.
                if (!_settingService.DecryptSettings(settings, password))
                {
                    MessageDialogResult result = await ContainerLocator.Container
                        .Resolve<IShowDialogService>().ShowDialog("Wrong Password",
                            "Unable to decrypt the synctool settings profile with the provided password. Hit remove to remove the password encryption.",
                        MessageDialogStyle.AffirmativeAndNegative,
                        new MetroDialogSettings
                        {
                            NegativeButtonText = "Cancel",
                            AffirmativeButtonText = "Remove"
                        });
                    if (result == MessageDialogResult.Affirmative)
                    {
                        result = await ContainerLocator.Container
                            .Resolve<IShowDialogService>().ShowDialog("Remove Password",
                                "Removing the password will allow you to open this profile, but all encrypted fields will be wiped and this cannot be undone.",
                            MessageDialogStyle.AffirmativeAndNegative);
                        if (result == MessageDialogResult.Affirmative)
                        {
                            // The profile counts as openable once encryption is removed, even
                            // though the password was never accepted.
                            _settingService.RemoveEncryption(settings);
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs as async void, so callers such as LoadSettings and NewSettings return before the
        /// password check finishes.
        /// </summary>
        private async void LoadSelected(SyncSettings settings)
        {
            if (await CheckSettingsPassword(settings))
            {
                _settingService.SetCurrent(settings);
                _regionManager.RequestNavigate("MainContent", "ProfileOverview");
            }
        }

        private async void DeleteSettings(SyncSettings settings)
        {
            // The collection is rebuilt only when the service reports success; otherwise the list
            // stays as it was.
            if (await _settingService.DeleteSettings(settings))
            {
                Settings.Clear();
                Settings.AddRange(_settingService.Settings);
            }
        }

        /// <summary>
        /// Uses the Windows Forms file dialog with an XML filter that can be switched to all files.
        /// </summary>
        private void LoadSettings()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                DefaultExt = ".xml",
                Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*",
            };

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var settings = _settingService.LoadSettings(openFileDialog.FileName);
                // The loader can return several profiles, but only the first one is opened. A null
                // or empty result does nothing.
                if (settings != null && settings.Any())
                {
                    SyncSettings syncSettings = settings.First();
                    LoadSelected(syncSettings);
                }
            }
        }

        private void NewSettings()
        {
            // A null path means no file was chosen, and in that case nothing is created.
            var filePath = _settingService.ShowSaveDialog();
            if (filePath != null)
            {
                var settings = _settingService.CreateNewSettings(filePath);
                if (settings != null)
                {
                    LoadSelected(settings);
                }
            }
        }
    }
}
