/*
 * Lets the user choose where to save a PDF and opens that file. It returns the file paired with
 * its full path, or null when the dialog is cancelled or the file cannot be opened.
 */
using System.Windows;
using Melvimex.Localization.Provider;
using Melvimex.Sign.Document.Model;
using Microsoft.Win32;

namespace Melvimex.Sign.Document.Controller
{
    public class SaveFileController
    {
        private const string FileFilter = "Documents (*.pdf)|*.pdf;";

        private const string DefaultExtension = "pdf";

        public File SaveFile(string documentName)
        {
            var saveFileDialog = new SaveFileDialog
            {
                Filter = FileFilter,
                DefaultExt = DefaultExtension,
                FileName = documentName
            };

            // ShowDialog returns a nullable bool, so both false and null count as cancellation.
            if (saveFileDialog.ShowDialog() != true)
            {
                return null;
            }

            try
            {
                // OpenFile opens the chosen file for writing, and the returned File keeps that
                // stream open for the caller. An IOException, such as the file being in use, shows
                // a localized warning instead.
                return new File(saveFileDialog.OpenFile(), saveFileDialog.FileName);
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
