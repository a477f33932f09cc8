using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Dialogs;

public partial class ShowAttachmentAddingDialog
{
    private readonly object _mail;
    // Turning this into an observable collection will update the ui whenever an item is added.
    public ObservableCollection<IMelvimexIncomingFile> Files { get; set; } = new();

    private readonly List<IMelvimexIncomingFile> _files;
    private readonly IMelvimexIncomingMessage _melvimexIncomingMessage;

    private bool _canClose;
    public NotifyWrapper<bool> AddingSuccessfully { get; }

    public ShowAttachmentAddingDialog(IEnumerable<IMelvimexIncomingFile> files, object mail, IMelvimexIncomingMessage melvimexIncomingMessage)
    {
        _mail = mail;
        _files = files.ToList();
        _melvimexIncomingMessage = melvimexIncomingMessage;
        PrimaryButtonIsEnabled = false;
        AddingSuccessfully = new NotifyWrapper<bool>(Dispatcher) { Value = false };

        InitializeComponent();
        MainText.Text = ResourceProvider.GetString("melvimexAttachmentAddingDialog_StartText");

        // Attaching starts only after InitializeComponent, so MainText exists when the result is
        // written.
        Task.Run(AddAttachments);
    }

    private void AddAttachments()
    {
        // The whole loop runs on the UI thread, and each awaited download hands the thread back
        // between files, so the dialog stays responsive.
        Dispatcher.Invoke(async () =>
        {
            // Files are processed smallest first.
            foreach (var zivFile in _files.OrderBy(f => f.Size))
            {
                // Start downloading for each file if they are not locally available
                if (zivFile.Status is not EIncomingFileStatus.Local || !File.Exists(zivFile.LocalCopy))
                {
                    zivFile.Status = EIncomingFileStatus.OnServer;
                    await zivFile.StartAutoDownloadAsync(false);
                }
                try
                {
                    // Result=True -> File successfuly attached to email.
                    // Result=False -> Failed to attach file to email.
                    zivFile.SuccessfullyAttachedToNonMelvimexMessage = MelvimexCore.Get<IPluginCaller>().AddFileToMail(_mail, zivFile, false);
                }
                catch (Exception ex)
                {
                    // A failed attach is logged and the loop goes on, so one bad file does not
                    // stop the rest.
                    MelvimexCore.Get<ILogger>().LogException(ex);
                }
            }

            UpdateUI();
        });
    }

    private void UpdateUI()
    {
        // With no files, All is true and the success text is shown.
        if (_files.All(f => f.SuccessfullyAttachedToNonMelvimexMessage))
        {
            // All files were succesfully attached to the email, show info to the user
            HeadingText = ResourceProvider.GetString("melvimexAttachmentAddingDialog_HeaderText");
            MainText.Text = ResourceProvider.GetString("melvimexAttachmentAddionDialog_SucceededText");

            AddingSuccessfully.Value = true;
        }
        else
        {
            // Some files failed to attach to the email
            var unsucessfulFiles = _files.Where(f => !f.SuccessfullyAttachedToNonMelvimexMessage);
            foreach (var file in unsucessfulFiles)
            {
                Files.Add(file);
            }

            // The singular word is used only for exactly one failed file; any other count takes
            // the plural.
            var amountSubText = Files.Count == 1
                ? ResourceProvider.GetString("melvimexAttachmentWordSingular")?.ToLower()
                : ResourceProvider.GetString("melvimexAttachmentWordPlural")?.ToLower();
            
            MainText.Text = string.Format(ResourceProvider.GetString("melvimexAttachmentAddingDialog_ErrorText"), amountSubText);
            HeadingText = ResourceProvider.GetString("melvimexAttachmentAddingDialog_Header_MaximumExceededErrorText");
        }

        PrimaryButtonIsEnabled = true;
        // Until this point Closing is cancelled, so the window cannot be closed while attaching is
        // still running.
        _canClose = true;
    }

    private void MelvimexDialogBase_Closing(object sender, CancelEventArgs e)
    {
        e.Cancel = !_canClose;
    }

    private void MelvimexDialogBase_PrimaryButtonClicked(object sender, EventArgs e)
    {
        Close();
    }
}

/// <summary>
/// Keeps at most one open window of each concrete type, matched by exact runtime type.
/// </summary>
public static class ToastSingleton<T> where T : Window
{
    private static readonly List<T> _openToast = new();

    public static void BringDialogBaseToForeground(Type type)
    {
        var toast = _openToast.FirstOrDefault(toast => toast.GetType() == type);
        if (toast == null)
        {
            return;
        }

        toast.Activate();
    }

    public static void CloseDialogBase(Type type)
    {
        var toast = _openToast.FirstOrDefault(toast => toast.GetType() == type);
        if (toast != null)
        {
            var index = _openToast.IndexOf(toast);
            if (index != -1)
            {
                toast.Close();
                // The Closed handler has removed the entry if the window closed; this removes it
                // otherwise.
                _openToast.Remove(toast);
            }
        }
    }

    public static T GetInstanceOfDialogBase(Type type, object[] args = null)
    {
        if (!DialogIsOpen(type))
        {
            // args must match a constructor of type, and the created instance must be a T or the
            // cast throws. A window closed any other way than CloseDialogBase leaves the list too.
            var toast = (T)Activator.CreateInstance(type, args);
            toast.Closed += (_, _) => _openToast.Remove(toast);
            _openToast.Add(toast);
        }

        return _openToast.First(toast => toast.GetType() == type);
    }

    private static bool DialogIsOpen(Type type)
    {
        return _openToast.Any(toast => toast.GetType() == type);
    }
}
