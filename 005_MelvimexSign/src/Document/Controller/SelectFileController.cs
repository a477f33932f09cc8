/*
 * Lets the user pick one PDF or DOCX file and opens it for reading. It returns the file paired
 * with its name, or null on cancellation, or after a localized warning when the file cannot be
 * opened.
 */
using Melvimex.Localization.Provider;
using Melvimex.Sign.Document.Model;
using Microsoft.Win32;
using System.Windows;

namespace Melvimex.Sign.Document.Controller
{
    public class SelectFileController
    {
        private const string FileFilter = "Documents (*.pdf;*.docx)|*.pdf;*.docx;";

        public File SelectFile()
        {
            var openFileDialog = new OpenFileDialog
            {
                Multiselect = false,
                Filter = FileFilter
            };

            if (openFileDialog.ShowDialog() != true)
            {
                return null;
            }

            try
            {
                // SafeFileName holds only the file name without its directory, unlike the full
                // path that SaveFileController stores.
                return new File(openFileDialog.OpenFile(), openFileDialog.SafeFileName);
            }
            catch (System.IO.IOException)
            {
                MessageBox.Show(ResourceProvider.GetString("melvimexSign_FileInUseMessage_Text"),
                    ResourceProvider.GetString("melvimexSign_FileInUseMessage_Caption"), MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return null;
            }
        }
    }
}
