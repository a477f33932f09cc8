/*
 * Code-behind for the sign pane of a draft message. StartSession passes the draft and view model
 * to the session manager, and the draft then supplies the account and the default documents.
 * Markup handlers upload files, delete documents, open the prepare dialog and log recipient role
 * changes. A default document is added back whenever a delete or a hide reset leaves the list
 * empty. OnAfterHide decides whether to reopen the pane or to remove the uploaded documents and
 * reset the list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Melvimex.Accounts;
using static Melvimex.Analytics.Models.Com.Melvimex.SignRecipientRoleUpdated;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Types;
using Melvimex.Core.Message.Provider.Contracts;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Messages;
using Melvimex.Office.Interop.Messages;
using Melvimex.Presentation.Component;
using Melvimex.Recipients;
using Melvimex.Sign.Analytics.Logger.Contracts;
using Melvimex.Sign.Document.Controller;
using Melvimex.Sign.Document.Controller.Contracts;
using Melvimex.Sign.Document.Model;
using Melvimex.Sign.Document.Service.Contracts;
using Melvimex.Sign.Presentation.Event;
using Melvimex.Sign.Presentation.Factory.Contracts;
using Melvimex.Sign.Presentation.ViewModel;
using Melvimex.Sign.Session.Manager.Contracts;
using Melvimex.Sign.Session.Provider.Contracts;

namespace Melvimex.Sign.Presentation.View;

public partial class MelvimexSignPaneView : ContainerAwareControl
{
    public MelvimexSignPaneViewModel ViewModel { get; }
    /// <summary>
    /// The draft is read on every access, so using Account before StartSession throws
    /// NullReferenceException.
    /// </summary>
    public IAccount Account => _melvimexDraftMessage.GetAccount();

    private readonly ISignSessionManager _signSessionManager = Get<ISignSessionManager>();
    private readonly ISignSessionProvider _signSessionProvider = Get<ISignSessionProvider>();
    private readonly IDocumentViewModelFactory _documentViewModelFactory = Get<IDocumentViewModelFactory>();
    private readonly SelectFileController _selectFileController = Get<SelectFileController>();
    private readonly UploadController _uploadController = Get<UploadController>();
    private readonly IPrepareController _prepareController = Get<IPrepareController>();
    private readonly IAnalyticsLoggerWrapper _analyticsLoggerWrapper = Get<IAnalyticsLoggerWrapper>();
    private readonly IUIController _melvimexUIController = Get<IUIController>();
    private readonly IDocumentRemovalService _documentRemovalService = Get<IDocumentRemovalService>();
    private readonly IMelvimexNestDocumentsProvider _melvimexNestDocumentsProvider = Get<IMelvimexNestDocumentsProvider>();
    private readonly IDialogFactory _dialogFactory = Get<IDialogFactory>();
    private readonly ICurrentMessageManager _currentMessageManager = Get<ICurrentMessageManager>();
    private readonly ILogger _logger = Get<ILogger>();

    /// <summary>
    /// Blocks a second prepare while one is still running or its dialog is still open.
    /// </summary>
    private bool _isInPrepareFlow;
    private IMelvimexDraftMessage _melvimexDraftMessage;

    public MelvimexSignPaneView()
    {
        ViewModel = new MelvimexSignPaneViewModel();

        InitializeComponent();
    }

    /// <summary>
    /// The manager is started before the draft is stored, so _melvimexDraftMessage stays unset if
    /// StartSession throws.
    /// </summary>
    public void StartSession(IMelvimexDraftMessage melvimexDraftMessage)
    {
        _signSessionManager.StartSession(melvimexDraftMessage, ViewModel);

        _melvimexDraftMessage = melvimexDraftMessage;
    }

    public void EndSession()
    {
        // The stored draft is passed as is, which is null when StartSession never finished.
        _signSessionManager.EndSession(_melvimexDraftMessage);
    }

    /// <summary>
    /// Each check below ends the method early and leaves the pane untouched. The checks are a
    /// missing draft, a pane that cannot be toggled, no sign documents stored for the message, and
    /// an account reported as logged out.
    /// </summary>
    public void OnAfterHide()
    {
        if (_melvimexDraftMessage is null)
        {
            return;
        }

        if (!MelvimexCore.Get<IUIController>().CanToggleSignPane)
        {
            return;
        }

        if (!_melvimexNestDocumentsProvider.HasSignDocuments(_melvimexDraftMessage.MelvimexMessageId.MessageId))
        {
            return;
        }

        // A null account does not stop the method, because null == false is false.
        if (Account?.IsLoggedIn == false)
        {
            return;
        }
        // When the call returns false, the pane is toggled back with true and the documents stay
        // as they are.
        if (!_melvimexUIController.ShowDisableWithMelvimexSignSession(ViewModel.Documents.Count))
        {
            _melvimexUIController.ToggleMelvimexSignPane(true);
            return;
        }

        foreach (var documentViewModel in ViewModel.Documents)
        {
            // Documents with no uploaded Document, such as the empty default entry, have nothing
            // to remove on the service.
            if (documentViewModel.Document is not null)
            {
                _documentRemovalService.RemoveDocument(documentViewModel.Document, Account);
            }
        }

        // The list is cleared, given a fresh default entry and refreshed before the pane is
        // toggled off.
        ViewModel.Documents.Clear();
        AddDefaultDocument();
        ViewModel.Refresh();
        _melvimexUIController.ToggleMelvimexSignPane(false);
    }

    private async void OnAddDocumentClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // The Uid is null when the sender is not an IconButton.
        _analyticsLoggerWrapper.LogButtonClicked((sender as Melvimex.Presentation.Component.IconButton)?.Uid, Account);
        // A null document means the upload creates a new default entry once a file is chosen.
        await DocumentUpload(new DocumentAwareEventArgs(null));
    }

    private async Task DocumentUpload(DocumentAwareEventArgs e)
    {
        var file = _selectFileController.SelectFile();
        if (file == null)
        {
            return;
        }

        // The default entry is added before the upload, so it stays in the list even when the
        // upload fails.
        var document = e.Document ?? AddDefaultDocument();
        await _uploadController.Upload(file, document, Account);

        // The success path runs only when the upload controller has not flagged the file as
        // failed.
        if (!document.File.HasUploadFailed)
        {
            _logger.LogMessage($"Succesful document upload for account {Account?.EmailAddress.Canonical}", Common.Types.ELogLevel.Info);

            OnSuccesfulDocumentUpload(document);
        }
    }

    private void OnSuccesfulDocumentUpload(DocumentViewModel document)
    {
        _analyticsLoggerWrapper.LogDocumentAdded(document.Document, ViewModel.UploadedDocuments, Account);

        // A count of one means this upload produced the first document. The current message is
        // then told that HasSignDocuments may have changed.
        if (ViewModel.Documents.Count == 1)
        {
            if (_currentMessageManager.Get() is IMelvimexBase melvimexMessage)
            {
                melvimexMessage.OnPropertyChanged(EPropertyChanged.HasSignDocuments);
            }
        }

        ViewModel.Refresh();
    }

    private void OnDocumentDelete(object sender, DocumentAwareEventArgs e)
    {
        _analyticsLoggerWrapper.LogDocumentRemoved(e.Document.Document, ViewModel.UploadedDocuments, Account);

        // Analytics are logged before the removal, using the uploaded list as it was before the
        // delete.
        ViewModel.Documents.Remove(e.Document);

        // When the last document is removed, the message is notified and an empty default entry is
        // added back.
        if (ViewModel.Documents.Count == 0)
        {
            if (_currentMessageManager.Get() is IMelvimexBase melvimexMessage)
            {
                melvimexMessage.OnPropertyChanged(EPropertyChanged.HasSignDocuments);
            }

            AddDefaultDocument();
        }

        ViewModel.Refresh();
    }

    private DocumentViewModel AddDefaultDocument()
    {
        // This depends on the draft stored by StartSession.
        var documentViewModel = _documentViewModelFactory.CreateDefault(_melvimexDraftMessage);
        ViewModel.Documents.Add(documentViewModel);

        return documentViewModel;
    }

    private void OnRecipientTypeChanged(object sender, RecipientAwareEventArgs e)
    {
        var document = ViewModel.Documents.FirstOrDefault(doc => doc.Recipients.Contains(e.Recipient));
        // Recipients are cloned so the copy can show the list as it was before the change.
        var copy = document.Recipients.Select(rec => rec.Clone()).ToList();

        // The changed recipient is found in the copy by case-insensitive email match. A null email
        // finds nothing and ends the method.
        var copiedRecipient = copy.Find(rec => rec.Email?.Equals(e.Recipient?.Email, StringComparison.OrdinalIgnoreCase) ?? false);
        if (copiedRecipient is null)
        {
            return;
        }

        copiedRecipient.Type = e.PreviousType;

        // Only changes to Signer or Reviewer are logged, and Reviewer is reported as VIEWER. Any
        // other type logs nothing.
        switch (e.Recipient.Type)
        {
            case Melvimex.Sign.Presentation.ViewModel.RecipientType.Signer:
                _analyticsLoggerWrapper.LogRecipientRoleUpdated(e.Recipient, copy, ViewModel.Documents.Select(doc => doc.Document), e.Recipient.Email, null, EUpdatedRole.SIGNER, Account);
                break;
            case Melvimex.Sign.Presentation.ViewModel.RecipientType.Reviewer:
                _analyticsLoggerWrapper.LogRecipientRoleUpdated(e.Recipient, copy, ViewModel.Documents.Select(doc => doc.Document), e.Recipient.Email, null, EUpdatedRole.VIEWER, Account);
                break;
        }
    }

    private async void OnDocumentPrepare(object sender, DocumentAwareEventArgs e)
    {
        if (_isInPrepareFlow)
        {
            return;
        }

        _isInPrepareFlow = true;

        try
        {
            // Preparation must finish before the dialog opens. An exception from either step is
            // logged, and no dialog is shown.
            await _prepareController.Prepare(e.Document, Account);

            var window = _dialogFactory.CreatePrepareDialog(e.Document, Account, ViewModel.Documents);
            _melvimexUIController.ShowDialogWithParent(window, true);
        }
        catch (Exception ex)
        {
            _logger.LogMessage($"Document prepare failed: {ex}", Common.Types.ELogLevel.Error);
        }
        finally
        {
            // Reset after the dialog returns or when the prepare flow fails, so later prepare
            // requests are handled.
            _isInPrepareFlow = false;
        }
    }

    private async void OnDocumentUpload(object sender, DocumentAwareEventArgs e)
    {
        // The event's document is passed on, so the selected file goes into that existing entry
        // instead of a new default one.
        await DocumentUpload(e);
    }
}
