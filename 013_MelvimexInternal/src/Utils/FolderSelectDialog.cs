using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Melvimex.Internal.Utils
{
    /// <summary>
    /// Lets the user pick a folder to attach, over the Windows Forms folder browser. The browser
    /// picks one folder at a time, so with multiSelect the user picks folders one after another
    /// until a pick is cancelled.
    /// </summary>
    public class FolderSelectDialog
    {
        private readonly bool _multiSelect;
        private readonly List<string> _fileNames = new List<string>();

        public FolderSelectDialog(bool multiSelect)
        {
            _multiSelect = multiSelect;
        }

        public string Title { get; set; }

        /// <summary>
        /// The folders picked by the last ShowDialog, in the order they were picked.
        /// </summary>
        public IEnumerable<string> FileNames => _fileNames;

        /// <summary>
        /// Shows the browser above the owner window; true when at least one folder was picked.
        /// </summary>
        public bool ShowDialog(IntPtr owner)
        {
            _fileNames.Clear();
            var ownerWindow = new NativeWindow();
            ownerWindow.AssignHandle(owner);
            try
            {
                while (true)
                {
                    using (var dialog = new FolderBrowserDialog { Description = Title, ShowNewFolderButton = false })
                    {
                        if (dialog.ShowDialog(ownerWindow) != DialogResult.OK || string.IsNullOrEmpty(dialog.SelectedPath))
                        {
                            break;
                        }

                        if (!_fileNames.Contains(dialog.SelectedPath))
                        {
                            _fileNames.Add(dialog.SelectedPath);
                        }
                    }

                    if (!_multiSelect)
                    {
                        break;
                    }
                }
            }
            finally
            {
                ownerWindow.ReleaseHandle();
            }

            return _fileNames.Count > 0;
        }
    }
}
