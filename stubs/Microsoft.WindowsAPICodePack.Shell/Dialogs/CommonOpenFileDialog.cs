// Stand-in for the Windows API Code Pack's Microsoft.WindowsAPICodePack.Dialogs (no registry serves it here), written
// from the Synctool app's folder picker: shown through the WinForms folder browser; plain, for a WPF app that
// can't run here.
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }

        public bool EnsurePathExists { get; set; }

        public bool EnsureValidNames { get; set; }

        public bool Multiselect { get; set; }

        public string InitialDirectory { get; set; }

        public string FileName { get; private set; }

        /// <summary>
        /// A folder picker picks one existing folder; otherwise one file (or several with Multiselect, the first in
        /// FileName).
        /// </summary>
        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var dialog = new FolderBrowserDialog { ShowNewFolderButton = !EnsurePathExists })
                {
                    if (!string.IsNullOrEmpty(InitialDirectory) && Directory.Exists(InitialDirectory))
                        dialog.SelectedPath = InitialDirectory;
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dialog.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
            }

            using (var dialog = new OpenFileDialog
            {
                Multiselect = Multiselect,
                CheckPathExists = EnsurePathExists,
                ValidateNames = EnsureValidNames,
                InitialDirectory = InitialDirectory ?? string.Empty
            })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return CommonFileDialogResult.Cancel;
                FileName = dialog.FileName;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
