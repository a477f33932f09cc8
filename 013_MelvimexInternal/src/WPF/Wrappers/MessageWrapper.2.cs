/*
 * View model for one conversation message, composing smaller wrappers for sender, recipients,
 * attachments, quotes, expiration, revoke/delete state, proof of delivery and the scrollable body.
 * The constructor wires them in dependency order and subscribes to the conversation and to each
 * attachment's file-info request. Dispose undoes those subscriptions and disposes attachment and
 * quoted files. It also runs user flows that print the message or save its report, PDF and
 * attachments to disk, then open the target folder in the shell.
 */
using Melvimex.Internal.Models;
using Melvimex.Internal.Utils;
using Melvimex.Internal.Models.Interfaces;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Types;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Config;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Internal.WPF.Utils;
using IMelvimexMessageBase = Melvimex.Messages.IMelvimexMessageBase;

namespace Melvimex.Internal.WPF.Wrappers;

public class MessageWrapper : ConversationItemWrapper, IMessageViewModel
{
    private bool _allFilesSelected;

    public event EventHandler<MelvimexIncomingFileWrapper>? ShowFileInfoTriggered;

    public event EventHandler? ShowMessageInfoTriggered;

    public bool AllFilesSelected
    {
        get => _allFilesSelected;
        set
        {
            if (_allFilesSelected != value)
            {
                _allFilesSelected = value;
                OnPropertyChanged(nameof(AllFilesSelected));
            }
        }
    }

    public MessageWrapperAttachments Attachments
    {
        get; private set;
    }

    /// <summary>
    /// Rebuilt on every enumeration: conversation files whose MessageIndex equals this message's
    /// Id, each in a new file wrapper.
    /// </summary>
    public System.Collections.Generic.IEnumerable<IAttachedFileViewModel> AttachedFiles =>
        ZivMessage!.Conversation.Files
            .Where(f => f.Value.MessageIndex == Message.Id)
            .Select(f => new MelvimexIncomingFileWrapper(f.Value, _dispatcher));

    public MessageWrapperConnectedServices ConnectedServices
    {
        get; private set;
    }

    public MessageWrapperProofOfDelivery ProofOfDelivery
    {
        get; private set;
    }

    public MessageWrapperExpirationStatus ExpireStatus
    {
        get; private set;
    }

    public MessageWrapperExpirationRevokeDelete ExpirRevokeDelete
    {
        get; private set;
    }

    public MessageWrapperExpirationShowCorrectBanners ExpirShowCorrectBanners
    {
        get; private set;
    }

    public bool IsCurrent
    {
        get; private set;
    }

    public bool IsOwner
    {
        get; private set;
    }

    /// <summary>
    /// A revoked message never offers reply or forward, whatever the flag says.
    /// </summary>
    public bool ShowReplyOrForward => !Message.Revoked && ShowReplyForwardButtons;

    public override EItemWrapperType ItemType => EItemWrapperType.Message;

    public string LocalDateTime => Message.Created.LocalDateTime.ToString("dd MMM yyyy, HH':'mm");

    public ConversationMessageResponse Message
    {
        get; private set;
    }

    public MessageWrapperQuoteInformation QuoteInformation
    {
        get; private set;
    }

    public MessageWrapperRecipientInformation RecipientInformation
    {
        get; private set;
    }

    public MessageWrapperRevokeDeleteStatus RevokeDeleteStatus
    {
        get; private set;
    }

    public ScrollableWrapper ScrollableWrapper
    {
        get;
        private set;
    }

    public MessageWrapperSenderInformation SenderInformation
    {
        get; private set;
    }

    public IMelvimexIncomingMessage? ZivMessage
    {
        get; private set;
    }

    public Melvimex.Accounts.IAccount? Account => ZivMessage!.Account;

    public Melvimex.Core.Message.Model.Contracts.IAccess? Access => ZivMessage.Access;

    public string? ShareId => ZivMessage!.Conversation.ShareId;

    public MessageWrapper(Dispatcher dispatcher, ConversationMessageResponse message, IMelvimexIncomingMessage zivMessage)
        : base(dispatcher)
    {
        // Order matters: ZivMessage and Message are set before the sub-wrappers that receive this,
        // IsOwner is computed before it is passed on, and ExpireStatus exists before
        // ExpirShowCorrectBanners takes it.
        CallWrapper.WrapCall(() =>
        {
            ZivMessage = zivMessage;
            Message = message;

            ZivMessage.Conversation.PropertyChangedWeak += Conversation_PropertyChanged;

            // This message is current when it is the one the incoming message points at.
            IsCurrent = ZivMessage!.MessageIndex == message.Id;
            IsOwner = zivMessage!.Account!.ForEmailAddress(message.Sender);

            SenderInformation = new MessageWrapperSenderInformation(_dispatcher, message, zivMessage);

            Attachments = new MessageWrapperAttachments(_dispatcher, this);

            RevokeDeleteStatus = new MessageWrapperRevokeDeleteStatus(_dispatcher, Message, IsOwner);
            ExpireStatus = new MessageWrapperExpirationStatus(_dispatcher, Message, zivMessage!, IsOwner);
            ExpirShowCorrectBanners = new MessageWrapperExpirationShowCorrectBanners(_dispatcher, ExpireStatus, message.Sender);
            ExpirRevokeDelete = new MessageWrapperExpirationRevokeDelete(_dispatcher, this, IsOwner);

            RecipientInformation = new MessageWrapperRecipientInformation(_dispatcher, Message, ZivMessage!, IsOwner);

            QuoteInformation = new MessageWrapperQuoteInformation(_dispatcher, this);
            ScrollableWrapper = new ScrollableWrapper(dispatcher, message.Body);
            ConnectedServices = new MessageWrapperConnectedServices(this);
            ProofOfDelivery = new MessageWrapperProofOfDelivery(this, IsOwner);

            // Attachment files raise file-info requests, which
            // MessageWrapper_ShowFileInfoTriggered re-raises to this wrapper's listeners.
            Attachments.Files.Map(f => f.ShowFileInfoTriggered += MessageWrapper_ShowFileInfoTriggered);
        });
    }

    public MessageWrapper(Dispatcher dispatcher) : base(dispatcher)
    {
    }

    public override void Dispose()
    {
        // Attachment and quoted-message files are unsubscribed, disposed and removed from their
        // collections.
        Attachments.Files.Map(f => f.ShowFileInfoTriggered -= MessageWrapper_ShowFileInfoTriggered);

        Attachments.Files.Map(TryDispose);
        Attachments.Files.Clear();

        foreach (MelvimexQuotedMessageWrapper item in QuoteInformation.QuotedMessages)
        {
            item.QuoteFiles.Map(qf => qf.ShowFileInfoTriggered -= MessageWrapper_ShowFileInfoTriggered);
            item.QuoteFiles.Map(TryDispose);
            item.QuoteFiles.Clear();
        }
        ZivMessage!.Conversation.PropertyChangedWeak -= Conversation_PropertyChanged;
    }

    public void MessageWrapper_ShowFileInfoTriggered(object? sender, EventArgs e) =>
        CallWrapper.WrapCall(() =>
        {
            // Only file wrappers are forwarded; other senders are ignored.
            if (ShowFileInfoTriggered != null && sender is MelvimexIncomingFileWrapper file)
            {
                ShowFileInfoTriggered(this, file);
            }
        });

    public void ShowMessageInfo() => CallWrapper.WrapCall(() => ShowMessageInfoTriggered?.Invoke(this, EventArgs.Empty));

    /// <summary>
    /// Runs only the delivery report flow; the save dialog and download happen in
    /// DownloadDeliveryReportImplAsync.
    /// </summary>
    public void DownloadAttachmentsAndDeliveryReport() => CallWrapper.WrapCall(async () =>
    {
        await DownloadDeliveryReportImplAsync();
    });

    public void DownloadAll() => CallWrapper.WrapCall(async () =>
    {
        // The two callbacks set the attachments' download-all flags and are handed on to
        // SaveAttachmentsToDisk.
        await DownloadAllImplAsync(b => Attachments.CanDownloadAll = b, b => Attachments.DownloadingAll = b);
    });

    public async Task PrintMessageAsync()
    {
        // HTML for this message only, selected by Message.Id; it is printed under the same name as
        // the saved PDF, and the system configuration decides whether it goes to PDF.
        var html = ZivMessage!.GetMessageHtml(true, false, false, false, true, Message.Id);

        await PrintAndPdfUtils.PrintHtmlAsync(html, PdfFileNameOfMessage, true, SystemConfigurationFacade.CurrentValue.PrintMessageAsPdf);
    }

    private static void TryDispose(IDisposable? obj)
    {
        obj?.Dispose();
    }

    private void Conversation_PropertyChanged(object? sender, Common.Model.PropertyChangedEventArgs e)
    {
        // Only a change of the last read message id matters here; opened-by information is
        // refreshed on the UI thread.
        if (e.ChangedProperty == EPropertyChanged.LastReadMessageIdUpdated)
        {
            OnUIThread(RecipientInformation.UpdateOpenedBy);
        }
    }

    private async Task DownloadDeliveryReportImplAsync()
    {
        var filePath = MelvimexCore.Get<IUIController>().ShowSaveFileAsDialog(ProofOfDelivery.GetSuggestedPodFileName);
        // A null, empty or whitespace path means the dialog was cancelled, and nothing is
        // downloaded.
        if (string.IsNullOrWhiteSpace(filePath))
        {
            return;
        }
        await ProofOfDelivery.DownloadProofOfDeliveryReport(filePath);

        var directory = System.IO.Path.GetDirectoryName(filePath);
        // Opens the folder holding the saved report through the shell.
        _ = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(directory!) { UseShellExecute = true });
    }

    private async Task DownloadAllImplAsync(Action<bool> canDownloadAll, Action<bool> downloadingAll)
    {
        var folders = MelvimexCore.Get<IUIController>().ShowSelectFolderToAttachDialog(false);
        // Null means the folder dialog was cancelled; otherwise the first chosen folder is the
        // target.
        if (folders is null)
        {
            return;
        }
        var folder = folders.FirstOrDefault()!;

        // Differs from the print call only in the third flag.
        var html = ZivMessage!.GetMessageHtml(true, false, true, false, true, Message.Id);
        var fileName = PdfFileNameOfMessage;

        // The report is saved only when the message has the proof of delivery module, under its
        // suggested name passed through GenerateUniqueFileName.
        if (ProofOfDelivery.HasProofOfDeliveryModule)
        {
            var fallbackFileName = ProofOfDelivery.GetSuggestedPodFileName;

            var uniqueFileName = FileInfoUtils.GenerateUniqueFileName(System.IO.Path.Combine(folder, fallbackFileName));

            await ProofOfDelivery.DownloadProofOfDeliveryReport(uniqueFileName);
        }


        var uniqueTempFileName = FileInfoUtils.GenerateUniqueFileName(System.IO.Path.Combine(folder, fileName));
        // The message itself is saved as a PDF beside the attachments.
        PrintAndPdfUtils.HtmlToPdf(html, uniqueTempFileName);

        // Union merges attachments and quoted-message files and drops duplicates by default
        // equality before all are saved.
        var allFiles = Attachments.Files.Union(QuoteInformation.QuotedMessages?.SelectMany(model => model.QuoteFiles)).ToList();
        await MessageWrapperAttachments.SaveAttachmentsToDisk(folder, canDownloadAll, downloadingAll, allFiles);
        _ = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(folder!) { UseShellExecute = true });
    }

    /// <summary>
    /// Message info for this Id with " - " as separator, plus a .pdf extension.
    /// </summary>
    private string PdfFileNameOfMessage => $"{ZivMessage!.GetMessageInfo(Message.Id, true, true, true, true, " - ", 200)}.pdf";
}
