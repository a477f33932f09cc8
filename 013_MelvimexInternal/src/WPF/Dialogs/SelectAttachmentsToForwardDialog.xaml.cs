using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Melvimex.Common;
using Melvimex.Core.Config;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Internal.WPF.Wrappers;

namespace Melvimex.Internal.WPF.Dialogs
{
    public partial class SelectAttachmentsToForwardDialog
    {
        public List<IMelvimexIncomingFile> Files { get; set; }
        public bool FilesAttachedToNonMelvimexMail => _alreadyAttachedSize > 0;

        public double MaxSizeToAttach => SystemConfigurationFacade.CurrentValue.MaxSizeForAttachmentsToAttachToMail;

        /// <summary>
        /// We only want to wrap this property to be able to bind the update through.
        /// </summary>
        public NotifyWrapper<double> TotalSizeOfSelectedFiles { get;  }

        /// <summary>
        /// Being static, this reads the limit once, at type initialisation.
        /// </summary>
        public static readonly string LargerThanMaxFileSizeNonMelvimexMail = $">{SystemConfigurationFacade.CurrentValue.MaxSizeForAttachmentsToAttachToMail}";
        private readonly double _alreadyAttachedSize;

        public SelectAttachmentsToForwardDialog(IEnumerable<IMelvimexIncomingFile> files, double alreadyAttachedSize)
        {
            Files = files.ToList();
            _alreadyAttachedSize = alreadyAttachedSize;

            Files.ForEach(f => f.AttachToNonMelvimexMessage = false); // If the dialog is cancelled, we want nothing to be attached so default this to false. (It can already be true if you clicked it, walked away to respond to a mail and came back).

            TotalSizeOfSelectedFiles = new NotifyWrapper<double>(Dispatcher, null) {Value = alreadyAttachedSize}; // We already use last size from already attached files when checking.
            InitializeComponent();
        }

        private void AttachmentSelectionCheckbox_CheckEvent(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox chk)
            {
                if (chk.DataContext is IMelvimexIncomingFile file)
                {
                    // The flag is set on the Files entry with the same IdOnServer.
                    IMelvimexIncomingFile viewedFile = Files.FirstOrDefault(f => f.IdOnServer == file.IdOnServer);
                    viewedFile.AttachToNonMelvimexMessage = chk.IsChecked == true;

                    // Checked and Unchecked fire only on a change, so adding or subtracting keeps
                    // a running sum. With 3 MB already attached, checking a 2 MB file gives 5 and
                    // unchecking it returns to 3.
                    TotalSizeOfSelectedFiles.Value += chk.IsChecked == true ? file.FileSizeInMb : -file.FileSizeInMb;

                    // Confirming stays enabled only while the total is strictly below the limit,
                    // so a total equal to the limit already blocks it. If there is no current
                    // configuration, the lifted comparison is false, which disables confirming and
                    // shows red.
                    SecondaryButtonIsEnabled = SystemConfigurationFacade.CurrentValue?.MaxSizeForAttachmentsToAttachToMail > TotalSizeOfSelectedFiles.Value;
                    SumOfAttachmentSize.Foreground = SystemConfigurationFacade.CurrentValue?.MaxSizeForAttachmentsToAttachToMail > TotalSizeOfSelectedFiles.Value
                        ? new SolidColorBrush(Melvimex.Common.Resources.CloverGreen)
                        : new SolidColorBrush(Melvimex.Common.Resources.LavaRedColor);
                }
            }
        }

        private void MelvimexDialogBase_PrimaryButtonClicked(object sender, System.EventArgs e)
        {
            Close();
        }

        private void MelvimexDialogBase_SecondaryButtonClicked(object sender, System.EventArgs e)
        {
            // A true DialogResult tells the caller to forward the files whose
            // AttachToNonMelvimexMessage flag is set.
            DialogResult = true;
            Close();
        }
    }
}
