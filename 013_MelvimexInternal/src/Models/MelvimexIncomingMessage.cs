/*
 * Represents one incoming message in the legacy model. It wraps a MelvimexMessage that holds its
 * flags, registers itself as an owner of an incoming conversation, and renders that conversation
 * as HTML. SetMessageInfo has to run first: it stores the message index, attaches the conversation
 * and starts a background retrieval. Until the conversation reports AllDataReceived, the HTML
 * methods find no messages and return only the document shell. GetMessageHtml,
 * GetCurrentMessageSenderHtml, GetMessageInfo and GetMessageHistoryHash all build on
 * GetMessagesToProcess and the shared header, body and quote helpers. Change events from the
 * decryption state, the attached conversation and a fallback account are hooked to handlers on
 * this object.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Extensions;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Types;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Message.Model;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Models.StaticWrappers;
using Melvimex.Localization.Provider;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.OfficePlugin.Legacy;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.Models
{
    /// <summary>
    /// Derives from LegacyMelvimexMessageBase over IMelvimexMessage; the MelvimexMessage assigned
    /// in the constructor is where most flag properties below keep their values.
    /// </summary>
    [Obsolete("Use Melvimex.Messages.IMelvimexIncomingMessage instead.")]
    public class MelvimexIncomingMessage : LegacyMelvimexMessageBase<IMelvimexMessage>,
        IMelvimexIncomingMessage
    {
        /// <summary>
        /// Passed to the retry manager in UpdateConversation to build the policy that wraps each
        /// conversation retrieval.
        /// </summary>
        private const int RetrieveConversationMaxRetries = 7;
        /// <summary>
        /// Resolved once when the type is first initialised and shared by every instance;
        /// GetMessageHistoryHash uses it to hash the truncated HTML.
        /// </summary>
        private static readonly IGeneralUtilsFacade _generalUtilsFacade = MelvimexCore.Get<IGeneralUtilsFacade>();
        /// <summary>
        /// Account resolved by SetEmailAddress; it is read through Account only when there is no
        /// conversation or the conversation has no account.
        /// </summary>
        private IMelvimexAccount _account;
        private IMelvimexIncomingConversation _conversation;
        private bool _htmlLoaded;
        /// <summary>
        /// Null means there is no separate notification subject, so NotificationSubject falls back
        /// to the conversation subject.
        /// </summary>
        private string _notificationSubject;
        /// <summary>
        /// Set by SetMessageInfo before the retrieval starts; UpdateConversation passes it to
        /// RetrieveConversationAsync, and it lets a retrieval go ahead even without an account.
        /// </summary>
        private string _guestMessageShareToken;

        public MelvimexIncomingMessage(MelvimexMessageId melvimexMessageId)
        {
            // Starts from a fresh MelvimexMessage for the id and marks it new; the conversation
            // stays null until SetMessageInfo attaches one.
            MelvimexMessage = new MelvimexMessage(melvimexMessageId);
            IsNew = true;
            Decryption = new MelvimexIncomingMessageDecryption();
            // Decryption is never replaced after construction, so this one subscription covers its
            // whole lifetime.
            Decryption.PropertyChanged += Relay_PropertyChanged;
        }

        public MelvimexIncomingAccess Access
        {
            // Null while no conversation is attached.
            get { return (Conversation?.Access); }
        }

        public IMelvimexAccount Account
        {
            // Prefers the conversation's account and uses the account from SetEmailAddress only as
            // a fallback.
            get { return (Conversation?.Account ?? _account); }
        }

        /// <summary>
        /// False whenever no account can be found, not only when an account reports itself invalid.
        /// </summary>
        public bool IsEnabled => Account?.IsValidAccount ?? false;
        public bool IsReplyOrQuote => false; // Always false for legacy messages

        public IAccount GetAccount()
        {
            // Same result as Account, typed as IAccount for callers of that interface.
            return Account;
        }

        #region IMelvimexMessage

        /// <summary>
        /// These forwarding properties read and write the wrapped MelvimexMessage without raising
        /// change events; among them only IsMelvimexMessage raises one.
        /// </summary>
        public bool ContentUpdated
        {
            get { return MelvimexMessage.ContentUpdated; }
            set { MelvimexMessage.ContentUpdated = value; }
        }

        public bool IsDecrypted
        {
            get { return MelvimexMessage.IsDecrypted; }
            set { MelvimexMessage.IsDecrypted = value; }
        }

        public bool IsSentByUser
        {
            get { return MelvimexMessage.IsSentByUser; }
            set { MelvimexMessage.IsSentByUser = value; }
        }

        public string NTA7516Provider
        {
            get { return MelvimexMessage.NTA7516Provider; }
            set { MelvimexMessage.NTA7516Provider = value; }
        }

        public IMelvimexIncomingConversation Conversation
        {
            get { return _conversation; }
            private set
            {
                // Reference comparison: assigning the same conversation again does nothing, so
                // AddOwner and the subscription are not repeated.
                if (_conversation != value)
                {
                    // Detaches from the old conversation first, calling RemoveOwner and
                    // unsubscribing so its later changes no longer reach Relay_PropertyChanged.
                    if (_conversation != null)
                    {
                        _conversation.RemoveOwner(this);
                        _conversation.PropertyChanged -= Relay_PropertyChanged;
                    }

                    _conversation = value;

                    // A null value leaves the message detached; otherwise this message registers
                    // as an owner and subscribes to the new conversation's changes.
                    if (_conversation != null)
                    {
                        _conversation.AddOwner(this);
                        _conversation.PropertyChanged += Relay_PropertyChanged;
                    }
                }
            }
        }

        public IMelvimexConversation GetConversation() => Conversation;

        public IMelvimexIncomingMessageDecryption Decryption { get; }

        /// <summary>
        /// True only when an override is stored. The setter never stores a value equal to the
        /// subject at that moment, so the second test matters only if the conversation subject
        /// changes later.
        /// </summary>
        public bool HasOtherNotificationSubject =>
            !String.IsNullOrWhiteSpace(_notificationSubject) && _notificationSubject != Conversation.Subject;

        public bool HTMLLoaded
        {
            get { return _htmlLoaded; }
            set
            {
                // Raises HTMLLoaded only on a real change.
                if (_htmlLoaded != value)
                {
                    _htmlLoaded = value;
                    OnPropertyChanged(EPropertyChanged.HTMLLoaded);
                }
            }
        }

        public IMelvimexIncomingIdentifier Identifier { get; set; }

        /// <summary>
        /// Set by SetMessageInfo from its isActionNotificationEmail argument.
        /// </summary>
        public bool IsActionNotificationEmail { get; set; }

        public bool IsDirectDeliveredCopy
        {
            get { return MelvimexMessage.IsDirectDeliveredCopy; }
            set { MelvimexMessage.IsDirectDeliveredCopy = value; }
        }

        /// <summary>
        /// True only after the conversation has received all its data and holds a top-level message
        /// whose Id equals MessageIndex; messages inside quotes do not count.
        /// </summary>
        public bool IsMessageLoaded =>
            Conversation?.AllDataReceived == true &&
            Conversation.Messages.Any(m => m.Id == MessageIndex);

        public bool IsNew
        {
            get { return MelvimexMessage.IsNew; }
            set { MelvimexMessage.IsNew = value; }
        }

        public bool IsSecureDirectDeliverEmail
        {
            get { return MelvimexMessage.IsSecureDirectDeliverEmail; }
            set { MelvimexMessage.IsSecureDirectDeliverEmail = value; }
        }

        public bool IsMelvimexMessage
        {
            get { return MelvimexMessage.IsMelvimexMessage; }
            set
            {
                // Raises IsMelvimexMessage only when the wrapped flag actually changes;
                // SetMessageInfo relies on this setter to announce the message.
                if (MelvimexMessage.IsMelvimexMessage != value)
                {
                    MelvimexMessage.IsMelvimexMessage = value;
                    OnPropertyChanged(EPropertyChanged.IsMelvimexMessage);
                }
            }
        }

        public string NotificationSubject
        {
            // Falls back to the conversation subject when no override is stored.
            get { return (_notificationSubject ?? Conversation.Subject); }
            set
            {
                if (_notificationSubject != value)
                {
                    // Blank values, and values equal to the current conversation subject, are
                    // stored as null. For example, setting it to the subject itself clears the
                    // override, and the getter then returns the subject.
                    _notificationSubject = (String.IsNullOrWhiteSpace(value) || value == Conversation.Subject)
                        ? null
                        : value;
                    // Raises the Subject change rather than a separate notification-subject
                    // change.
                    OnPropertyChanged(EPropertyChanged.Subject);
                }
            }
        }

        /// <summary>
        /// When true, GetFilesOfIncomingMessage also returns files of revoked messages.
        /// </summary>
        public bool ShowFilesWhenRevoked { get; set; }
        #endregion

        #region Files

        public IEnumerable<IMelvimexIncomingFile> GetFilesOfIncomingMessage(
            IEnumerable<long> messageIdsToLoadFiles)
        {
            // Collects the incoming files for the given top-level message ids, plus the files of
            // the messages they quote, by looking them up in Conversation.Files.
            var files = new List<IMelvimexIncomingFile>();
            // Duplicate ids are processed once; ids without a matching top-level message are
            // skipped.
            foreach (var id in messageIdsToLoadFiles.Distinct())
            {
                var msg = Conversation.Messages.FirstOrDefault(m => m.Id == id);
                if (msg == null) continue;

                if (!msg.Revoked || ShowFilesWhenRevoked)
                {
                    var msgFiles = msg.Files;
                    var attachedFiles = Conversation.Files;
                    // Conversation.Files entries are matched to the message's file list by
                    // comparing each file's IdOnServer with the listed Id.
                    files.AddRange(attachedFiles
                        .Where(c => msgFiles.Any(r => c.Value.IdOnServer == r.Id))
                        .Select(c => c.Value)
                        .ToList());
                    // Only the quoted-file part is guarded: a failure here logs a warning and
                    // moves on to the next id, keeping the files already added for this message.
                    try
                    {
                        if (msg.Quote != null)
                        {
                            // Only quoted messages that list at least one file are scanned, and
                            // their files must still exist in Conversation.Files to be returned.
                            var msgFilesSent = msg.Quote.Messages.Where(m => m.Files.Count > 0);
                            foreach (var msgFileSent in msgFilesSent)
                            {
                                var msgFilesSentt = msgFileSent.Files;
                                var quotedFiles = attachedFiles
                                    .Where(c => msgFilesSentt.Any(r => c.Value.IdOnServer == r.Id))
                                    .Select(c => c.Value)
                                    .ToList();
                                files.AddRange(quotedFiles);
                            }
                        }
                    }

                    catch (Exception ex)
                    {
                        _melvimexLogReporter.LogException(ex, ELogLevel.Warning, account: Conversation.Account,
                            callingMethod: "GetFilesOfIncomingMessage");
                        continue;
                    }
                }
            }

            // Distinct drops files reached both directly and through a quote. The rest keep the
            // order in which they were collected, inside a BlockingCollection backed by a
            // ConcurrentQueue.
            return new BlockingCollection<IMelvimexIncomingFile>(new ConcurrentQueue<IMelvimexIncomingFile>(files.Distinct()));
        }

        public string GetMessageHtml(
            bool doFullConversation = false,
            bool forConversationHashMatchingOnly = false,
            bool currentMessageOnly = false,
            bool hideFooter = false,
            bool showAttachmentList = false,
            long? messageId = null)
        {
            // Builds either a styled HTML document or, with forConversationHashMatchingOnly, just
            // the message bodies and dividers used by GetMessageHistoryHash.
            var html = new StringBuilder();

            // Determine the starting message ID
            messageId ??= doFullConversation
                ? Conversation.Messages.Select(x => x.Id).DefaultIfEmpty().Max()
                : MessageIndex;

            // Hash-only output leaves out the html, head and style header, and also the closing
            // tags below.
            if (!forConversationHashMatchingOnly)
            {
                html.Append(GetHtmlMessageHeader());
            }

            try
            {
                // messageId always has a value at this point, so the cast cannot fail.
                var messagesToProcess = GetMessagesToProcess((long)messageId, currentMessageOnly);

                // With nothing to render, the result is just the header and closing tags, or an
                // empty string in hash-only mode.
                if (messagesToProcess.Any())
                {
                    RenderConversationHeader(html, forConversationHashMatchingOnly);
                    RenderMessages(html, messagesToProcess, doFullConversation, forConversationHashMatchingOnly,
                        hideFooter, showAttachmentList);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and whatever HTML was built so far is returned.
                MelvimexCore.Get<ILogger>().LogException(ex, account: (INonPIAccount)Conversation.Account, callingMethod: nameof(GetMessageHtml));
            }
            finally
            {
                // The closing tags are in finally so the document is closed even after an error,
                // matching the header appended above.
                if (!forConversationHashMatchingOnly)
                {
                    html.Append("</body></html>");
                }
            }

            return html.ToString();
        }

        private List<ConversationMessageResponse> GetMessagesToProcess(long messageId, bool currentMessageOnly)
        {
            var allMessages = Conversation.Messages;
            // Nothing is rendered until all conversation data has arrived.
            if (!Conversation.AllDataReceived)
                return new List<ConversationMessageResponse>();

            // Safeguard if messageId is invalid (0) or not found
            if (!allMessages.Any(m => m.Id == messageId || (m.Quote?.Messages?.Any(q => q.Id == messageId) ?? false)))
                return new List<ConversationMessageResponse>();

            // Here only a top-level match counts, so an id that exists only inside a quote yields
            // an empty list.
            if (currentMessageOnly)
            {
                var currentMessage = allMessages.FirstOrDefault(m => m.Id == messageId);
                return (currentMessage != null) ? new List<ConversationMessageResponse> { currentMessage } : new List<ConversationMessageResponse>();
            }

            // The account's ReverseMessageOrdering flag, passed to ConditionalReverse, sets the
            // order in which messages are emitted; a missing account or setting counts as false.
            var orderedMessages = allMessages.ConditionalReverse(Account?.Settings?.ReverseMessageOrdering?.Value == true);
            // Keeps every message up to and including the start id. For example, start 5 over ids
            // 1 to 8 leaves 1 to 5, so later replies are left out.
            var filteredMessages = orderedMessages.Where(m => m.Id <= messageId);
            return filteredMessages.ToList();
        }

        private void RenderConversationHeader(StringBuilder html, bool forConversationHashMatchingOnly)
        {
            // Hash-only output has no subject or participant line.
            if (forConversationHashMatchingOnly) return;

            // Build recipient list
            var recipients = string.Join(", ", Conversation.Participants.Select(p =>
                string.IsNullOrWhiteSpace(p.FullName)
                    ? WebUtility.HtmlEncode(p.Email)
                    : $"{WebUtility.HtmlEncode(p.FullName)} &lt;{WebUtility.HtmlEncode(p.Email)}&gt;"
            ));

            // The subject is HTML-encoded and preceded by a localized prefix; the participant line
            // opens with a localized caption.
            html.Append($"<h4 class='conversation-subject'>{ResourceProvider.GetString("melvimexAccessRightsChallengeSubjectPrepend_Text", true) + " " + WebUtility.HtmlEncode(Conversation.Subject)}</h4>")
                .Append("<p class='conversation-info'>")
                .Append(ResourceProvider.GetString("melvimexAsPlainTextConversationCaptionStart", true))
                .Append(' ')
                .Append(recipients)
                .Append("</p><br>");
        }


        private void RenderMessages(
            StringBuilder html,
            List<ConversationMessageResponse> messages,
            bool doFullConversation,
            bool forConversationHashMatchingOnly,
            bool hideFooter,
            bool showAttachmentList)
        {
            if (messages == null || messages.Count == 0)
                return;

            // Maps each participant email to its display form for message headers. ToDictionary
            // throws on a duplicate or null email before the try below, so such an error reaches
            // the caller's catch.
            var participantsDict =
                Conversation.Participants.ToDictionary(
                    participant => participant.Email,
                    participant => string.IsNullOrWhiteSpace(participant.FullName)
                        ? WebUtility.HtmlEncode(participant.Email)
                        : $"{WebUtility.HtmlEncode(participant.FullName)} &lt;{WebUtility.HtmlEncode(participant.Email)}&gt;");

            // blockQuoteOpened tracks whether a quote wrapper is open, messageCounter puts a
            // divider before every message but the first, and totalQuotedMessagesRendered is a
            // running count of quoted messages seen so far.
            var blockQuoteOpened = false;
            var messageCounter = 0;
            int totalQuotedMessagesRendered = 0;

            try
            {
                foreach (var msg in messages)
                {
                    bool isCurrentMessage = msg.Id == MessageIndex;

                    if (messageCounter > 0)
                        html.Append(MessageDivider);
                    messageCounter++;

                    // The quote count is added before the header, so a message's own quotes
                    // already lower its displayed number. In ascending order, ids 1, 3 and 4,
                    // where message 3 quotes one message, show as 1, 2 and 3.
                    totalQuotedMessagesRendered += msg.Quote?.Messages?.Count ?? 0;

                    // Hash mode emits only dividers and bodies, skipping headers, quoted messages,
                    // the revoked notice and footers.
                    if (forConversationHashMatchingOnly)
                    {
                        AppendHashContent(html, msg, showAttachmentList);
                        continue;
                    }

                    // Handle block quotes for older messages
                    if (!isCurrentMessage && !doFullConversation)
                        OpenBlockQuote(html, ref blockQuoteOpened);

                    // Add message header and body
                    AppendMessageHeader(html, msg.Id - totalQuotedMessagesRendered,
                        participantsDict.TryGetValue(msg.Sender, out var senderInfo) ? senderInfo : string.Empty,
                        msg.Created.LocalDateTime);
                    // A revoked message shows only the localized removal notice, without its body
                    // or quotes.
                    if (msg.Revoked)
                    {
                        AppendRevokedMessage(html, msg);
                    }
                    else
                    {
                        AppendMessageBody(html, msg, showAttachmentList);
                        if (msg.Quote != null)
                            RenderQuotedMessages(html, msg.Quote.Messages, forConversationHashMatchingOnly, showAttachmentList);
                    }

                    // Close block quote if opened for this message
                    if (!doFullConversation && !isCurrentMessage && blockQuoteOpened)
                        CloseBlockQuote(html, ref blockQuoteOpened);

                    // The footer follows the current message only in single-message mode;
                    // full-conversation mode puts a disclaimer at the end instead.
                    if (isCurrentMessage && !doFullConversation && !hideFooter)
                        AppendFooter(html);
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, account: (INonPIAccount)Conversation.Account, callingMethod: nameof(RenderMessages));
            }
            finally
            {
                // In full-conversation mode the disclaimer is added at the end unless hideFooter
                // is set; it runs in finally so it appears even after an error.
                if (!forConversationHashMatchingOnly && doFullConversation)
                {
                    if (blockQuoteOpened) html.Append("</blockquote>");
                    if (!hideFooter)
                        html.Append($"<p class='pre-disclaimer'>______</p>")
                            .Append($"<p class='melvimex-disclaimer'>{ResourceProvider.GetString("melvimexConversationAsTextFooter", true)}</p>");
                    if (blockQuoteOpened) html.Append("</td></tr></table>");
                }
            }
        }

        private void AppendMessageBody(StringBuilder html, ConversationMessageResponse message, bool showAttachmentList)
        {
            // Attachments are listed under the body only when showAttachmentList is set.
            html.Append(GetHTMLBody(message.Body, message.ContentType, showAttachmentList, message.Files));
        }

        private void AppendRevokedMessage(StringBuilder html, ConversationMessageResponse message)
        {
            html.Append("<i>");
            // The account holder sees the removed-by-user text followed by two line breaks;
            // everyone else sees the removed-by-author text.
            if (Conversation.Account.EmailAddress.Equals(message.Sender))
            {
                html.Append(ResourceProvider.GetString("melvimexMessageRemovedByUser_Text", true)).Append("<br><br>");
            }
            else
            {
                html.Append(ResourceProvider.GetString("melvimexMessageRemovedByAuthor_Text", true));
            }

            html.Append("</i>");
        }

        private void AppendFooter(StringBuilder html)
        {
            html.Append("<br>").Append(GetMelvimexMessageFooterHtml());
        }

        private void AppendHashContent(StringBuilder html, ConversationMessageResponse message, bool showAttachmentList)
        {
            // Directly append body content for hash matching
            AppendMessageBody(html, message, showAttachmentList);
        }

        private void OpenBlockQuote(StringBuilder html, ref bool blockQuoteOpened)
        {
            // Opens at most one wrapper; calling it again while one is open adds nothing.
            if (!blockQuoteOpened)
            {
                html.Append("<table><tr><td><blockquote class='melvimex-quote'>");
                blockQuoteOpened = true;
            }
        }

        private void CloseBlockQuote(StringBuilder html, ref bool blockQuoteOpened)
        {
            // Closes only an open wrapper, emitting the table tags OpenBlockQuote opened, and
            // resets the flag so the next message can open a new one.
            if (blockQuoteOpened)
            {
                html.Append("</blockquote></td></tr></table>");
                blockQuoteOpened = false;
            }
        }

        private void AppendMessageHeader(StringBuilder html, long messageIndex, string senderInfo, DateTime created, bool isQuote = false)
        {
            // Writes the message-info line. A top-level message gets the localized message word
            // and its number; a quote gets the localized quoted-from text. Both are followed by
            // the lowercased date label, the date and the sender.
            var message = ResourceProvider.GetString("melvimexMessage_Text", true);
            var conversationFrom = ResourceProvider.GetString("melvimexMessageBodyConversationFrom_Text", true);
            var conversationDate = ResourceProvider.GetString("melvimexMessageBodyConversationDate_Text", true);

            html.Append("<p class='message-info'>");
            if (!isQuote)
            {
                html.Append(message).Append(' ').Append(messageIndex).Append(' ');
            }
            else
            {
                html.Append(ResourceProvider.GetString("melvimexQuotedFrom_Text", true)).Append(' ');
            }
            // created is formatted with the current culture's short date and time pattern "g".
            // senderInfo is appended as given, so callers pass text that is already encoded.
            html.Append(conversationDate.ToLower()).Append(' ')
                .Append(new DateTimeOffset(created).ToString("g"))
                .Append(' ').Append(conversationFrom.ToLower()).Append(' ').Append(senderInfo).Append(' ')
                .Append("</p>");
        }

        /// <summary>
        /// Gets the HTML for the current message, tailored for the perspective of the message's sender.
        /// This can be used to render the message from the sender's point of view in a UI or for sending/forwarding.
        /// </summary>
        public string GetCurrentMessageSenderHtml()
        {
            // Renders this message together with its earlier history, newest first, with no
            // subject or participant line.
            var html = new StringBuilder();
            var messageId = MessageIndex;

            // Header for the email
            html.Append(GetHtmlMessageHeader());

            try
            {
                // Retrieve the current message together with the messages before it
                var messagesToProcess = GetMessagesToProcess(messageId, false);

                if (messagesToProcess.Any())
                {
                    RenderMessagesForSender(html, messagesToProcess);
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, account: (INonPIAccount)Conversation.Account, callingMethod: nameof(GetCurrentMessageSenderHtml));
            }
            finally
            {
                html.Append("</body></html>");
            }

            return html.ToString();
        }

        private void RenderMessagesForSender(StringBuilder html, List<ConversationMessageResponse> messages)
        {
            var conversationDate = ResourceProvider.GetString("melvimexMessageBodyConversationDate_Text", true);
            var conversationFrom = ResourceProvider.GetString("melvimexMessageBodyConversationFrom_Text", true);

            bool blockQuoteOpened = false;
            bool isFirstMessage = true;

            try
            {
                int messageCounter = 0;
                // Newest first regardless of the account's ordering setting; GetMessagesToProcess
                // has already dropped messages after MessageIndex.
                foreach (var msg in messages.OrderByDescending(m => m.Id))
                {
                    bool isCurrentMessage = msg.Id == MessageIndex;

                    if (messageCounter > 0)
                        html.Append(MessageDivider);
                    messageCounter++;

                    // Every message after the first one shown goes into a single shared quote
                    // wrapper, which OpenBlockQuote opens only once, and gets a from/date line.
                    // Here the sender comes before the date, unlike AppendMessageHeader.
                    if (!isFirstMessage)
                    {
                        OpenBlockQuote(html, ref blockQuoteOpened);
                        html.Append("<p class='message-info'>")
                            .Append(conversationFrom).Append(' ')
                            .Append(GetParticipantName(msg.Sender)).Append(' ')
                            .Append(conversationDate.ToLower()).Append(' ')
                            .Append(new DateTimeOffset(msg.Created.LocalDateTime).ToString("g"))
                            .Append("</p>");
                    }

                    // Messages with no body, or that are deleted or revoked, keep their divider
                    // and header line but show no content. Because isFirstMessage is cleared only
                    // below, a skipped first message passes the first-message treatment to the
                    // next one.
                    if (msg.Body == null || msg.Deleted || msg.Revoked)
                        continue;

                    html.Append(GetHTMLBody(msg.Body, msg.ContentType, false, msg.Files));

                    if (msg.Quote != null)
                        RenderQuotedMessages(html, msg.Quote.Messages, false, false);

                    // The footer follows only the first rendered body.
                    if (isFirstMessage)
                        html.Append("<br>").Append(GetMelvimexMessageFooterHtml());

                    isFirstMessage = false;
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, account: (INonPIAccount)Conversation.Account, callingMethod: nameof(RenderMessagesForSender));
            }
            finally
            {
                // Closes the shared wrapper even if rendering failed part-way.
                if (blockQuoteOpened)
                    CloseBlockQuote(html, ref blockQuoteOpened);
            }
        }

        public string GetMessageHistoryHash(string fullString = null)
        {
            // With no input, hashes the hash-only HTML of this message and its earlier history.
            if (fullString == null)
                fullString = GetMessageHtml(false, true);

            // Empty or whitespace input gives an empty string rather than a hash.
            if (string.IsNullOrWhiteSpace(fullString))
                return string.Empty;

            // Only the first 1000 characters count, so differences beyond them leave the hash
            // unchanged.
            if (fullString.Length > 1000)
                fullString = fullString.Substring(0, 1000);

            return _generalUtilsFacade.CalculateSHA256Hash(fullString);
        }

        public void SetEmailAddress(EmailAddress email)
        {
            // With a conversation attached, the new owner address is handed to it. Otherwise the
            // fallback account is replaced unless the current one already belongs to this address;
            // a null Account counts as not matching.
            if (Conversation != null)
                Conversation.UpdateOwner(email);
            else if (Account?.ForEmailAddress(email) != true)
            {
                // _account becomes null when the manager returns no IMelvimexAccount; the Account
                // change is raised either way.
                _account = MelvimexCore.Get<IAccountManager>().GetAccount(email) as IMelvimexAccount;
                if (_account != null)
                    _account.PropertyChanged += Account_PropertyChanged;
                OnPropertyChanged(EPropertyChanged.Account);
            }
        }

        public void SetMessageInfo(
            EmailAddress email,
            string conversationId,
            long messageIndex,
            string guestMessageShareToken = null,
            bool loadFullMessage = true,
            bool isActionNotificationEmail = false)
        {
            // A blank conversation id is logged and leaves all state untouched.
            if (String.IsNullOrWhiteSpace(conversationId))
            {
                MelvimexCore.Get<ILogger>().LogMessage($"ConversationId was null or whitespace. Not setting message info.", ELogLevel.Info);
                return;
            }

            MessageIndex = messageIndex;
            // Assigning through the Conversation setter registers this message as an owner of the
            // returned conversation and subscribes to its changes.
            Conversation = _melvimexMain.GetOrCreateIncomingConversation(conversationId, email);
            IsMelvimexMessage = true;

            MelvimexCore.Get<ILogger>().LogMessage($"IsMelvimexMessage set to true for {email.Canonical}", ELogLevel.Info);

            // The share token is stored before the background update starts, because
            // UpdateConversation reads it.
            _guestMessageShareToken = guestMessageShareToken;
            IsActionNotificationEmail = isActionNotificationEmail;
            // The retrieval is passed to RunAndForget rather than awaited here.
            RunAndForget(() => UpdateConversation(loadFullMessage));
        }

        public string GetMessageInfo(long messageIndex, bool includeConversationSubject = true, bool includeMessageIndex = true,
            bool includeMessageDate = true, bool includeMessageSenderInfo = true, string delimiter = " - ", int maxOfTotalString = 200)
        {
            var sb = new StringBuilder();
            try
            {
                // The message is looked up only once all data has arrived; otherwise the date and
                // sender are left out and only the number and subject appear.
                var message = Conversation?.AllDataReceived == true ?
                       Conversation.Messages?.FirstOrDefault(m => m.Id == messageIndex) as ConversationMessageResponse :
                       null;

                if (includeMessageDate && message != null)
                {
                    // The date uses a fixed pattern with hyphens as its only separators, so it
                    // needs no replacement in file names.
                    sb.Append(message.Created.ToString("yyyy-MM-dd-HH-mm-ss"));
                }

                if (includeMessageIndex)
                {
                    sb.Append(delimiter);
                    var message_string = ResourceProvider.GetString("melvimexMessage_Text", true);
                    sb.Append(string.Format("{0} {1}", message_string, messageIndex));
                }

                if (includeMessageSenderInfo && message != null)
                {
                    sb.Append(delimiter);
                    var conversationFrom = ResourceProvider.GetString("melvimexMessageBodyConversationFrom_Text", true);
                    // The sender address is lowercased.
                    sb.Append(conversationFrom + " " + message.Sender.ToLower());
                }

                if (includeConversationSubject)
                {
                    var subject = Conversation?.Subject;
                    if (subject != null)
                    {
                        sb.Append(delimiter);
                        sb.Append(subject);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and the text built so far is still cleaned and returned.
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Error, account: (INonPIAccount)Conversation.Account, callingMethod: "GetMessageInfo");
            }

            string message_info = sb.ToString();
            // Characters not allowed in file names become underscores, then the text is cut to
            // maxOfTotalString. For example, a 250-character result with the default 200 keeps the
            // first 200 characters.
            string messageInfo_wo_specialCharacters = RemoveNonPrintableCharacters(message_info);
            return messageInfo_wo_specialCharacters.Substring(0, Math.Min(messageInfo_wo_specialCharacters.Length, maxOfTotalString));
        }

        /// <summary>
        /// Gets the file name of the PDF file of the message.
        /// </summary>
        /// <returns>The file name of the PDF file of the message.</returns>
        public string PdfFileNameOfMessage => GetMessageInfo(MessageIndex, true, true, true, true, " - ", 200) + ".pdf";

        private string RemoveNonPrintableCharacters(string input, string replacement = "_")
        {
            // Each character from Path.GetInvalidFileNameChars, a platform-dependent set, is
            // replaced by plain string replacement.
            string invalidChars = new string(System.IO.Path.GetInvalidFileNameChars());
            string regexPattern = invalidChars;
            foreach (var regexChar in regexPattern)
                input = input.Replace(regexChar.ToString(), replacement);
            return input;
        }

        #endregion

        #region Private definitions

        private void Account_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only while the conversation has no metadata yet and the account is logged in;
            // a null conversation never triggers it. Passing the inverse of NotLoadFullMessage
            // repeats the earlier full or partial load choice.
            if (Conversation?.MetaDataReceived == false && Account?.IsLoggedIn == true)
            {
                RunAndForget(() => UpdateConversation(!Conversation.NotLoadFullMessage));
            }
        }

        private string GetHTMLBody(string body, string contentType, bool addAttachmentInfo, ICollection<FileInResponse> files)
        {
            // Null or empty bodies are returned unchanged, so no attachment list is added either.
            if (string.IsNullOrEmpty(body))
                return body;

            StringBuilder htmlBuilder = new StringBuilder();

            // Content types other than text/plain and text/html add no body text, though the
            // attachment list can still be added.
            if (IsPlainText(contentType))
            {
                body = FormatPlainTextBody(body);
                AppendPlainTextBody(htmlBuilder, body);
            }
            else if (IsHtml(contentType))
            {
                body = FormatHtmlBody(body);
                htmlBuilder.Append(body);
            }

            if (addAttachmentInfo && files != null && files.Any())
            {
                htmlBuilder.Append(GetAttachmentsHtmlText(files));
            }

            return htmlBuilder.ToString();
        }

        private static bool IsPlainText(string contentType)
        {
            // Case-insensitive exact match, so a content type carrying parameters such as a
            // charset does not match.
            return string.Equals(contentType, "text/plain", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsHtml(string contentType)
        {
            return string.Equals(contentType, "text/html", StringComparison.OrdinalIgnoreCase);
        }

        private static string FormatPlainTextBody(string body)
        {
            // Encodes first so markup characters in the body show as text, then turns CRLF, LF and
            // CR into <br>. CRLF is replaced first so it gives one break, not two.
            return WebUtility.HtmlEncode(body)
                .Replace("\r\n", "<br>")
                .Replace("\n", "<br>")
                .Replace("\r", "<br>");
        }

        private static void AppendPlainTextBody(StringBuilder builder, string body)
        {
            builder.Append("<p>").Append(body).Append("</p>");
        }

        private static string FormatHtmlBody(string body)
        {
            body = RemoveMargin(body);
            body = AddEmptyCharacterToEmptyParagraphs(body);
            return body;
        }

        // Regex replacements
        private static string RemoveMargin(string body)
        {
            // Inserts a style rule that removes paragraph margins right after each tag starting
            // with <head, matched case-insensitively up to the first >.
            return Regex.Replace(body, @"(<head.*?>)", @"$1<style>P { margin: 0; }</style>", RegexOptions.IgnoreCase);
        }

        private static string AddEmptyCharacterToEmptyParagraphs(string html)
        {
            // Only attribute-free <p> elements holding nothing but whitespace get a non-breaking
            // space, so they render as a blank line.
            return Regex.Replace(html, @"<p>\s*</p>", "<p>&nbsp;</p>",
                RegexOptions.IgnoreCase | RegexOptions.Multiline);
        }

        private async Task UpdateConversation(bool loadFullMessage)
        {
            // Without a conversation, or with neither an account nor a share token, there is
            // nothing to retrieve with.
            if (Conversation == null || (Account == null && String.IsNullOrWhiteSpace(_guestMessageShareToken)))
            {
                return;
            }

            // Stores the load choice on the conversation so Account_PropertyChanged can repeat it
            // later.
            Conversation.NotLoadFullMessage = !loadFullMessage;
            // The retrieval runs synchronously inside the retry policy by blocking on its task, so
            // this method has no await and finishes only when the policy does.
            var retryPolicy =
                MelvimexCore.Get<IRetryManager>().GetPolicyForResultHandling<bool>(RetrieveConversationMaxRetries);
            retryPolicy.Execute(() => Conversation.RetrieveConversationAsync(_guestMessageShareToken, this)
                .GetAwaiter()
                .GetResult());
        }

        /// <summary>
        /// Footer markup comes from the wrapper for this conversation's id, so a conversation must
        /// be attached.
        /// </summary>
        public string GetMelvimexMessageFooterHtml() => MelvimexIncomingConversationWrapper.GetMelvimexMessageFooterHtml(Conversation.ConversationId);

        private void RenderQuotedMessages(
            StringBuilder html,
            IEnumerable<QuotedConversationMessage> quotedMessages,
            bool forConversationHashMatchingOnly,
            bool showAttachmentList)
        {
            // Each quoted message gets its own quote wrapper and a quoted-from header showing only
            // the participant's encoded email, then its body or the removed-by-author notice.
            foreach (var quotedMsg in quotedMessages)
            {
                if (!forConversationHashMatchingOnly)
                {
                    html.Append("<blockquote class='melvimex-quote'>");
                    AppendMessageHeader(html, quotedMsg.Id, WebUtility.HtmlEncode(quotedMsg.Participant.Email), quotedMsg.Created.LocalDateTime, true);
                }

                if (quotedMsg.Revoked)
                {
                    if (!forConversationHashMatchingOnly)
                        html.Append("<i>");
                    html.Append(ResourceProvider.GetString("melvimexMessageRemovedByAuthor_Text", true));
                    if (!forConversationHashMatchingOnly)
                        html.Append("</i>");
                }
                else
                {
                    html.Append(GetHTMLBody(quotedMsg.Body, quotedMsg.ContentType, showAttachmentList, quotedMsg.Files));
                }

                if (!forConversationHashMatchingOnly)
                    html.Append("</blockquote>");
            }
        }

        /// <summary>
        /// Constructs a styled HTML divider: a horizontal line in the default text color
        /// with white padding areas above and below it.
        /// </summary>
        private string MessageDivider
        {
            get
            {
                // Built on each access, so the line colour follows
                // Common.Resources.TextDefaultColor at that moment.
                return
                $@"
    <div style='width:100%;'>
        <div style='height:30px; background-color:white;'></div>
        <hr style='border:none; border-top:1px solid {Common.Resources.FromRgbToHex(Common.Resources.TextDefaultColor)}; margin:10px 0; width:100%;'/>
        <div style='height:10px; background-color:white;'></div>
    </div>";
            }
        }

        private string GetHtmlMessageHeader()
        {
            // Opens the document and leaves body open; both callers close it with </body></html>
            // in a finally block. Doubled braces are literal braces in the interpolated string,
            // and the colours and font are read from Common.Resources on each call.
            return
            $@"<html>
    <head>
        <meta name=""viewport"" content=""width=device-width, initial-scale=1.0""/>
    </head>
    <style>
        body {{
            color: {Common.Resources.FromRgbToHex(Common.Resources.TextDefaultColor)};
            font-size: 14px;
            line-height: 1.5;
            font-family: {Common.Resources.MelvimexHTMLFontFamily};
            
            /* Modern wrapping properties */
            word-wrap: break-word;       /* legacy name for overflow-wrap */
            overflow-wrap: break-word;   /* standard name for forcing breaks in long words */
            word-break: break-word;      /* helps break words if overflow-wrap doesn't */
            white-space: normal;
        }}
        
        /* Force table layout for potential Outlook improvements */
        table {{
            table-layout: fixed;
            width: 100%;
            border-collapse: collapse;
        }}

        /* Make sure td also wraps content */
        td {{
            word-wrap: break-word;
            overflow-wrap: break-word;
            word-break: break-word;
            white-space: normal;

            /* Some Outlook-specific property to handle line breaks */
            mso-line-break-word: break-all;
        }}

        a {{
            color: {Common.Resources.FromRgbToHex(Common.Resources.TextDefaultColor)};
            text-decoration-line: underline;
        }}
        .conversation-subject {{
            margin: 0;
            font-size: 18px;
            margin: 0px 0 8px 0;
        }}
        .conversation-info {{
            margin: 0;
            color: {Common.Resources.FromRgbToHex(Common.Resources.DarkGray)};
        }}
        .message-divider {{
            width: 100%;
        }}
        .divider-gap {{
            height: 10px;
            background-color: white;
        }}
        .divider-line {{
            border: none;
            border-top: 2px solid #A9A9A9;
            margin: 10px 0;
            width: 100%;
        }}
        .message-info {{
            color: {Common.Resources.FromRgbToHex(Common.Resources.DarkGray)};
            font-size: 12px;
            margin: 8px 0;
        }}
        .melvimex-disclaimer {{
            color: {Common.Resources.FromRgbToHex(Common.Resources.DarkGray)};
            font-size: 12px;
            margin: 0;
        }}
        .pre-disclaimer {{
            color: {Common.Resources.FromRgbToHex(Common.Resources.DarkGray)};
            margin: 0px 0 0px 0;
        }}
        .melvimex-quote {{
            border-left: solid 2px {Common.Resources.FromRgbToHex(Common.Resources.MelvimexOrange)};
            margin: 0;
            padding: 0 0 0 16px;
            
            /* Also enforce wrapping in quoted sections */
            word-wrap: break-word;
            overflow-wrap: break-word;
            word-break: break-word;
            white-space: normal;
            mso-line-break-word: break-all;
        }}
    </style>
    <body>";
        }

        private string GetAttachmentsHtmlText(ICollection<FileInResponse> files)
        {
            if (files != null && files.Count > 0)
            {
                // The singular label is used for exactly one file, the plural otherwise.
                string attachmentsTitle = files.Count == 1 ?
                  ResourceProvider.GetString("melvimexAttachmentWordSingular", true) :
                  ResourceProvider.GetString("melvimexAttachmentWordPlural", true);
                StringBuilder sb = new StringBuilder();
                sb.Append(files.Count).Append(" ").Append(attachmentsTitle).Append(":")
                    .Append("<ul style='margin-top:0;'>");

                foreach (FileInResponse file in files)
                {
                    // Sizes are divided by 1,000,000 and rounded to two places, so 1,234,567
                    // becomes 1.23; the number is written using the current culture.
                    double roundedSize = Math.Round(file.Size / 1000000.0, 2);
                    sb.Append("<li>").Append(WebUtility.HtmlEncode(file.Name)).Append(" (").Append(roundedSize).Append(" mb)").Append("</li>");
                }

                sb.Append("</ul>");

                return sb.ToString();
            }

            return string.Empty;
        }
        private string GetParticipantName(string email)
        {
            // Exact, case-sensitive email match; an unknown sender falls back to the encoded
            // address.
            var participant = Conversation.Participants
                .FirstOrDefault(p => p.Email == email);

            if (participant == null)
                return WebUtility.HtmlEncode(email);

            return string.IsNullOrWhiteSpace(participant.FullName)
                ? WebUtility.HtmlEncode(participant.Email)
                : $"{WebUtility.HtmlEncode(participant.FullName)} &lt;{WebUtility.HtmlEncode(participant.Email)}&gt;";
        }
        #endregion
    }
}
