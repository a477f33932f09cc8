/*
 * Adapts one received conversation message for the WPF message view. It holds the API message
 * record and the incoming-message model around it, and it splits the display logic into component
 * wrappers built once in the constructor: sender, recipients, attachments, quotes, expiry,
 * revoke/delete and proof of delivery. It listens weakly to the conversation so it can refresh who
 * opened the message, and it re-raises file-info requests from its file wrappers as its own event.
 * The download actions show dialogs, write the PDF, report and attachments into the chosen place,
 * then open that folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Melvimex.Accounts;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Utils;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Config;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;

namespace Melvimex.Internal.WPF.Wrappers
{
    public class MessageWrapper : ConversationItemWrapper, IMessageViewModel
    {
        #region Members

        private bool _allFilesSelected = false;

        #endregion
        
        #region Constructors

        public MessageWrapper(Dispatcher dispatcher, ConversationMessageResponse message,
            IMelvimexIncomingMessage zivMessage) : base(dispatcher)
        {
            // Order matters here. IsOwner is computed before the components that take it.
            // ExpireStatus exists before the banner component that wraps it. Attachments must
            // exist before its files get the file-info handler. Components given this are built
            // while later properties are still unset.
            CallWrapper.WrapCall(() => 
            {
                ZivMessage = zivMessage;
                Message = message;
                ZivMessage.Conversation.PropertyChangedWeak += Conversation_PropertyChanged;

                // Current means the incoming model's MessageIndex equals this message's Id;
                // ownership comes from the account's ForEmailAddress check on the sender.
                IsCurrent = zivMessage.MessageIndex == message.Id;
                IsOwner = zivMessage.Account.ForEmailAddress(message.Sender);

                
                SenderInformation = new MessageWrapperSenderInformation(_dispatcher, message, zivMessage);
                Attachments = new MessageWrapperAttachments(_dispatcher, this);
                RevokeDeleteStatus = new MessageWrapperRevokeDeleteStatus(_dispatcher, Message, IsOwner);
                ExpireStatus = new MessageWrapperExpirationStatus(_dispatcher, Message, zivMessage, IsOwner);
                ExpirShowCorrectBanners = new MessageWrapperExpirationShowCorrectBanners(_dispatcher, ExpireStatus, message.Sender);
                ExpirRevokeDelete = new MessageWrapperExpirationRevokeDelete(_dispatcher, this, IsOwner);
                RecipientInformation = new MessageWrapperRecipientInformation(_dispatcher, Message, ZivMessage, IsOwner);
                QuoteInformation = new MessageWrapperQuoteInformation(_dispatcher, this);
                ScrollableWrapper = new ScrollableWrapper(dispatcher, message.Body);
                ConnectedServices = new MessageWrapperConnectedServices(this);
                ProofOfDelivery = new MessageWrapperProofOfDelivery(this, IsOwner);
                
                Attachments.Files.Map(f => f.ShowFileInfoTriggered += MessageWrapper_ShowFileInfoTriggered);
            });
        }

        /// <summary>
        /// Leaves every message property unset; only the dispatcher is stored.
        /// </summary>
        public MessageWrapper(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Raises a change only when the value actually flips, so assigning the same value again
        /// stays silent.
        /// </summary>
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

        public MessageWrapperAttachments Attachments { get; private set; }

        /// <summary>
        /// Keeps only the conversation files whose MessageIndex is this message's Id. The query is
        /// deferred, so each enumeration creates fresh MelvimexIncomingFileWrapper instances
        /// instead of reusing Attachments.Files.
        /// </summary>
        public IEnumerable<IAttachedFileViewModel> AttachedFiles =>
            ZivMessage.Conversation.Files
                .Where(f => f.Value.MessageIndex == Message.Id)
                .Select(f => new MelvimexIncomingFileWrapper(f.Value, _dispatcher));

        public MessageWrapperConnectedServices ConnectedServices { get; private set; }

        public MessageWrapperProofOfDelivery ProofOfDelivery { get; private set; }
        
        public MessageWrapperExpirationStatus ExpireStatus { get; private set; }
        
        public MessageWrapperExpirationRevokeDelete ExpirRevokeDelete { get; private set; }
        
        public MessageWrapperExpirationShowCorrectBanners ExpirShowCorrectBanners { get; private set; }

        public bool IsCurrent { get; private set; }

        public bool IsOwner { get; private set; }
        
        /// <summary>
        /// A revoked message never offers reply or forward, whatever the inherited flag says.
        /// </summary>
        public bool ShowReplyOrForward => !Message.Revoked && ShowReplyForwardButtons;

        public override EItemWrapperType ItemType => EItemWrapperType.Message;

        public string LocalDateTime => Message.Created.LocalDateTime.ToString("dd MMM yyyy, HH':'mm");

        public ConversationMessageResponse Message { get; private set; }

        public MessageWrapperQuoteInformation QuoteInformation { get; private set; }
        
        public MessageWrapperRecipientInformation RecipientInformation { get; private set; }

        public MessageWrapperRevokeDeleteStatus RevokeDeleteStatus { get; private set; }

        public ScrollableWrapper ScrollableWrapper { get; private set; }

        public MessageWrapperSenderInformation SenderInformation { get; private set; }

        public IMelvimexIncomingMessage ZivMessage { get; private set; }

        #endregion

        #region IMessageViewModel

        public IAccount Account => ZivMessage.Account;

        public IAccess Access => ZivMessage.Access;

        public string ShareId => ZivMessage.Conversation.ShareId;

        #endregion
        
        #region Events

        public event EventHandler<MelvimexIncomingFileWrapper>? ShowFileInfoTriggered;

        public event EventHandler? ShowMessageInfoTriggered;

        #endregion
        
        #region Methods

        /// <summary>
        /// Mirrors the constructor. Handlers come off each attachment and quoted file before that
        /// file is disposed, the lists are then emptied, and the conversation subscription is
        /// removed last.
        /// </summary>
        public override void Dispose()
        {
            Attachments.Files.Map(f => f.ShowFileInfoTriggered -= MessageWrapper_ShowFileInfoTriggered);
            Attachments.Files.Map(TryDispose);
            Attachments.Files.Clear();

            foreach (var quotedMessage in QuoteInformation.QuotedMessages)
            {
                quotedMessage.QuoteFiles.Map(qf => qf.ShowFileInfoTriggered -= MessageWrapper_ShowFileInfoTriggered);
                quotedMessage.QuoteFiles.Map(TryDispose);
                quotedMessage.QuoteFiles.Clear();
            }

            ZivMessage.Conversation.PropertyChangedWeak -= Conversation_PropertyChanged;
        }

        /// <summary>
        /// Forwards the request with this message as sender and the file wrapper as argument; a
        /// sender of any other type is dropped.
        /// </summary>
        public void MessageWrapper_ShowFileInfoTriggered(object? sender, EventArgs e)
        {
            CallWrapper.WrapCall(() => 
            {
                if (ShowFileInfoTriggered is not null && sender is MelvimexIncomingFileWrapper impl)
                {
                    ShowFileInfoTriggered.Invoke(this, impl);
                }
            });
        }

        public void ShowMessageInfo()
        {
            CallWrapper.WrapCall(() => 
            {
                ShowMessageInfoTriggered?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Only the proof-of-delivery report is downloaded here; attachments go through
        /// DownloadAll.
        /// </summary>
        public void DownloadAttachmentsAndDeliveryReport()
        {
            CallWrapper.WrapCall(async () => 
            {
                await DownloadDeliveryReportImplAsync();
            });
        }

        public void DownloadAll()
        {
            CallWrapper.WrapCall(async () => 
            {
                // The two callbacks let the shared save routine set this message's
                // Attachments.CanDownloadAll and DownloadingAll flags while it runs.
                await DownloadAllImplAsync(b => Attachments.CanDownloadAll = b, 
                    b => Attachments.DownloadingAll = b);
            });
        }

        public async Task PrintMessageAsync()
        {
            // Builds the HTML for this message Id and prints it under the message's PDF name,
            // passing the configured PrintMessageAsPdf value as the last argument.
            var html = ZivMessage.GetMessageHtml(true, false, false, false, true, Message.Id);

            // Generate/print the pdf
            await PrintAndPdfUtils.PrintHtmlAsync(html, PdfFileNameOfMessage, true,
                SystemConfigurationFacade.CurrentValue.PrintMessageAsPdf);
        }

        private static void TryDispose(IDisposable? obj)
        {
            obj?.Dispose();
        }

        /// <summary>
        /// Only OpenedBy changes are handled; the recipient refresh goes through OnUIThread so it
        /// runs on the dispatcher thread.
        /// </summary>
        private void Conversation_PropertyChanged(object? sender, Common.Model.PropertyChangedEventArgs e)
        {
            if (e.ChangedProperty == EPropertyChanged.OpenedBy)
            {
                OnUIThread(RecipientInformation.UpdateOpenedBy);
            }
        }

        private async Task DownloadDeliveryReportImplAsync()
        {
            var filePath = Melvimex.Common.MelvimexCore.Get<Common.Interfaces.IUIController>().ShowSaveFileAsDialog(ProofOfDelivery.GetSuggestedPodFileName);

            // A null or whitespace path means the save dialog gave no file, so nothing is
            // downloaded.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }
            
            await ProofOfDelivery.DownloadProofOfDeliveryReport(filePath);
            // After the report is written, the folder that contains it is opened with
            // Process.Start.
            var folder = Path.GetDirectoryName(filePath);

            Process.Start(folder);
        }

        private async Task DownloadAllImplAsync(Action<bool> canDownloadAll, Action<bool> downloadingAll)
        {
            var controller = Melvimex.Common.MelvimexCore.Get<Common.Interfaces.IUIController>();
            // A null result ends the download; otherwise only the first selected folder is used.
            var folders = controller.ShowSelectFolderToAttachDialog(false);

            if (folders is null)
            {
                return;
            }

            var folder = folders.First();
            // Same HTML call as printing, except that the third flag is true.
            var html = ZivMessage.GetMessageHtml(true, false, true, false, true, Message.Id);
            var fileName = PdfFileNameOfMessage;

            // The report is written only when the message has the proof-of-delivery module, using
            // the suggested name passed through GenerateUniqueFileName for the chosen folder.
            if (ProofOfDelivery.HasProofOfDeliveryModule)
            {
                var podFileName = ProofOfDelivery.GetSuggestedPodFileName;
                var localFileName = FileInfoUtils
                    .GenerateUniqueFileName(Path.Combine(folder, podFileName));
                await ProofOfDelivery.DownloadProofOfDeliveryReport(localFileName);
            }

            // Generate/print the pdf
            PrintAndPdfUtils.HtmlToPdf(html, FileInfoUtils
                .GenerateUniqueFileName(Path.Combine(folder, fileName)));

            // Union merges the message's own files with the files of every quoted message and
            // drops items that are equal under default equality, so a file in both lists is saved
            // once.
            var files = Attachments.Files
                .Union(QuoteInformation
                    .QuotedMessages?.SelectMany(model => model.QuoteFiles))
                .ToList();

            await MessageWrapperAttachments.SaveAttachmentsToDisk(folder,
                canDownloadAll, downloadingAll,
                files);

            Process.Start(folder);
        }

        /// <summary>
        /// The message info text for this Id with a .pdf extension; printing and DownloadAll both
        /// use it.
        /// </summary>
        private string PdfFileNameOfMessage => ZivMessage.GetMessageInfo(Message.Id) + ".pdf";

        #endregion
    }
}
