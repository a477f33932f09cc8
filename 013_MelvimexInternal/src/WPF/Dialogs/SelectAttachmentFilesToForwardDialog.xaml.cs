/*
 * Lets the user choose which incoming files to attach to an outgoing mail while keeping a running
 * size total against a configured maximum. The constructor copies the files, clears every
 * attachment flag and seeds the total with the size already attached. The checkbox handler then
 * adds or subtracts each toggled file's size. The secondary button is enabled, and the sum is
 * coloured green, only while the total stays below the maximum. The caller reads the flags on
 * Files after the dialog closes.
 */
using System;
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

namespace Melvimex.Internal.WPF.Dialogs;

/// <summary>
/// Interaction logic for SelectAttachmentsToForwardDialog.xaml
/// Note that this dialog only returns information about what attachments are checked and unchecked, the attachments will
/// still need to be downloaded and added to an e-mail client.
/// </summary>
public partial class SelectAttachmentsToForwardDialog
{
    public List<IMelvimexIncomingFile> Files { get; set; }

    private readonly double _alreadyAttachedSize;

    public bool FilesAttachedToNonMelvimexMail => _alreadyAttachedSize > 0.0;

    public double MaxSizeToAttach => SystemConfigurationFacade.CurrentValue.MaxSizeForAttachmentsToAttachToMail;

    public static readonly string LargerThanMaxFileSizeNonMelvimexMail =
        ">" + SystemConfigurationFacade.CurrentValue.MaxSizeForAttachmentsToAttachToMail;

    private readonly NotifyWrapper<double> _totalSizeOfSelectedFiles;

    public NotifyWrapper<double> TotalSizeOfSelectedFiles => _totalSizeOfSelectedFiles;

    public SelectAttachmentsToForwardDialog(IEnumerable<IMelvimexIncomingFile> files, double alreadyAttachedSize)
    {
        Files = files.ToList();
        _alreadyAttachedSize = alreadyAttachedSize;

        // Start with all files unchecked.
        Files.ForEach(f => { f.AttachToNonMelvimexMessage = false; });
        _totalSizeOfSelectedFiles = new NotifyWrapper<double>(Dispatcher); 
        // Seeding with the already attached size makes the limit check count space already used: 3
        // MB attached plus a 4 MB file checked gives 7.
        TotalSizeOfSelectedFiles.Value = alreadyAttachedSize;
        
        InitializeComponent();
    }

    private void AttachmentSelectionCheckbox_CheckEvent(object sender, RoutedEventArgs e)
    {
        if (sender is CheckBox checkBox)
        {
            if (checkBox.DataContext is IMelvimexIncomingFile file)
            {
                // Sets the flag on the matching entry in Files, found by IdOnServer, rather than
                // on the data context object itself.
                var clickedFile = Files.FirstOrDefault(f => f.IdOnServer == file.IdOnServer);
                clickedFile.AttachToNonMelvimexMessage = checkBox.IsChecked ?? false;

                // Unchecking subtracts the size that checking added, so unchecking everything
                // returns the total to its seed.
                TotalSizeOfSelectedFiles.Value += checkBox.IsChecked == true
                    ? file.FileSizeInMb
                    : -file.FileSizeInMb;
                
                // The comparison is strict: with a maximum of 10 and a total of exactly 10, the
                // button is disabled and the sum turns red.
                SecondaryButtonIsEnabled = SystemConfigurationFacade.CurrentValue?.MaxSizeForAttachmentsToAttachToMail > TotalSizeOfSelectedFiles.Value;
              
                SumOfAttachmentSize.Foreground = SystemConfigurationFacade.CurrentValue?.MaxSizeForAttachmentsToAttachToMail > TotalSizeOfSelectedFiles.Value
                    ? new SolidColorBrush(Melvimex.Common.Resources.CloverGreen)
                    : new SolidColorBrush(Melvimex.Common.Resources.LavaRedColor);
            }
        }
    }

    private void MelvimexDialogBase_PrimaryButtonClicked(object sender, EventArgs e)
    {
        Close();
    }
    
    private void MelvimexDialogBase_SecondaryButtonClicked(object sender, EventArgs e)
    {
        // Only this button sets DialogResult to true; the primary button closes without setting
        // it.
        DialogResult = true;
        Close();
    }
}
