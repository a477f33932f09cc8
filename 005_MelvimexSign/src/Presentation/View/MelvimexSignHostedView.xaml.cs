/*
 * Code-behind for a control hosted on a message. Setting HostedContext stores the message on the
 * view model, and the view model's change notification starts MessageReceivedProcessor. Handlers
 * wired in the markup download the original, the audit report or the signed copy. Each asks for a
 * destination through SaveFileController, calls DownloadController and then logs analytics. Other
 * handlers open sign or view dialogs from IDialogFactory. All services are resolved from the
 * container while the fields are initialised.
 */
using System;
using System.ComponentModel;
using System.IO;
using Melvimex.Common.Interfaces;
using Melvimex.Presentation.Component;
using Melvimex.Presentation.Component.Contracts;
using Melvimex.Sign.Analytics.Logger.Contracts;
using Melvimex.Sign.Document.Controller;
using Melvimex.Sign.Message.Processor;
using Melvimex.Sign.Presentation.Event;
using Melvimex.Sign.Presentation.Factory.Contracts;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Presentation.View;

public partial class MelvimexSignHostedView : ContainerAwareControl, IHostedControl
{
    private readonly MessageReceivedProcessor _messageReceivedProcessor = Get<MessageReceivedProcessor>();

    private readonly DownloadController _downloadController = Get<DownloadController>();
    private readonly SaveFileController _saveFileController = Get<SaveFileController>();

    private readonly IDialogFactory _dialogFactory = Get<IDialogFactory>();

    private readonly IAnalyticsLoggerWrapper _analyticsLoggerWrapper = Get<IAnalyticsLoggerWrapper>();

    private readonly ILogger _logger = Get<ILogger>();
    private readonly IUIController _melvimexUIController = Get<IUIController>();

    public MelvimexSignHostedViewModel ViewModel { get; }

    public object HostedContext
    {
        get => ViewModel.Message;
        // The direct cast throws InvalidCastException when the value is not an IMessageViewModel.
        set => ViewModel.Message = (Core.Message.ViewModel.Contracts.IMessageViewModel)value;
    }

    public MelvimexSignHostedView()
    {
        ViewModel = new MelvimexSignHostedViewModel();

        InitializeComponent();

        // The handler is attached after InitializeComponent, so only message changes made after
        // construction trigger processing.
        ViewModel.PropertyChanged += OnViewModelPropertyChanged;
    }

    /// <summary>
    /// As an async void handler, any exception from Process is not returned to the code that raised
    /// PropertyChanged.
    /// </summary>
    private async void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Changes to any other property are ignored.
        if (e.PropertyName != nameof(ViewModel.Message))
        {
            return;
        }

        await _messageReceivedProcessor.Process(ViewModel);
    }

    private async void OnDownloadOriginalDocument(object sender, DocumentAwareEventArgs e)
    {
        var destination = _saveFileController.SaveFile(e.Document.Document.Name);
        // A null destination ends the handler before any download or analytics call.
        if (destination == null)
        {
            return;
        }

        await _downloadController.DownloadOriginal(e.Document, destination, ViewModel.Message);
        _analyticsLoggerWrapper.LogDocumentDownloadedOriginal(e.Document, ViewModel.Documents, ViewModel.Message.Account);
    }

    private async void OnDownloadReport(object sender, DocumentAwareEventArgs e)
    {
        try
        {
            // The name is built from the document name without its extension plus a localized
            // suffix, so "contract.pdf" becomes "contract" followed by the audit suffix.
            var destination = _saveFileController.SaveFile(Path.GetFileNameWithoutExtension(e.Document.Document.Name) + Localization.Properties.Resources.melvimexSign_DownloadAuditReportSuffix_Text);
            if (destination == null)
            {
                return;
            }

            await _downloadController.DownloadReport(e.Document, destination, ViewModel.Message);
        }
        catch (ArgumentException ex)
        {
            _logger.LogException(ex, Common.Types.ELogLevel.Error);
        }

        // This line is skipped when the user returns early with no destination, because that
        // return sits inside the try.
        _analyticsLoggerWrapper.LogDocumentDownloadedAudit(e.Document, ViewModel.Documents, ViewModel.Message.Account);
    }

    private async void OnDownloadSignedDocument(object sender, DocumentAwareEventArgs e)
    {
        try
        {
            // Same naming rule as the audit report, but with the signed-document suffix.
            var destination = _saveFileController.SaveFile(Path.GetFileNameWithoutExtension(e.Document.Document.Name) + Localization.Properties.Resources.melvimexSign_DownloadSignedSuffix_Text);
            if (destination == null)
            {
                return;
            }

            await _downloadController.DownloadSigned(e.Document, destination, ViewModel.Message);
        }
        catch (ArgumentException ex)
        {
            _logger.LogException(ex, Common.Types.ELogLevel.Error);
        }

        _analyticsLoggerWrapper.LogDocumentDownloadedSigned(e.Document, ViewModel.Documents, ViewModel.Message.Account);
    }

    private void OnDocumentSign(object sender, DocumentAwareEventArgs e)
    {
        // The sign dialog gets every document of the message, not just the one clicked.
        var window = _dialogFactory.CreateSignDialog(e.Document, ViewModel.Message, ViewModel.Documents);

        _melvimexUIController.ShowDialogWithParent(window, true);
    }

    private void OnDocumentView(object sender, DocumentAwareEventArgs e)
    {
        // The view dialog needs only the clicked document and the message.
        var window = _dialogFactory.CreateViewDialog(e.Document, ViewModel.Message);

        _melvimexUIController.ShowDialogWithParent(window, true);
    }
}
