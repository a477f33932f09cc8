/*
 * Tracks the Outlook message the plugin treats as current, storing it through the current-message
 * manager and comparing Melvimex message ids to decide whether a given MailItem is that message.
 * Lookups either reuse the stored message or build a fresh incoming or draft wrapper through
 * MelvimexObjectUtils. Message property-change events are routed to decryption, attachment sync,
 * decryption cancellation or forward-as-plain handling. Incoming messages queued in
 * IncomingMessagesAddDecryptedFiles are unsubscribed and dropped once all their files are
 * attached, followed by a compacting garbage collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Types;
using Melvimex.Internal;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Office.Interop.Messages;
using Melvimex.Messages;
using Melvimex.OfficePlugin.Controllers.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Melvimex.OfficePlugin.CurrentMessage;
using Melvimex.OfficePlugin.Mail;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations
{
    [Obsolete("Use ICurrentMessageManager instead.")]
    internal class CurrentMessageOperations : OperationsBase, ICurrentMessageOperations
    {
        private readonly IMailItemResolver _mailItemResolver;
        private readonly IOutlookController _outlookController;
        private readonly ICurrentMessageManager _currentMessageManager;
        private readonly IMailDeleteOperations _mailDeleteOperations;

        /// <summary>
        /// Entries stay here until ValidateIncomingMessagesDecryptedFiles finds all their files
        /// attached.
        /// </summary>
        public List<IMelvimexIncomingMessage> IncomingMessagesAddDecryptedFiles { get; } = new List<IMelvimexIncomingMessage>();

        public CurrentMessageOperations(IOutlookController outlookController, IMailItemResolver mailItemResolver, ICurrentMessageManager currentMessageManager, IMailDeleteOperations mailDeleteOperations)
        {
            _outlookController = outlookController;
            _mailItemResolver = mailItemResolver;
            _currentMessageManager = currentMessageManager;
            _mailDeleteOperations = mailDeleteOperations;
        }

        [Obsolete("Use ApplicationState.CurrentMessage instead.")]
        public MailItem GetCurrentMailFromContext(MelvimexMessageId expectedMelvimexId = null, bool logWhenCalled = true)
        {
            if (logWhenCalled)
            {
                MelvimexCore.Get<ILogger>().LogMessage("Getting Current Mail from Context", ELogLevel.Info);
            }

            var currentMail = _mailItemResolver.GetMailItemFromActiveContext(false);
            // The id check runs only when both a mail and an expected id exist, so a null
            // expectedMelvimexId accepts whatever mail the active context yields.
            if (currentMail != null && expectedMelvimexId != null && !HasSameMelvimexId(expectedMelvimexId, currentMail))
            {
                MelvimexCore.Get<ILogger>().LogMessage("MelvimexId of mail does not match expected MelvimexId.", ELogLevel.Info);

                // The mismatched item is passed to ReleaserUtils.TryRelease before the reference
                // is dropped, so the caller gets null rather than a mail belonging to another
                // message.
                ReleaserUtils.TryRelease(currentMail);
                currentMail = null;
            }

            return currentMail;
        }

        /// <summary>
        /// Null when there is no current message.
        /// </summary>
        public MelvimexMessageId CurrentMelvimexMessageId => ((IMelvimexMessageBase)CurrentMessage)?.MelvimexMessageId;

        [Obsolete("Use ApplicationState.CurrentMessage instead.")]
        public ILegacyMelvimexMessageBase CurrentMessage
        {
            // Null when nothing is stored or the stored object is not an
            // ILegacyMelvimexMessageBase.
            get => _currentMessageManager.Get() as ILegacyMelvimexMessageBase;
            // Writes go through the manager, so every reader of the manager sees the same stored
            // message.
            private set => _currentMessageManager.Set(value);
        }

        /// <summary>
        /// Null when there is no current message or it is not an IMelvimexMessageOutlookEmail.
        /// </summary>
        public IMelvimexMessageOutlookEmail CurrentDraftMessage => CurrentMessage as IMelvimexMessageOutlookEmail;

        public void ValidateIncomingMessagesDecryptedFiles()
        {
            // ToList materialises the filtered messages so List.ForEach can unsubscribe each one
            // before any are removed.
            IncomingMessagesAddDecryptedFiles
                .Where(m => m.Decryption.AllFilesAreAttached)
                .ToList()
                .ForEach(StopDecryptionProcess());

            // The same predicate is evaluated again, so only messages that were unsubscribed above
            // are removed.
            IncomingMessagesAddDecryptedFiles.RemoveAll(i => i.Decryption.AllFilesAreAttached);

            // Skipped when no MelvimexMain is registered.
            MelvimexCore.Get<MelvimexMain>()?.GCCompactAndCollect();
        }

        /// <summary>
        /// Null when there is no current message or it is not an IMelvimexMessageOutlookEmail.
        /// </summary>
        public bool? MelvimexEnabledForCurrentMessage => (CurrentMessage as IMelvimexMessageOutlookEmail)?.SendWithMelvimex;


        public IMelvimexIncomingMessage GetIncomingMessageFromMail(MailItem mail, bool checkIfDraft = true, bool loadFullMessage = true, bool forceMessageUpdate = false)
        {
            try
            {
                // For the current mail, the stored message is reused unless it is not an incoming
                // message or forceMessageUpdate is set; any other mail gets a fresh wrapper that
                // is not stored.
                if (EqualsCurrentMailItem(mail))
                {
                    if (!(CurrentMessage is IMelvimexIncomingMessage) || forceMessageUpdate)
                    {
                        CurrentMessage = MelvimexObjectUtils.GetIncomingMessageFromMail(mail);
                    }
                    return CurrentMessage as IMelvimexIncomingMessage;
                }

                return MelvimexObjectUtils.GetIncomingMessageFromMail(mail);
            }
            catch (System.Exception e)
            {
                // Only the exception message is logged; the bare throw keeps the original stack
                // trace for the caller.
                MelvimexCore.Get<ILogger>().LogMessage(e.Message, ELogLevel.Info);
                throw;
            }
        }

        [Obsolete("Use ICurrentMessageManager.GetMessageFromMailOrCurrentMail instead.")]
        public ILegacyMelvimexMessageBase GetMessageFromMail(MailItem mail, bool createWhenMissing = true, bool sendWithMelvimex = false)
        {
            // A null mail is logged as a warning and yields null instead of an exception.
            if (mail == null)
            {
                _melvimexLogReporter.LogMessage("Trying to get message from mail while mail = null", ELogLevel.Warning);
                return null;
            }

            if (!EqualsCurrentMailItem(mail))
            {
                // A mail that is not current is wrapped by its state: drafts become draft messages
                // carrying sendWithMelvimex, everything else becomes an incoming message.
                if (MailStateUtils.IsMailDraft(mail)) return MelvimexObjectUtils.GetDraftMessageFromMail(mail, sendWithMelvimex);
                return MelvimexObjectUtils.GetIncomingMessageFromMail(mail);
            }

            // For the current mail the stored message is returned as is, whatever its draft state
            // or sendWithMelvimex.
            return CurrentMessage;
        }

        public IMelvimexMessageOutlookEmail GetDraftMessageFromMail(MailItem mail, bool createWhenMissing = true, bool sendWithMelvimex = false)
        {
            // Null when the resolved message is not an IMelvimexMessageOutlookEmail.
            return GetMessageFromMail(mail, createWhenMissing, sendWithMelvimex) as IMelvimexMessageOutlookEmail;
        }

        public void OnBeforeDelete(MailItem item, ADXCancelEventArgs e)
        {
            // With a null item nothing is deleted and no command is sent; otherwise the message
            // data is deleted before DeleteCurrentMessageCommand goes out through the mediator.
            if (item != null)
            {
                _mailDeleteOperations.DeleteMessageFromMail(item);
                MediaterFacade.Instance.Send(new DeleteCurrentMessageCommand());
            }
        }

        [Obsolete("In new code this can be accessed through ICurrentMessageOperationsFacade.AttachPropertyChangedEvent.")]
        public void Message_PropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            // All property changes are ignored while the controller is busy sending.
            if (OutlookController.IsBusySending) return;
            // A files-collection change is fully handled by the attachment sync and ends
            // processing.
            if (FileIsAddedForAttaching(sender, e)) return;

            if (sender is MelvimexIncomingMessage melvimexMessage)
            {
                // These three changes go to decryption only once the message is loaded; before
                // that they are dropped without further handling.
                if (e.ChangedProperty == EPropertyChanged.MessageContainsRemoteFiles ||
                    e.ChangedProperty == EPropertyChanged.MessageContainsLocalFiles ||
                    e.ChangedProperty == EPropertyChanged.MessageIsEncrypted)
                {
                    if (melvimexMessage.IsMessageLoaded)
                    {
                        _outlookController.MailDecryptionOps.OnDecryptMail(melvimexMessage, e);
                    }
                    return;
                }

                if (e.ChangedProperty == EPropertyChanged.MelvimexMessageCancelDecryptionProcess)
                {
                    melvimexMessage.Decryption.CancelDecryptionProcess();
                    return;
                }
            }
            else if (sender is IMelvimexMessageOutlookEmail draftMessage && e.ChangedProperty == EPropertyChanged.ForwardAsPlain)
            {
                // ChangedData must be exactly this tuple of original message and files; any other
                // payload is ignored.
                if (e.ChangedData is Tuple<IMelvimexIncomingMessage, IEnumerable<IMelvimexIncomingFile>> dataTuple)
                {
                    // The mail comes from the active context with no expected id, so it is not
                    // checked against the draft.
                    OnForwardMessageAsPlain(GetCurrentMailFromContext(), draftMessage, dataTuple.Item1, dataTuple.Item2);
                }
            }
        }

        private void OnForwardMessageAsPlain(MailItem mail, IMelvimexMessageOutlookEmail draft, IMelvimexIncomingMessage originalMessage, IEnumerable<IMelvimexIncomingFile> filesToAttach)
        {
            if (originalMessage is null || mail is null)
                return;

            _melvimexLogReporter.LogMessage("Adding Melvimex conversation to email body for forwarding. ", ELogLevel.Info);
            // A quoted id is passed only when the draft quotes exactly one message: ids [42] give
            // 42, while [] or [1, 2] give null.
            _outlookController.MailItemOps.AddMelvimexConversationToDraftMessageBody(mail, originalMessage, filesToAttach, false, draft.Conversation.QuotedMessageIds.Count() == 1 ? draft.Conversation.QuotedMessageIds.FirstOrDefault() : (long?)null);
        }

        private bool FileIsAddedForAttaching(object sender, PropertyChangedEventArgs e)
        {
            if (sender is MelvimexIncomingMessage melvimexMessage)
            {
                if (e.ChangedProperty == EPropertyChanged.MessageFilesCollectionChanged)
                {
                    _outlookController.AttachmentOps.SyncMelvimexFilesWithIncomingMailAttachments(melvimexMessage);
                    return true;
                }
            }
            return false;
        }

        private Action<IMelvimexIncomingMessage> StopDecryptionProcess()
        {
            // Each unsubscribe failure is logged rather than thrown, so one failing message does
            // not stop the ForEach over the rest.
            return m =>
            {
                try
                {
                    m.PropertyChangedWeak -= Message_PropertyChangedEvent;
                }
                catch (System.Exception e)
                {
                    _melvimexLogReporter.LogException(e);
                }
            };
        }

        public bool EqualsCurrentMessage(MelvimexMessageId melvimexMessageIdToCompare)
        {
            MelvimexMessageId currentMelvimexMessageId = ((IMelvimexMessageBase)CurrentMessage)?.MelvimexMessageId;

            return HasSameMelvimexId(currentMelvimexMessageId, melvimexMessageIdToCompare);
        }

        public bool EqualsCurrentMailItem(MailItem mailItem)
        {
            // A null mail compares a null id, so it matches only when the current message is
            // missing or has a null id.
            return EqualsCurrentMessage(mailItem == null ? null : MelvimexCore.Get<IMelvimexMessageIdResolver>().GetOrCreate(mailItem));
        }

        public bool HasSameMelvimexId(MelvimexMessageId melvimexMessageId, MailItem mailItem)
        {
            // The mail's id is resolved through IMelvimexMessageIdResolver.GetOrCreate before the
            // null-aware comparison.
            MelvimexMessageId melvimexMessageIdToCompare = mailItem == null ? null : MelvimexCore.Get<IMelvimexMessageIdResolver>().GetOrCreate(mailItem);

            return HasSameMelvimexId(melvimexMessageId, melvimexMessageIdToCompare);
        }

        public bool HasSameMelvimexId(MelvimexMessageId melvimexMessageId1, MelvimexMessageId melvimexMessageId2)
        {
            // Equality uses the first id's Equals, so argument order matters when an id type
            // overrides Equals asymmetrically.
            if (melvimexMessageId1 != null)
            {
                return melvimexMessageId1.Equals(melvimexMessageId2);
            }

            // Two null ids count as equal; exactly one null id counts as different.
            return melvimexMessageId2 is null;
        }
    }
}
