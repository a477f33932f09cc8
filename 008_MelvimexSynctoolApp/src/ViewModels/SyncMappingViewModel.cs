/*
 * Lets the user choose the source-to-target map file. Browse opens a save dialog, creates an empty
 * file if the chosen one does not exist, stores the path in the profile settings and refreshes
 * bindings.
 */
using System.IO;
using System.Windows.Forms;
using Prism.Commands;
using Prism.Ioc;
using Melvimex.Synctool.App.Services.Interfaces;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class SyncMappingViewModel : SettingsViewModelBase
    {
        public SyncMappingViewModel(ISyncSettingService settingService) : base(settingService)
        {
        }

        private DelegateCommand _browseCommand;
        public DelegateCommand BrowseCommand => _browseCommand ?? (_browseCommand = new DelegateCommand(Browse));

        private void Browse()
        {
            // A save dialog, unlike an open dialog, also allows a name that does not exist yet;
            // ".map" is added when the user types no extension.
            var saveFileDialog = new SaveFileDialog()
            {
                DefaultExt = ".map",
                Filter = "Map Files (*.map)|*.map|All Files (*.*)|*.*"
            };

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                var filename = saveFileDialog.FileName;
                if (!File.Exists(filename))
                {
                    // File.Create returns an open stream; disposing it at once leaves an empty
                    // file with no handle held.
                    File.Create(filename).Dispose();
                }

                Settings.SourceTargetMapFile = filename;
                // Changing a member of Settings raises no notification of its own, so the whole
                // Settings property is announced as changed.
                RaisePropertyChanged(nameof(Settings));
            }
        }
    }
}
