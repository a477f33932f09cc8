/*
 * Reacts to Outlook reply, reply-all and forward actions on a Melvimex message and prepares the
 * draft that results. OnStartReplyForward takes the mail in context, looks up its Melvimex
 * incoming message and gets a matching draft. It then routes by operation: forwards go to
 * HandleRegularForwarding or EnableBccForwarding depending on the EnableBccForwarding setting, and
 * replies clear the Outlook recipients and rebuild them through SetSingleReply or SetReplyAll.
 * SetUpReplyOrForward starts such an action itself and first stores the chosen message id in
 * SingleMessageId for the later handling to read. Property updates are suspended during the work,
 * then re-enabled and COM objects released in finally blocks.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Melvimex.Common.Types;
using Melvimex.Core.Config;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Melvimex.OfficePlugin.CurrentMessage;
using Melvimex.OfficePlugin.Mail;
using Melvimex.Recipients;
using Exception = System.Exception;
using ILogger = Melvimex.Common.Interfaces.ILogger;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations
{
    /// <summary>
    /// Holds per-instance state in SingleMessageId, so a reply or forward started by
    /// SetUpReplyOrForward and the handling that follows must run on the same instance.
    /// </summary>
    internal class ReplyForwardOperations : OperationsBase, IReplyForwardOperations
    {
        private readonly ICurrentMessageOperations _currentMessageOperations;
        private readonly IInspectorOperations _inspectorOperations;
        private readonly Messages.IMelvimexDraftMessageEventPublisher _melvimexDraftMessageEventPublisher;
        private readonly IMailItemOperations _mailItemOperations;
        public bool ForwardOrReplyMsg { get; set; }
        /// <summary>
        /// Id of the one conversation message to reply to or forward; null means the whole
        /// conversation. Cleared after use by the single-message paths and again in the finally of
        /// OnStartReplyForward, so it never carries over to the next reply or forward.
        /// </summary>
        public long? SingleMessageId { get; set; }

        #region constructors

        public ReplyForwardOperations(
            ICurrentMessageOperations currentMessageOperations,
            IInspectorOperations inspectorOperations,
            Messages.IMelvimexDraftMessageEventPublisher melvimexDraftMessageEventPublisher,
            IMailItemOperations mailItemOperations)
        {
            _currentMessageOperations = currentMessageOperations;
            _inspectorOperations = inspectorOperations;
            _melvimexDraftMessageEventPublisher = melvimexDraftMessageEventPublisher;
            _mailItemOperations = mailItemOperations;
        }

        #endregion

        #region reply/forward

        public bool OnStartForward(MailItem forwardMailItem)
        {
            return OnStartReplyForward(forwardMailItem, EReplyForwardMailOperationType.Forward);
        }

        public bool OnStartReply(MailItem replyMailItem, bool replyAll)
        {
            // A plain reply still ends in SetReplyAll when the conversation has two or fewer
            // participants; see the participant check further down.
            return OnStartReplyForward(replyMailItem, replyAll ? EReplyForwardMailOperationType.ReplyAll : EReplyForwardMailOperationType.Reply);
        }

        public enum EReplyForwardMailOperationType
        {
            Forward,
            Reply,
            ReplyAll
        }

        /// <summary>
        /// Returns false when the original is not a Melvimex message, so the caller can treat the
        /// draft as normal mail. Returns true for Melvimex messages, when no incoming message is
        /// found, when the account is invalid, and when a reply or forward is blocked. The early
        /// returns still run the finally block.
        /// </summary>
        public bool OnStartReplyForward(MailItem newMail, EReplyForwardMailOperationType replyForwardMailOperationType)
        {
            Common.MelvimexCore.Get<ILogger>().LogMessage("Processing reply/forward", ELogLevel.Info);
            IMelvimexIncomingMessage incoming = null;
            IMelvimexMessageOutlookEmail setQuoteOnMessage = null;
            bool isMelvimexMessage = true;
            MailItem originalMail = null;

            try
            {
                // originalMail is a COM object owned here and released in the finally, whichever
                // way the method exits.
                originalMail = _currentMessageOperations.GetCurrentMailFromContext();
                incoming = _currentMessageOperations.GetIncomingMessageFromMail(originalMail);

                if (incoming != null)
                {
                    // Suspended before any change so that edits made while building the draft do
                    // not trigger updates; the finally block turns updates back on even after an
                    // exception.
                    incoming.StopPropertyUpdates = true;

                    // Added in order to set the sender properly in case of delegate
                    ValidateSender(incoming, newMail, originalMail);

                    // A null Account makes the left side null, so the ?? turns it into true. An
                    // invalid account also gives true. In both cases the draft is left untouched
                    // and true is returned.
                    if (!incoming.Account?.IsValidAccount ?? true)
                    {
                        Common.MelvimexCore.Get<ILogger>().LogMessage($"Account {incoming.Account?.EmailAddress?.Canonical} is null or invalid", ELogLevel.Info);
                        return true;
                    }

                    SetBodyFormat(newMail);

                    // Captured before the draft is built so that the draft can point back to its
                    // parent and the parent's inspector can be closed at the end.
                    string entyIdOfParentToClose = incoming.MelvimexMessageId?.MailEntryId;

                    if (replyForwardMailOperationType == EReplyForwardMailOperationType.Forward && incoming.IsMelvimexMessage)
                    {
                        // Strips the attachments that Outlook copied into the forward before the
                        // draft is created from this mail.
                        RemoveAllAttachments(newMail);
                    }

                    // Example: a non-Melvimex original whose account has
                    // EnableMelvimexOnNewMessage on, while HighlyConfidentialDomains is blank,
                    // still yields true. If any domains are configured, the same case yields
                    // false.
                    bool isHighlyConfidential =
                        incoming.IsMelvimexMessage ||
                        (incoming.Account?.Settings?.EnableMelvimexOnNewMessage?.Value == true &&
                        string.IsNullOrWhiteSpace(SystemConfigurationFacade.CurrentValue.HighlyConfidentialDomains));

                    setQuoteOnMessage = _currentMessageOperations.GetDraftMessageFromMail(newMail, true, isHighlyConfidential);

                    if (setQuoteOnMessage != null)
                    {
                        setQuoteOnMessage.StopPropertyUpdates = true;
                        setQuoteOnMessage.ParentMailEntryId = entyIdOfParentToClose;
                    }

                    if (incoming.IsMelvimexMessage)
                    {
                        // A null draft also aborts here, because every branch below writes to
                        // setQuoteOnMessage.
                        if (ForwardReplyIsBlocked(incoming) || setQuoteOnMessage == null)
                            return true;

                        if (replyForwardMailOperationType == EReplyForwardMailOperationType.Forward)
                        {
                            if (SystemConfigurationFacade.CurrentValue.EnableBccForwarding == false)
                            {
                                HandleRegularForwarding(incoming, setQuoteOnMessage, newMail);
                            }
                            else
                            {
                                EnableBccForwarding(incoming, newMail, setQuoteOnMessage);
                            }
                        }
                        else
                        {
                            Microsoft.Office.Interop.Outlook.Recipients recipients = null;
                            try
                            {
                                recipients = newMail.Recipients;
                                // Outlook's Recipients collection is 1-based and shifts when an
                                // item is removed, so removal runs from the last index down to 1.
                                for (int i = recipients.Count; i > 0; i--)
                                {
                                    recipients.Remove(i);
                                }

                                // Example: a plain Reply in a conversation with three participants
                                // goes to one sender. It uses the id from SetUpReplyOrForward if
                                // one was stored, otherwise incoming.MessageIndex. A ReplyAll, or
                                // any reply with two or fewer participants, rebuilds the full
                                // recipient list.
                                if (replyForwardMailOperationType != EReplyForwardMailOperationType.ReplyAll && incoming.Conversation?.Participants?.Count() > 2)
                                {
                                    if (SingleMessageId != null)
                                    {
                                        SetSingleReply((long)SingleMessageId, incoming, newMail, setQuoteOnMessage, recipients);
                                        // Cleared at once so the stored id is used for exactly one
                                        // reply.
                                        SingleMessageId = null;
                                    }
                                    else
                                        SetSingleReply(incoming.MessageIndex, incoming, newMail, setQuoteOnMessage, recipients);
                                }
                                else
                                {
                                    SetReplyAll(incoming, newMail, setQuoteOnMessage, recipients);
                                }

                            }
                            finally
                            {
                                ReleaserUtils.TryRelease(recipients);
                            }
                        }


                        // Always false for forwards; for replies it follows the account's
                        // AddSignatureToReply setting.
                        bool addSignatureToForwardMessage = incoming.Account?.Settings?.AddSignatureToReply?.Value == true && replyForwardMailOperationType != EReplyForwardMailOperationType.Forward;

                        MediaterFacade.Instance.Send(new RemoveBookmarksCommand(newMail, addSignatureToForwardMessage)); //this command removes bookmarks when we have added signature to mail OR when signature is missing in current mail after reply/forward event for some other accounts - This is done since process of saving bookmark before sending reply/forward mail takes precedence over the process that tries remove bookmarks and sending other signature to current mail by account.Preview()

                        // With BCC forwarding enabled this second removal is skipped, so the
                        // draft's file list is not cleared.
                        if (!SystemConfigurationFacade.CurrentValue.EnableBccForwarding)
                        {
                            //(Melvimex API does not support it yet) remove attachments sent via legacy Melvimex email from the outgoing 
                            //Melvimex email all attachmentsnow need to be removed, and are considered legacy
                            RemoveAllAttachments(newMail, setQuoteOnMessage);
                        }
                        // Closing happens only after the draft has been fully prepared, and only
                        // when a parent entry id was captured above.
                        CloseOriginalMailIfNeeded(entyIdOfParentToClose);
                        _melvimexDraftMessageEventPublisher.OnCurrentMessageChanged(setQuoteOnMessage);
                    }
                    else
                    {
                        Common.MelvimexCore.Get<ILogger>().LogMessage($"IsMelvimexMessage set to false for account {incoming.Account?.EmailAddress?.Canonical}. Treating as normal email", ELogLevel.Info);

                        if (!string.IsNullOrWhiteSpace(incoming.NTA7516Provider) && setQuoteOnMessage != null)
                        {
                            setQuoteOnMessage.IsOriginalMailNTA7516Compliant = true;
                        }
                        isMelvimexMessage = false;
                    }
                }
            }
            catch (Exception originalMessageRetrieveEx)
            {
                _melvimexLogReporter.LogError($"{originalMessageRetrieveEx.Message} => {originalMessageRetrieveEx.StackTrace}", originalMessageRetrieveEx, account: incoming?.Account);

                if (incoming?.IsMelvimexMessage != true)
                {
                    isMelvimexMessage = false;
                }
            }
            finally
            {
                ReleaserUtils.TryRelease(originalMail);
                SingleMessageId = null;
                if (incoming != null)
                {
                    incoming.StopPropertyUpdates = false;
                }
                if (setQuoteOnMessage != null)
                {
                    setQuoteOnMessage.StopPropertyUpdates = false;
                }
            }
            return isMelvimexMessage;
        }

        /// <summary>
        /// Copies the original sender into the new mail only in a delegate situation. All of the
        /// following must hold: the sending account's address, lowercased, equals the account
        /// delegate's canonical address; the original has neither ReceivedByEntryID nor
        /// ReceivedByName; and no conversation participant has that address. Missing message,
        /// conversation, account or sending address only logs and returns.
        /// </summary>
        private void ValidateSender(IMelvimexIncomingMessage message, MailItem newMail, MailItem originalMail)
        {
            try
            {
                string senderUsingAddress = newMail?.SendUsingAccount?.SmtpAddress?.ToLower();

                if (message == null)
                {
                    Common.MelvimexCore.Get<ILogger>().LogMessage("Validation failed: message is null", ELogLevel.Info);
                    return;
                }
                if(message.Conversation == null)
                {
                    Common.MelvimexCore.Get<ILogger>().LogMessage($"Validation failed: Conversation is null for account '{message.Account?.AccountId}'", ELogLevel.Info);
                    return;
                }
                if(message.Account == null)
                {
                    Common.MelvimexCore.Get<ILogger>().LogMessage($"Validation failed: Account is null", ELogLevel.Info);
                    return;
                }
                if(string.IsNullOrWhiteSpace(senderUsingAddress))
                {
                    Common.MelvimexCore.Get<ILogger>().LogMessage($"Validation failed: Sender's using address is null or empty for account '{message.Account?.AccountId}'", ELogLevel.Info);
                    return;
                }
                
                bool isReceivedByEmpty = string.IsNullOrWhiteSpace(originalMail.ReceivedByEntryID) && string.IsNullOrWhiteSpace(originalMail.ReceivedByName);
                bool isReceivedByFilled = !string.IsNullOrWhiteSpace(originalMail.ReceivedByEntryID) && !string.IsNullOrWhiteSpace(originalMail.ReceivedByName);
                bool isDelegate = message.Account.Delegate?.EmailAddress?.Canonical == senderUsingAddress;
                // True only when participants are known and none matches the sending address. A
                // null participant list gives null, and null == false is false.
                bool isConversationParticiptant = message.Conversation?.Participants?.Any(p => p.Email == senderUsingAddress) == false;
                if (newMail != null && isReceivedByEmpty && !isReceivedByFilled && isDelegate && isConversationParticiptant)
                    newMail.Sender = originalMail.Sender;
            }
            catch (Exception ex)
            {
                // Logged and rethrown, so the caller's catch decides the outcome.
                Common.MelvimexCore.Get<ILogger>().LogMessage(ex.Message, ELogLevel.Info);
                throw;
            }
        }

        /// <summary>
        /// Stores the message id and then triggers Outlook's own Reply, ReplyAll or Forward on the
        /// current mail. Mapping: single and reply gives Reply; not single and reply gives
        /// ReplyAll; no reply gives Forward, single or not. Example: isSingle true, isReply false,
        /// messageId 42 sets SingleMessageId to 42 and calls Forward.
        /// </summary>
        public void SetUpReplyOrForward(bool isSingle, bool isReply, long messageId = 0)
        {
            MailItem currentMail = null;
            try
            {

                currentMail = _currentMessageOperations.GetCurrentMailFromContext(null, true);

                // Must be set before Reply, ReplyAll or Forward is called, so the id is already in
                // place for whatever handling those calls lead to.
                SingleMessageId = isSingle ? (long?)messageId : null;

                // The reset command is sent before the Outlook action, so the action starts from a
                // reset connection for this mail.
                MediaterFacade.Instance.Send(new ResetCurrentMessageConnectionCommand(currentMail));

                if (isSingle && isReply)
                    currentMail.Reply();
                else if (!isSingle && isReply)
                    currentMail.ReplyAll();
                else
                    currentMail.Forward();
            }
            catch (COMException)
            {
            }
            finally
            {
                ReleaserUtils.TryRelease(currentMail);
            }
        }

        private void CloseOriginalMailIfNeeded(string entyIdOfParentToClose)
        {
            if (string.IsNullOrWhiteSpace(entyIdOfParentToClose)) return;

            // A registry setting decides whether the parent's inspector is closed at all.
            if (Common.Utils.RegistryUtils.NeedToCloseOrgininalEmailUponReplyForward(Common.MelvimexCore.Get<Microsoft.Extensions.Logging.ILogger>()))
            {
                _inspectorOperations.TryCloseInspectorRelatedToMail(entyIdOfParentToClose);
            }
        }

        private void ForwardAllMessages(IMelvimexIncomingMessage incoming, IMelvimexMessageOutlookEmail message, MailItem mailItem)
        {
            // The flag is set before the null check, so it is recorded even when there is no mail
            // item to fill.
            message.Conversation.IsForwardAllOriginalValue = true;
            if (mailItem == null) return;

            if (message.SetQuoteOn(incoming, true, false))
            {
                Common.MelvimexCore.Get<ILogger>().LogMessage("Quote set on, activating inspector", ELogLevel.Info);

                _inspectorOperations.ActivateInspector(mailItem);
            }
            else
            {
                // When quoting fails, the user is told the message cannot be replied to or
                // forwarded as retracted, and the draft is deleted.
                Common.MelvimexCore.Get<Common.Interfaces.IUIController>().ShowCannotReplyForwardRetractedMessage();
                mailItem.Delete();
            }
        }

        /// <summary>
        /// Shows the blocking message itself, so callers only need to stop processing when it
        /// returns true.
        /// </summary>
        private bool ForwardReplyIsBlocked(IMelvimexIncomingMessage incoming)
        {
            if (incoming.Conversation.BlockForwardReply)
            {
                _melvimexUIController.ShowCannotReplyOrForwardSpecialMessage();
                return true;
            }
            return false;
        }

        private void ForwardSingleMessage(IMelvimexIncomingMessage incoming, long messageId, IMelvimexMessageOutlookEmail message, MailItem mailItem)
        {
            message.Conversation.IsForwardSingleOriginalValue = true;

            // Unlike ForwardAllMessages, a failed quote here just returns. No message is shown,
            // the draft is kept and no inspector is activated.
            if (!message.SetQuoteOn(incoming, false, true, messageId)) return;

            _inspectorOperations.ActivateInspector(mailItem);
        }

        /// <summary>
        /// Only Rich Text is switched to HTML; plain-text and HTML drafts, and a null mail, are
        /// left as they are.
        /// </summary>
        private void SetBodyFormat(MailItem originalEmail)
        {
            if (originalEmail?.BodyFormat == OlBodyFormat.olFormatRichText)
                originalEmail.BodyFormat = OlBodyFormat.olFormatHTML;
        }

        private void SetReplyAll(IMelvimexIncomingMessage incoming, MailItem reply, IMelvimexMessageOutlookEmail message, Microsoft.Office.Interop.Outlook.Recipients recipients)
        {
            message.Conversation.IsReplyAllOriginalValue = true;
            // When SetReplyOn returns false nothing more happens here, and the draft keeps the
            // empty recipient list left by the caller.
            if (message.SetReplyOn(incoming))
            {
                // Every required recipient is wrapped with RecipientType.To before being added.
                foreach (RequiredRecipient recipient in message.Recipients.RequiredRecipients.Select(email => new RequiredRecipient(email, RecipientType.To)))
                {
                    Recipient recp = null;
                    try
                    {
                        recp = recipients.Add(recipient.Email);
                        if (recipient.Type == RecipientType.CC)
                            recp.Type = (int)OlMailRecipientType.olCC;

                        recp.Resolve();
                    }
                    catch (Exception ex)
                    {
                        // A failure on one address is logged and skipped, so the remaining
                        // recipients are still added.
                        _melvimexLogReporter.LogException(ex, account: message?.Account);
                    }
                    finally
                    {
                        // Each Recipient COM object is released inside the loop rather than after
                        // it.
                        ReleaserUtils.TryRelease(recp);
                    }
                }
                _inspectorOperations.ActivateInspector(reply);
            }
        }

        private void SetSingleReply(long messageId, IMelvimexIncomingMessage incoming, MailItem reply, IMelvimexMessageOutlookEmail message, Microsoft.Office.Interop.Outlook.Recipients recipients)
        {
            message.Conversation.IsReplyToSenderOriginalValue = true;
            if (message.SetQuoteOn(incoming, false, false, messageId))
            {
                Communication.Api.Models.ConversationMessageResponse conversationMessage =
                    incoming.Conversation.Messages.FirstOrDefault(m => m.Id == messageId);

                if (conversationMessage != null)
                {
                    Recipient recp = null;
                    try
                    {
                        recp = recipients.Add(conversationMessage.Sender);
                        recp.Resolve();
                    }
                    catch (Exception ex)
                    {
                        _melvimexLogReporter.LogException(ex, account: message?.Account);
                    }
                    finally
                    {
                        ReleaserUtils.TryRelease(recp);
                    }
                }
                _inspectorOperations.ActivateInspector(reply);
            }
            else
            {
                // The reply is closed with its changes discarded before the user is told the
                // message was retracted.
                reply.Close(OlInspectorClose.olDiscard);
                Common.MelvimexCore.Get<Common.Interfaces.IUIController>().ShowCannotReplyForwardRetractedMessage();
            }
        }

        //doing it via object now, since we still have legacy attachmens via MelvimexEmail, but not sending them via SetQuotes
        private void RemoveAllAttachments(MailItem mailToFilter, IMelvimexMessageOutlookEmail message = null)
        {
            // Removes the Outlook attachments from the mail and, when a draft is passed, also
            // clears that draft's file list. The call made before the draft exists passes no
            // draft, so only Outlook attachments go.
            Common.MelvimexCore.Get<ILogger>().LogMessage("Removing all attachments", ELogLevel.Info);
            AttachmentUtils.RemoveAttachments(mailToFilter);
            message?.MessageFiles?.Files?.Clear();
        }

        /// <summary>
        /// Enables forwarding via BCC, by copying the message and its attachments as HTML and adding them to the draft.
        /// 
        /// Attachments: Recursively (if the message is a forward as well) collects all attachments as good as possible and attaches them to the mail.
        /// 
        /// If a Secure Link was being used inside the forwarded message, after a forward it's a distinct copy, distinct from the original source.
        /// </summary>
        private void EnableBccForwarding(IMelvimexIncomingMessage incoming, MailItem newMail, IMelvimexMessageOutlookEmail draftMessage)
        {
            // The inspector is activated before the body is written, so the conversation is added
            // to an already displayed draft.
            draftMessage.Conversation.IsQuote = true;
            _inspectorOperations.ActivateInspector(newMail);

            if (SingleMessageId == null)
            {
                // Example: messages 1, 2 and 3 with message 2 revoked give ids [1, 3]. Both
                // revoked and deleted messages are left out, along with their files.
                List<long> ids = incoming.Conversation.Messages.Where(msg => !msg.Revoked && !msg.Deleted).Select(msg => msg.Id).ToList();

                _mailItemOperations.AddMelvimexConversationToDraftMessageBody(
                    newMail,
                    incoming,
                    incoming.GetFilesOfIncomingMessage(ids)?.ToList());
            }
            else
            {
                // For a single message, files marked as inline are dropped from the list passed
                // on.
                var files = incoming.GetFilesOfIncomingMessage(new List<long> { (long)SingleMessageId })?.WhereNot(file => file.IsMarkedAsInline);

                _mailItemOperations.AddMelvimexConversationToDraftMessageBody(
                    newMail,
                    incoming,
                    files,
                    true,
                    (long)SingleMessageId);

                // Cleared here so that a later forward does not reuse this id.
                SingleMessageId = null;
            }
        }

        /// <summary>
        /// Without a stored id the whole conversation is forwarded; with one, only that message is
        /// forwarded and the id is then cleared.
        /// </summary>
        private void HandleRegularForwarding(IMelvimexIncomingMessage incoming, IMelvimexMessageOutlookEmail draftMessage, MailItem newMail)
        {
            if (SingleMessageId == null)
            {
                ForwardAllMessages(incoming, draftMessage, newMail);
            }
            else
            {
                ForwardSingleMessage(incoming, (long)SingleMessageId, draftMessage, newMail);
                SingleMessageId = null;
            }
        }
        #endregion
    }
}
