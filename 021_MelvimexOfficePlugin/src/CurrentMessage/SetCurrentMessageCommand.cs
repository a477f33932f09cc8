/*
 * Makes an Outlook mail item the plugin's current message and prepares it for display. The handler
 * returns null when there is no item or account setup is unfinished. It returns the stored message
 * when the item's EntryID or resolved message ID already matches the current one. Otherwise it
 * builds a message or draft through the factories, records folder changes if configured, and
 * connects item events. It then activates the message according to its type, refreshes the ribbon
 * and stores it as current. For received messages, content is copied into the mail item once per
 * message, guarded by ContentUpdated.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Configuration;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Office.Interop.Mail;
using Melvimex.Office.Interop.Messages;
using Melvimex.OfficePlugin.Events;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.OfficePlugin.Mail;

namespace Melvimex.OfficePlugin.CurrentMessage
{
    /// <summary>
    /// The result is the message that became or already was current, or null when nothing was
    /// handled or an exception was caught before a message existed.
    /// </summary>
    internal class SetCurrentMessageCommand : IRequest<IMelvimexMessageBase>
    {
        public MailItem MailItem { get; }

        public SetCurrentMessageCommand(MailItem mailItem)
        {
            MailItem = mailItem;
        }

        public class Handler : RequestHandler<SetCurrentMessageCommand, IMelvimexMessageBase>
        {
            private readonly ICurrentMessageManager _currentMessageManager;
            private readonly IEmailAddressUtilities _emailAddressUtilities;
            private readonly IMelvimexMessageFactory _messageFactory;
            private readonly IMelvimexDraftMessageFactory _draftMessageFactory;
            private readonly IMelvimexMessageIdResolver _melvimexMessageIdResolver;
            private readonly IOutlookItemEventsConnections _outlookItemEventsConnections;
            private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;
            private readonly IApplicationState _applicationState;
            private readonly IAttachmentOperationsFacade _attachmentOperationsFacade;
            private readonly IRecipientOperationsFacade _recipientOperationsFacade;
            private readonly IMelvimexIncomingConversationFacade _melvimexIncomingConversationFacade;
            private readonly IMailDecryptionOperationsFacade _mailDecryptionOperationsFacade;
            private readonly IMailItemOperationsFacade _mailItemOperationsFacade;
            private readonly IOutlookRibbonControllerFacade _outlookRibbonControllerFacade;
            private readonly IMailItemResolver _mailItemResolver;
            private readonly ILogger<SetCurrentMessageCommand> _logger;

            public Handler(
                ICurrentMessageManager currentMessageManager,
                IEmailAddressUtilities emailAddressUtilities,
                IMelvimexMessageFactory messageFactory,
                IMelvimexDraftMessageFactory draftMessageFactory,
                IMelvimexMessageIdResolver melvimexMessageIdResolver,
                IOutlookItemEventsConnections outlookItemEventsConnections,
                IOptionsMonitor<SystemConfiguration> systemConfiguration,
                IApplicationState applicationState,
                IAttachmentOperationsFacade attachmentOperationsFacade,
                IRecipientOperationsFacade recipientOperationsFacade,
                IMelvimexIncomingConversationFacade melvimexIncomingConversationFacade,
                IMailDecryptionOperationsFacade mailDecryptionOperationsFacade,
                IMailItemOperationsFacade mailItemOperationsFacade,
                IOutlookRibbonControllerFacade outlookRibbonControllerFacade,
                IMailItemResolver mailItemResolver,
                ILogger<SetCurrentMessageCommand> logger)
            {
                _currentMessageManager = currentMessageManager;
                _emailAddressUtilities = emailAddressUtilities;
                _messageFactory = messageFactory;
                _draftMessageFactory = draftMessageFactory;
                _melvimexMessageIdResolver = melvimexMessageIdResolver;
                _outlookItemEventsConnections = outlookItemEventsConnections;
                _systemConfiguration = systemConfiguration;
                _applicationState = applicationState;
                _attachmentOperationsFacade = attachmentOperationsFacade;
                _recipientOperationsFacade = recipientOperationsFacade;
                _melvimexIncomingConversationFacade = melvimexIncomingConversationFacade;
                _mailDecryptionOperationsFacade = mailDecryptionOperationsFacade;
                _mailItemOperationsFacade = mailItemOperationsFacade;
                _outlookRibbonControllerFacade = outlookRibbonControllerFacade;
                _mailItemResolver = mailItemResolver;
                _logger = logger;
            }

            protected override IMelvimexMessageBase Handle(SetCurrentMessageCommand request)
            {
                if (request.MailItem == null)
                {
                    return null;
                }

                // Only a false flag returns null here, so messages are resolved only once setup
                // has not been reported as unfinished.
                if (_applicationState.Value.IsAccountsSetupComplete == false)
                {
                    return null;
                }

                // Stays null until a message is found or created; whatever it holds when an
                // exception is caught is what gets returned.
                IMelvimexMessageBase message = null;

                try
                {
                    MailItem mailItem = request.MailItem;

                    if (_currentMessageManager.IsCurrentMessage(mailItem.EntryID))
                    {
                        // This was triggered by a ReadingPane select event, which is
                        // triggered at many weird points in the Outlook lifecycle. If
                        // this is already the current message it's redundant to
                        // recalculate the message ID, etc.
                        return _currentMessageManager.Get();
                    }

                    // Recorded before the message ID is resolved, so the context type is stored
                    // even when the ID check below finds the message already current.
                    SetContextType(mailItem);
                    MelvimexMessageId melvimexMessageId = _melvimexMessageIdResolver.GetOrCreate(mailItem);

                    // A second check by message ID covers an item whose EntryID differs but which
                    // resolves to the current message. That message is returned without
                    // reconnecting events or activating it again.
                    if (_currentMessageManager.IsCurrentMessage(melvimexMessageId))
                    {
                        message = _currentMessageManager.Get();
                    }

                    if (message == null)
                    {
                        message = CreateMessage(melvimexMessageId, mailItem);

                        // Folder tracking happens only for newly created messages and only when
                        // enabled. CurrentValue is read on each call, so a changed setting applies
                        // to the next item.
                        if (_systemConfiguration.CurrentValue.ReconnectEventsOnFolderChanges)
                        {
                            MarkFolderChangeInState(mailItem);
                        }

                        // Events are connected only for items that produce a new current message;
                        // both short-circuit paths above leave the connections as they are.
                        _outlookItemEventsConnections.ConnectTo(mailItem, true);

                        if (message is IMelvimexDraftMessage melvimexDraftMessage)
                        {
                            ActivateMelvimexDraftMessage(melvimexDraftMessage, mailItem);
                        }

                        if (message is IMelvimexMessage melvimexMessage)
                        {
                            ActivateMelvimexMessage(melvimexMessage, mailItem);
                        }

                        // The message is stored as current last. If any earlier step throws, the
                        // catch logs it and the created message is returned without being stored
                        // as current.
                        _outlookRibbonControllerFacade.UpdateAll(message);

                        _currentMessageManager.Set(message);
                    }
                }
                catch (System.Exception ex)
                {
                    _logger.LogWarning(
                        ex, 
                        "Unexpected exception while handling SetCurrentMessageCommand, handling aborted");
                }

                return message;
            }

            /// <summary>
            /// Compares the item's parent folder with the last folder remembered in application
            /// state. Example: the previous item was in folder A and this one is in B, so the flag
            /// becomes true and B's EntryID is stored; the next item from B sets it back to false.
            /// A parent that is not a MAPIFolder gives a null EntryID, which is compared and stored
            /// like any other value. Errors are logged and swallowed.
            /// </summary>
            private void MarkFolderChangeInState(MailItem mailItem)
            {
                try
                {
                    if ((mailItem.Parent as MAPIFolder)?.EntryID == _applicationState.Value.LastSelectedFolderEntryId)
                    {
                        _applicationState.Value.IsSelectedFolderChanged = false;
                    }
                    else
                    {
                        _applicationState.Value.IsSelectedFolderChanged = true;
                        _applicationState.Value.LastSelectedFolderEntryId = (mailItem.Parent as MAPIFolder)?.EntryID;
                    }
                }
                catch (System.Exception ex)
                {
                    _logger.LogError(ex);
                }
            }

            /// <summary>
            /// Non-drafts go to the message factory and drafts to the draft factory;
            /// sendWithMelvimex only reaches the draft factory.
            /// </summary>
            private IMelvimexMessageBase CreateMessage(
                MelvimexMessageId melvimexMessageId, 
                MailItem mailItem, 
                bool sendWithMelvimex = false)
            {
                // The caller in this handler never passes sendWithMelvimex, so drafts created here
                // always get false.
                if (mailItem.IsMailDraft() == false)
                {
                    IMelvimexMessageBase melvimexMessage = _messageFactory.GetOrCreate(melvimexMessageId, mailItem);
                    return melvimexMessage;
                }

                IMelvimexMessageBase melvimexDraftMessage = _draftMessageFactory.GetOrCreate(melvimexMessageId, mailItem, sendWithMelvimex);
                return melvimexDraftMessage;
            }

            /// <summary>
            /// Switches the incoming conversation to non-Melvimex first, then marks the draft
            /// active. Attachment processing and the recipient check run only when monitoring is
            /// enabled and the draft's account reports being logged in; a missing account counts as
            /// not logged in. The inline-response and saved-as-draft flags are refreshed on every
            /// activation.
            /// </summary>
            private void ActivateMelvimexDraftMessage(
                IMelvimexDraftMessage message, 
                MailItem mailItem)
            {
                _melvimexIncomingConversationFacade.SetNonMelvimexAsActive();

                message.SetActive(true);

                if (message.MonitoringEnabled)
                {
                    if (message.GetAccount()?.GetIsLoggedIn() ?? false)
                    {
                        _attachmentOperationsFacade.ProcessAttachments(mailItem, message, false);
                        // Started on the thread pool and discarded rather than awaited, so Handle
                        // returns while the recipient check may still be running.
                        _ = Task.Run(() => _recipientOperationsFacade.CheckRecipients(mailItem, message));
                    }
                }

                message.IsInlineResponse = mailItem.IsInlineResponse();
                message.IsSavedAsDraft = mailItem.IsSavedAsDraft();
            }

            /// <summary>
            /// For a Melvimex message, its conversation becomes active and gets CertainChange.
            /// Content is copied into the mail item only if the message is loaded and that has not
            /// happened yet. Any other message switches the incoming conversation to non-Melvimex.
            /// </summary>
            private void ActivateMelvimexMessage(IMelvimexMessage message, MailItem mailItem)
            {
                if (message.IsMelvimexMessage == true)
                {
                    message.GetConversation().SetAsActive();
                    message.GetConversation().CertainChange();

                    if (message.IsMessageLoaded == true && message.ContentUpdated == false)
                    {
                        UpdateMessageContent(message, mailItem);
                    }
                }
                else
                {
                    _melvimexIncomingConversationFacade.SetNonMelvimexAsActive();
                }
            }

            /// <summary>
            /// ContentUpdated is set only at the end, so an exception on the way leaves it false
            /// and the next activation tries again. The decryption sync and owner address check are
            /// skipped for secure direct-deliver messages and direct-delivered copies. Subject and
            /// recipients are updated in every case.
            /// </summary>
            private void UpdateMessageContent(IMelvimexMessage message, MailItem mailItem)
            {
                if (message.IsSecureDirectDeliverEmail == false &&
                    message.IsDirectDeliveredCopy == false)
                {
                    IMelvimexAccountSettings accountSettings = message.GetAccount().GetSettings();
                    // The setting is picked by direction: a message sent by the user uses
                    // SaveSentMessagesUnencrypted, any other uses SaveInboxMessagesUnencrypted.
                    bool saveMessageLocally = message.IsSentByUser
                        ? accountSettings.SaveSentMessagesUnencrypted.Value
                        : accountSettings.SaveInboxMessagesUnencrypted.Value;

                    _mailDecryptionOperationsFacade.SyncMailItemWithIncomingMessage(mailItem, message, saveMessageLocally);

                    // The owner's SMTP address is resolved and applied here only when the thorough
                    // resolution setting is off.
                    if (_systemConfiguration.CurrentValue.UseThoroughMailResolutionMethod == false)
                    {
                        // Resolving the primary SMTP address can take a significant amount of time.
                        EmailAddress primarySmtpAddress = _emailAddressUtilities.GetEmailAddressOfOwner(mailItem);
                        // A null or invalid address leaves the conversation's email unchanged. A
                        // valid one is written only if it differs, so no redundant update or log
                        // entry is made.
                        if (primarySmtpAddress != null && primarySmtpAddress.IsValid == true)
                        {
                            if (!message.GetConversation().Email.Equals(primarySmtpAddress))
                            {
                                message.SetEmailAddress(primarySmtpAddress);
                                _logger.LogDebug($"Resolved and updated message's email SMTP address");
                            }
                        }
                    }
                }

                _mailItemOperationsFacade.UpdateMailSubject(mailItem, message, false);
                _recipientOperationsFacade.UpdateMailRecipientsFromMelvimexMail(mailItem, message);

                message.ContentUpdated = true;
            }

            /// <summary>
            /// Stores the resolver's current context type in the application state's window-state
            /// map, keyed by the mail item's hash code.
            /// </summary>
            private void SetContextType(MailItem mailItem)
                => _applicationState.Value.MailItemWindowState.TryAdd(mailItem.GetHashCode(), _mailItemResolver.GetContextType());
        }
    }
}
