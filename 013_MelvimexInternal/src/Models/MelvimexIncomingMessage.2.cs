/*
 * Wraps one received message that belongs to a server-side conversation and renders that
 * conversation, or parts of it, as HTML. SetMessageInfo links the message to a shared incoming
 * conversation and starts a background retrieval with retries. The rendering and lookup methods
 * then read the conversation's messages, participants and files once AllDataReceived is true. Many
 * flags are forwarded to the wrapped MelvimexMessage, so their state lives there and not here.
 * Change notifications from the conversation, the decryption helper and a fallback account are
 * relayed or acted upon through event handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.SessionLogging;
using Melvimex.Common.Types;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Models.StaticWrappers;
using Melvimex.Localization.Provider;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.OfficePlugin.Legacy;

namespace Melvimex.Internal.Models
{
    [Obsolete("Use Melvimex.Messages.IMelvimexIncomingMessage instead.")]
    public class MelvimexIncomingMessage : LegacyMelvimexMessageBase<IMelvimexMessage>, IMelvimexIncomingMessage
    {
        /// <summary>
        /// Passed to the retry manager's result-handling policy in UpdateConversation as the retry
        /// limit for fetching the conversation.
        /// </summary>
        private const int RetrieveConversationMaxRetries = 7;

        /// <summary>
        /// Fallback account, used only while no conversation is linked; it is filled by
        /// SetEmailAddress and read through the Account property.
        /// </summary>
        private IMelvimexAccount _account;
        /// <summary>
        /// Backing field for Conversation; write it only through the property setter so that owner
        /// registration and event wiring stay paired.
        /// </summary>
        private IMelvimexIncomingConversation _conversation;
        /// <summary>
        /// Resolved once when the type is initialised and shared by every instance; used only to
        /// compute the history hash.
        /// </summary>
        private static IGeneralUtilsFacade _generalUtilsFacade = MelvimexCore.Get<IGeneralUtilsFacade>();

        private bool _htmlLoaded;
        private string _notificationSubject;
        /// <summary>
        /// Optional share token handed to RetrieveConversationAsync; when it is set,
        /// UpdateConversation runs even without an account.
        /// </summary>
        private string _guestMessageShareToken;

        public MelvimexIncomingMessage(MelvimexMessageId melvimexMessageId)
        {
            // A fresh message starts as new; the property setters below write straight into this
            // wrapped object.
            MelvimexMessage = new MelvimexMessage(melvimexMessageId);
            IsNew = true;
            Decryption = new MelvimexIncomingMessageDecryption();
            // Relays property changes from the decryption helper to listeners of this message, so
            // decryption progress looks like a change on the message itself.
            Decryption.PropertyChanged += Relay_PropertyChanged;
        }

        #region Implementing IMelvimexMessage

        public MelvimexIncomingAccess Access => Conversation?.Access;

        /// <summary>
        /// The conversation's account wins when a conversation is linked; otherwise the account
        /// found by SetEmailAddress is used, and the result can be null.
        /// </summary>
        public IMelvimexAccount Account => Conversation?.Account ?? _account;

        /// <summary>
        /// False when no account is resolved yet, so the message counts as disabled until
        /// SetEmailAddress or SetMessageInfo supplies one.
        /// </summary>
        public bool IsEnabled => Account?.IsValidAccount ?? false;
        public bool IsReplyOrQuote => false;

        public IAccount GetAccount()
        {
            return Account;
        }

        #endregion Implementing IMelvimexMessage

        /// <summary>
        /// This and the other 'new' members hide base members and forward to MelvimexMessage, so
        /// the value is shared with anyone holding that object.
        /// </summary>
        public new bool ContentUpdated
        {
            get => MelvimexMessage.ContentUpdated;
            set => MelvimexMessage.ContentUpdated = value;
        }

        public new bool IsDecrypted
        {
            get => MelvimexMessage.IsDecrypted;
            set => MelvimexMessage.IsDecrypted = value;
        }

        public new bool IsSentByUser
        {
            get => MelvimexMessage.IsSentByUser;
            set => MelvimexMessage.IsSentByUser = value;
        }

        public new string NTA7516Provider
        {
            get => MelvimexMessage.NTA7516Provider;
            set => MelvimexMessage.NTA7516Provider = value;
        }

        /// <summary>
        /// (Soft) Referenced conversation
        /// </summary>
        public IMelvimexIncomingConversation Conversation
        {
            get => _conversation;
            // Swaps the conversation atomically in terms of ownership: the old one loses this
            // owner and its relay handler before the new one gains both, so events are never
            // relayed twice.
            private set
            {
                // Reassigning the same instance is a no-op, which keeps AddOwner and the handler
                // from being registered a second time.
                if (!ReferenceEquals(_conversation, value))
                {
                    if (_conversation != null)
                    {
                        _conversation.RemoveOwner(this);
                        _conversation.PropertyChanged -= Relay_PropertyChanged;
                    }
                    _conversation = value;
                    if (_conversation != null)
                    {
                        _conversation.AddOwner(this);
                        _conversation.PropertyChanged += Relay_PropertyChanged;
                    }
                }
            }
        }

        public IMelvimexConversation GetConversation() => Conversation;

        /// <summary>
        /// (Soft) performer of decryption upon request, retains the decrypted body
        /// </summary>
        public IMelvimexIncomingMessageDecryption Decryption { get; }

        /// <summary>
        /// True only when a non-blank notification subject is stored; the NotificationSubject
        /// setter already stores null for a value equal to the conversation subject, so the
        /// inequality check is a second guard.
        /// </summary>
        public bool HasOtherNotificationSubject => !string.IsNullOrWhiteSpace(_notificationSubject) && _notificationSubject != Conversation.Subject;

        public bool HTMLLoaded
        {
            get => _htmlLoaded;
            set
            {
                // Raises HtmlLoaded only on a real change, so repeated assignments of the same
                // value stay silent.
                if (_htmlLoaded != value)
                {
                    _htmlLoaded = value;
                    OnPropertyChanged(EPropertyChanged.HtmlLoaded);
                }
            }
        }

        public IMelvimexIncomingIdentifier Identifier { get; set; }

        /// <summary>
        /// A flag that determines if the message is a notification email sent on behalf of an action sent from the portal
        /// </summary>
        public bool IsActionNotificationEmail { get; set; }

        public bool IsDirectDeliveredCopy
        {
            get => MelvimexMessage.IsDirectDeliveredCopy;
            set => MelvimexMessage.IsDirectDeliveredCopy = value;
        }

        /// <summary>
        /// Needs both the full conversation data and a message whose Id equals MessageIndex;
        /// metadata alone is not enough.
        /// </summary>
        public bool IsMessageLoaded => Conversation?.AllDataReceived == true && Conversation.Messages.Any(m => m.Id == MessageIndex);

        public new bool IsNew
        {
            get => MelvimexMessage.IsNew;
            set => MelvimexMessage.IsNew = value;
        }

        public new bool IsSecureDirectDeliverEmail
        {
            get => MelvimexMessage.IsSecureDirectDeliverEmail;
            set => MelvimexMessage.IsSecureDirectDeliverEmail = value;
        }

        public new bool IsMelvimexMessage
        {
            get => MelvimexMessage.IsMelvimexMessage;
            set
            {
                // Writes to the wrapped message and notifies only when the value actually changes.
                if (MelvimexMessage.IsMelvimexMessage != value)
                {
                    MelvimexMessage.IsMelvimexMessage = value;
                    OnPropertyChanged(EPropertyChanged.IsMelvimexMessage);
                }
            }
        }

        public string NotificationSubject
        {
            // Falls back to the conversation subject when no distinct notification subject is
            // stored, so this getter needs a linked conversation when the field is null.
            get => _notificationSubject ?? Conversation.Subject;
            set
            {
                // Compares against the stored field before normalising, so setting an empty string
                // while null is stored still raises the event even though null stays stored.
                if (_notificationSubject != value)
                {
                    // Blank values and values equal to the conversation subject are stored as
                    // null, leaving HasOtherNotificationSubject false for them.
                    if (string.IsNullOrWhiteSpace(value) || value == Conversation.Subject)
                    {
                        _notificationSubject = null;
                    }
                    else
                    {
                        _notificationSubject = value;
                    }
                    OnPropertyChanged(EPropertyChanged.NotificationSubject);
                }
            }
        }

        public bool ShowFilesWhenRevoked { get; set; }

        /// <summary>
        /// Returns the conversation files attached to the given message ids, plus the files of
        /// messages those messages quote, matched by server file id.
        /// </summary>
        public IEnumerable<IMelvimexIncomingFile> GetFilesOfIncomingMessage(IEnumerable<long> messageIdsToLoadFiles)
        {
            var selectedFilesList = new List<IMelvimexIncomingFile>();
            // if the body html contains guids of the files relative to the messages
            // show those files only instead of all files known in this incomingMessage
            foreach (long id in messageIdsToLoadFiles.Distinct())
            {
                // Ids that do not match a message in the loaded conversation are skipped silently.
                ConversationMessageResponse msg = Conversation.Messages.FirstOrDefault(m => m.Id == id);
                if (msg != null)
                {
                    // A revoked message contributes its files only when ShowFilesWhenRevoked is
                    // set.
                    if (!msg.Revoked || ShowFilesWhenRevoked)
                    {
                        ICollection<FileInResponse> msgFiles = msg.Files;
                        ConcurrentDictionary<(string mailbox, string fileName), IMelvimexIncomingFile> allConvFiles = Conversation.Files;
                        // Each entry of the conversation-wide file map is kept when its IdOnServer
                        // equals the Id of one of this message's files.
                        selectedFilesList.AddRange(allConvFiles.Where(c => msgFiles.Any(r => c.Value.IdOnServer == r.Id))
                            .Select(c => c.Value).ToList());
                        // A failure while collecting quoted files is logged and the loop goes on;
                        // files already added from the message itself remain in the result.
                        try
                        {
                            if (msg.Quote != null)
                            {
                                // Only quoted messages that carry at least one file are searched.
                                foreach (QuotedConversationMessage qm in msg.Quote.Messages.Where(m => m.Files.Count > 0))
                                {
                                    ICollection<FileInResponse> quotedFiles = qm.Files;
                                    var quotedList = allConvFiles.Where(c => quotedFiles.Any(r => c.Value.IdOnServer == r.Id))
                                        .Select(c => c.Value).ToList();
                                    selectedFilesList.AddRange(quotedList);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            _melvimexLogReporter.LogException(exception, ELogLevel.Error, Conversation.Account, false);
                        }
                    }
                }
            }
            // Duplicates, for example a file both attached and quoted, are removed while insertion
            // order is kept; the queue-backed collection yields them in that order.
            return new BlockingCollection<IMelvimexIncomingFile>(new ConcurrentQueue<IMelvimexIncomingFile>(selectedFilesList.Distinct()));
        }

        /// <summary>
        /// Builds a full HTML document of the conversation up to one message; in hash-matching mode
        /// it leaves out the header, wrapper markup, per-message info lines, dates and footer, so
        /// the text depends only on subject, participants and bodies.
        /// </summary>
        public string GetMessageHtml(bool doFullConversation = false, bool forConversationHashMatchingOnly = false, bool currentMessageOnly = false, bool hideFooter = false, bool showAttachmentList = false, long? messageId = null)
        {
            StringBuilder allMessagesSB = new StringBuilder();

            if (!forConversationHashMatchingOnly)
            {
                allMessagesSB.Append(GetHtmlMessageHeader());
            }

            try
            {
                // The upper message id is the explicit messageId, else the newest id for a full
                // conversation, else this message's MessageIndex; with messages 1..5, MessageIndex
                // 3 and no flags it becomes 3.
                long currentMsgId = messageId ?? (doFullConversation
                    ? Conversation.Messages.Max(x => x.Id)
                    : MessageIndex);
                if (!messageId.HasValue)
                {
                    messageId = currentMsgId;
                }

                var messageListToProcess = new List<ConversationMessageResponse>();
                // Rendering starts only when all data is in and the target id exists either as a
                // message or inside some message's quote; otherwise only the header and closing
                // tags are produced.
                if (Conversation.AllDataReceived && Conversation.Messages.Any(m => m.Id == currentMsgId ||
                    m.Quote != null && m.Quote.Messages.Any(q => q.Id == messageId)))
                {
                    // With currentMessageOnly, just the message whose id equals messageId is
                    // rendered, and nothing when that id exists only as a quote.
                    if (currentMessageOnly)
                    {
                        ConversationMessageResponse currentMessage = Conversation.Messages.FirstOrDefault(m => m.Id == messageId);
                        if (currentMessage != null)
                        {
                            messageListToProcess.Add(currentMessage);
                        }
                    }
                    else
                    {
                        // Every message up to the target id, reversed when the account asks for
                        // reverse ordering; for the example above messages 1, 2 and 3 are kept.
                        Conversation.Messages.ConditionalReverse(Account?.Settings?.ReverseMessageOrdering?.Value == true)
                            .Where(m => m.Id <= messageId)
                            .ToList()
                            .ForEach(m => messageListToProcess.Add(m));
                    }
                }

                if (messageListToProcess.Count > 0)
                {
                    string dateText = ResourceProvider.GetString("melvimexMessageBodyConversationDate_Text");
                    string fromText = ResourceProvider.GetString("melvimexMessageBodyConversationFrom_Text");
                    string messageText = ResourceProvider.GetString("melvimexMessage_Text");
                    bool quote = false;
                    try
                    {
                        // Maps each participant email to its encoded display form; a duplicate
                        // email makes ToDictionary throw, which the inner catch logs before any
                        // subject or message text is written.
                        Dictionary<string, string> senders = Conversation.Participants.ToDictionary(p => p.Email, p => FormatParticipantHtml(p.FullName, p.Email));
                        if (senders.Count > 0)
                        {
                            // Hash mode uses the raw name and email, with entity-encoded angle
                            // brackets, instead of HTML-encoding them, so the participant line
                            // does not change with markup.
                            string participants = string.Join(", ", Conversation.Participants.Select(p => forConversationHashMatchingOnly
                                ? (string.IsNullOrWhiteSpace(p.FullName) ? p.Email : p.FullName + " &lt;" + p.Email + "&gt;")
                                : FormatParticipantHtml(p.FullName, p.Email)));
                            allMessagesSB.Append(forConversationHashMatchingOnly ? string.Empty : "<h4 class='conversation-subject'>")
                                .Append(forConversationHashMatchingOnly ? Conversation.Subject : WebUtility.HtmlEncode(Conversation.Subject))
                                .Append(forConversationHashMatchingOnly ? string.Empty : "</h4><p class='conversation-info'>" + ResourceProvider.GetString("melvimexAsPlainTextConversationCaptionStart") + " ")
                                .Append(participants)
                                .Append(forConversationHashMatchingOnly ? string.Empty : "</p>");

                            foreach (ConversationMessageResponse message in messageListToProcess)
                            {
                                // Only the message equal to MessageIndex counts as current; every
                                // other message is drawn as a quote.
                                bool currentMessage = message.Id == MessageIndex;
                                if (!forConversationHashMatchingOnly)
                                {
                                    // The first non-current message opens a table cell and a quote
                                    // block; the quote flag keeps it from being opened twice.
                                    if (!quote && !currentMessage)
                                    {
                                        allMessagesSB.Append("<table><tr><td>");
                                        allMessagesSB.Append("<blockquote class='melvimex-quote'>");
                                        quote = true;
                                    }
                                    allMessagesSB.Append("<p class='message-divider'>___</p><p class='message-info'>" + messageText + ' ')
                                        .Append(fromText.ToLower()).Append(' ').Append(senders.GetOrElse(message.Sender, ""));
                                    // Created is shown in local time with the culture's short date
                                    // and time pattern.
                                    allMessagesSB.Append(' ').Append(dateText.ToLower()).Append(' ').Append(new DateTimeOffset(message.Created.LocalDateTime).ToString("g")).Append("</p>");
                                }
                                if (message.Revoked)
                                {
                                    allMessagesSB.Append(forConversationHashMatchingOnly ? string.Empty : "<i>");
                                    // A revoked message sent by the account owner is labelled as
                                    // removed by the user; one from anyone else is labelled as
                                    // removed by the author.
                                    if (Conversation.Account.EmailAddress.Equals(message.Sender))
                                    {
                                        allMessagesSB.Append(ResourceProvider.GetString("melvimexMessageRemovedByUser_Text"));
                                        if (!forConversationHashMatchingOnly)
                                        {
                                            allMessagesSB.Append("<br><br>");
                                        }
                                    }
                                    else
                                    {
                                        allMessagesSB.Append(ResourceProvider.GetString("melvimexMessageRemovedByAuthor_Text"));
                                    }
                                    allMessagesSB.Append(forConversationHashMatchingOnly ? string.Empty : "</i>");
                                }
                                // The body stays visible for the owner's own revoked messages but
                                // is hidden for revoked messages from others.
                                if (!message.Revoked || Conversation.Account.EmailAddress.Equals(message.Sender))
                                {
                                    allMessagesSB.Append(GetHTMLBody(message.Body, message.ContentType, showAttachmentList, message.Files));
                                    if (message.Quote != null)
                                    {
                                        foreach (QuotedConversationMessage quotedMessage in message.Quote.Messages)
                                        {
                                            if (forConversationHashMatchingOnly)
                                            {
                                                // In hash mode the quote heading is left out, so
                                                // only the quoted body or the revoked notice enters
                                                // the hash text.
                                                allMessagesSB.Append(string.Empty);
                                            }
                                            else
                                            {
                                                allMessagesSB.Append("<blockquote class='melvimex-quote'>" +
                                                    $"<p class='message-divider'>___</p><p class='message-info'>{ResourceProvider.GetString("melvimexQuotedFrom_Text")} {fromText.ToLower()} {WebUtility.HtmlEncode(quotedMessage.Participant.Email)} {dateText.ToLower()} " +
                                                    $"{new DateTimeOffset(quotedMessage.Created.LocalDateTime).ToString("g")}" +
                                                    "</p>");
                                            }

                                            if (quotedMessage.Revoked)
                                            {
                                                allMessagesSB.Append(forConversationHashMatchingOnly ? string.Empty : "<i>");
                                                allMessagesSB.Append(ResourceProvider.GetString("melvimexMessageRemovedByAuthor_Text"));
                                                allMessagesSB.Append(forConversationHashMatchingOnly ? string.Empty : "</i>");
                                            }
                                            else
                                            {
                                                allMessagesSB.Append(GetHTMLBody(quotedMessage.Body, quotedMessage.ContentType, showAttachmentList, quotedMessage.Files));
                                            }

                                            allMessagesSB.Append(forConversationHashMatchingOnly ? string.Empty : "</blockquote>");
                                        }
                                    }
                                }
                                // When only part of the conversation is shown, each earlier
                                // message gets its own closed quote block; for a full conversation
                                // the block stays open and the finally below closes it.
                                if (!doFullConversation && !currentMessage && quote)
                                {
                                    allMessagesSB.Append("</blockquote>").Append("</td></tr></table>");
                                    quote = false;
                                }
                                // The footer follows the current message only in the
                                // single-message view, not in a full conversation, hash mode or
                                // when hidden.
                                if (currentMessage && !doFullConversation && !forConversationHashMatchingOnly && !hideFooter)
                                {
                                    allMessagesSB.Append("<br>").Append(GetMelvimexMessageFooterHtml());
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        MelvimexCore.Get<ILogger>().LogException(exception, ELogLevel.Information, Conversation.Account, false);
                    }
                    finally
                    {
                        // The closing part of a full conversation is written even after an
                        // exception: the open quote is closed, the disclaimer is added unless
                        // hidden, then the table is closed.
                        if (!forConversationHashMatchingOnly && doFullConversation)
                        {
                            if (quote)
                            {
                                allMessagesSB.Append("</blockquote>");
                            }
                            if (!hideFooter)
                            {
                                allMessagesSB.Append("<p class='pre-disclaimer'>______</p>");
                                allMessagesSB.Append("<p class='melvimex-disclaimer'>");
                                allMessagesSB.Append(ResourceProvider.GetString("melvimexConversationAsTextFooter"));
                                allMessagesSB.Append("</p>");
                            }
                            if (quote)
                            {
                                allMessagesSB.Append("</td></tr></table>");
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MelvimexCore.Get<ILogger>().LogException(exception, ELogLevel.Information, Conversation?.Account, false);
            }
            finally
            {
                // The document end is always appended outside hash mode, even when building
                // failed, so callers always get a closed body.
                allMessagesSB.Append(forConversationHashMatchingOnly ? string.Empty : "</body></html>");
            }
            return allMessagesSB.ToString();
        }

        /// <summary>
        /// Renders the current message with its earlier history as nested quotes, or returns null
        /// as soon as any message in that history has no body or was deleted or revoked.
        /// </summary>
        public string GetCurrentMessageSenderHtml()
        {
            StringBuilder allMessagesSB = new StringBuilder();

            long messageId = MessageIndex;

            allMessagesSB.Append(GetHtmlMessageHeader());

            try
            {
                var messageListToProcess = new List<ConversationMessageResponse>();
                if (Conversation.AllDataReceived)
                {
                    if (Conversation.Messages.Any(m => m.Id == messageId))
                    {
                        // The descending sort places MessageIndex first, so the current message
                        // precedes all earlier ones whatever the reverse-ordering setting is.
                        Conversation.Messages.ConditionalReverse(Account?.Settings?.ReverseMessageOrdering?.Value == true)
                            .Where(m => m.Id <= messageId)
                            .OrderByDescending(m => m.Id)
                            .ToList()
                            .ForEach(m => messageListToProcess.Add(m));
                    }
                }

                if (messageListToProcess.Count > 0)
                {
                    string dateText = ResourceProvider.GetString("melvimexMessageBodyConversationDate_Text");
                    string fromText = ResourceProvider.GetString("melvimexMessageBodyConversationFrom_Text");
                    bool quote = false;
                    try
                    {
                        Dictionary<string, string> senders = Conversation.Participants.ToDictionary(p => p.Email, p => FormatParticipantHtml(p.FullName, p.Email));
                        if (senders.Count > 0)
                        {
                            // The first message in processing order is treated as the current one.
                            // Messages are processed newest first, so this is MessageIndex.
                            bool currentMessage = true;
                            foreach (ConversationMessageResponse message in messageListToProcess)
                            {
                                // Only earlier messages get an info line; the current one opens
                                // the document directly with its body.
                                if (!currentMessage)
                                {
                                    if (!quote)
                                    {
                                        allMessagesSB.Append("<table><tr><td>");
                                        allMessagesSB.Append("<blockquote class='melvimex-quote'>");
                                        quote = true;
                                    }
                                    allMessagesSB.Append("<p class='message-divider'>___</p><p class='message-info'>");
                                    allMessagesSB.Append(fromText).Append(' ').Append(senders.GetOrElse(message.Sender, "")).Append(' ');
                                    allMessagesSB.Append(dateText.ToLower()).Append(' ');
                                    allMessagesSB.Append(new DateTimeOffset(message.Created.LocalDateTime).ToString("g"));
                                    allMessagesSB.Append("</p>");
                                }
                                // Leaving through return still runs the finally blocks on the
                                // builder, but the caller only ever receives null.
                                if (message.Body == null || message.Deleted || message.Revoked)
                                {
                                    // It should be a plain reply, that contains no quote (history).
                                    return null;
                                }
                                allMessagesSB.Append(GetHTMLBody(message.Body, message.ContentType, false, message.Files));
                                if (message.Quote != null)
                                {
                                    foreach (QuotedConversationMessage quotedMessage in message.Quote.Messages)
                                    {
                                        allMessagesSB.Append("<blockquote class='melvimex-quote'>");
                                        allMessagesSB.Append("<p class='message-divider'>___</p><p class='message-info'>");
                                        allMessagesSB.Append(ResourceProvider.GetString("melvimexQuotedFrom_Text"));
                                        allMessagesSB.Append(' ').Append(fromText.ToLower()).Append(' ').Append(WebUtility.HtmlEncode(quotedMessage.Participant.Email)).Append(' ');
                                        allMessagesSB.Append(dateText.ToLower()).Append(' ');
                                        allMessagesSB.Append(new DateTimeOffset(quotedMessage.Created.LocalDateTime).ToString("g"));
                                        allMessagesSB.Append("</p>");
                                        if (quotedMessage.Revoked)
                                        {
                                            allMessagesSB.Append("<i>").Append(ResourceProvider.GetString("melvimexMessageRemovedByAuthor_Text")).Append("</i>");
                                        }
                                        else
                                        {
                                            allMessagesSB.Append(GetHTMLBody(quotedMessage.Body, quotedMessage.ContentType, false, quotedMessage.Files));
                                        }
                                        allMessagesSB.Append("</blockquote>");
                                    }
                                }
                                // The footer sits right after the current message, ahead of the
                                // quoted history that follows.
                                if (currentMessage)
                                {
                                    allMessagesSB.Append("<br>");
                                    allMessagesSB.Append(GetMelvimexMessageFooterHtml());
                                }
                                currentMessage = false;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        MelvimexCore.Get<ILogger>().LogException(exception, ELogLevel.Information, Conversation.Account, false);
                    }
                    finally
                    {
                        // A single quote block and table wrap all earlier messages, so both are
                        // closed only once, at the end.
                        if (quote)
                        {
                            allMessagesSB.Append("</blockquote>");
                        }
                        if (quote)
                        {
                            allMessagesSB.Append("</td></tr></table>");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MelvimexCore.Get<ILogger>().LogException(exception, ELogLevel.Information, Conversation.Account, false);
            }
            finally
            {
                allMessagesSB.Append("</body></html>");
            }
            return allMessagesSB.ToString();
        }

        /// <summary>
        /// Hashes the given text, or the hash-mode conversation text when none is given; blank
        /// input yields an empty string instead of a hash.
        /// </summary>
        public string GetMessageHistoryHash(string fullString = null)
        {
            if (fullString == null)
            {
                fullString = GetMessageHtml(forConversationHashMatchingOnly: true); // The conversation hash is for matching, it must have a constant value.
            }
            if (string.IsNullOrWhiteSpace(fullString))
            {
                return string.Empty;
            }
            // Only a prefix is hashed; for example, a 2500-character string is reduced to its
            // first 1000 characters before SHA-256 is computed.
            if (fullString.Length > 1000) // Allow max 1000 characters, to avoid memory related issues.
            {
                // Hash calculation can and should happen on the quote minus the message text substring.
                // Since most emailapp will prepend the quote with some text,
                // then only consistent quote in the email body will align and thus the result hash will be the same.
                // Benefit: the unique conversation hash will be preserved between replies!
                fullString = fullString.Substring(0, 1000);
            }
            return _generalUtilsFacade.CalculateSHA256Hash(fullString);
        }

        /// <summary>
        /// With a linked conversation the email goes to the conversation's owner update; otherwise
        /// an account is looked up only when the current one does not already match the email.
        /// </summary>
        public void SetEmailAddress(EmailAddress email)
        {
            var conversation = Conversation;
            if (conversation != null)
            {
                conversation.UpdateOwner(email);
            }
            else if (!(Account?.ForEmailAddress(email) ?? false))
            {
                // The account manager may return an account of another type or none, and then
                // _account becomes null and no handler is attached.
                _account = MelvimexCore.Get<IAccountManager>().GetAccount(email) as IMelvimexAccount;
                if (_account != null)
                {
                    // Lets Account_PropertyChanged retry loading the conversation once the account
                    // changes, for example after a login.
                    _account.PropertyChanged += Account_PropertyChanged;
                }
                // Raised even when the lookup found no account, so listeners re-read Account in
                // both cases.
                OnPropertyChanged(EPropertyChanged.Account);
            }
        }

        public void SetMessageInfo(EmailAddress email, string conversationId, long messageIndex, string guestMessageShareToken = null, bool loadFullMessage = true, bool isActionNotificationEmail = false)
        {
            // A blank conversation id leaves every field unchanged and only logs the skip.
            if (string.IsNullOrWhiteSpace(conversationId))
            {
                MelvimexCore.Get<ILogger>().LogMessage("ConversationId was null or whitespace. Not setting message info.", ELogLevel.Information);
                return;
            }

            // MessageIndex is set before the conversation is linked, so anything that reacts to
            // the link already sees the right index.
            MessageIndex = messageIndex;
            Conversation = _melvimexMain.GetOrCreateIncomingConversation(conversationId, email);
            IsMelvimexMessage = true;
            MelvimexCore.Get<ILogger>().LogMessage($"IsMelvimexMessage set to true for {email.Canonical}", ELogLevel.Information);
            // The token and flags must be stored before the background update starts, because
            // UpdateConversation reads the token.
            _guestMessageShareToken = guestMessageShareToken;
            IsActionNotificationEmail = isActionNotificationEmail;
            // Returns at once; the conversation is loaded in the background, so AllDataReceived
            // may still be false when this call returns.
            RunAndForget(() => UpdateConversation(loadFullMessage));
        }

        /// <summary>
        /// Gets a string consisting of the message info. This method will remove any character that is not printable from the message info.
        /// </summary>
        public string GetMessageInfo(
            long messageIndex, bool includeConversationSubject = true, bool includeMessageIndex = true,
            bool includeMessageDate = true, bool includeMessageSenderInfo = true, string delimiter = " - ", int maxOfTotalString = 200)
        {
            // Parts are added in a fixed order: date, message index, sender, subject; with
            // everything found the result reads like "<date> - Message 7 - From <sender> -
            // <subject>".
            StringBuilder messageInfo = new StringBuilder();
            try
            {
                ConversationMessageResponse message = null;
                // The message is only looked up once all conversation data is in; before that, the
                // date and sender parts are left out.
                if ((Conversation?.AllDataReceived).GetValueOrDefault(false))
                {
                    message = Conversation?.Messages?.FirstOrDefault(m => m.Id == messageIndex);
                }
                if (includeMessageDate && message != null)
                {
                    // The hyphenated date format has no characters that the file-name cleanup
                    // below would replace.
                    messageInfo.Append(message.Created.ToString("yyyy-MM-dd-HH-mm-ss"));
                }
                // Each later part starts with the delimiter, so when the date is missing the text
                // begins with the delimiter.
                if (includeMessageIndex)
                {
                    messageInfo.Append(delimiter);
                    string messageText = ResourceProvider.GetString("melvimexMessage_Text");
                    messageInfo.Append(string.Format("{0} {1}", messageText, messageIndex));
                }
                if (includeMessageSenderInfo && message != null)
                {
                    messageInfo.Append(delimiter);
                    string fromText = ResourceProvider.GetString("melvimexMessageBodyConversationFrom_Text");
                    messageInfo.Append(fromText + " " + message.Sender.ToLower());
                }
                if (includeConversationSubject && Conversation?.Subject is string conversationSubject)
                {
                    messageInfo.Append(delimiter);
                    messageInfo.Append(conversationSubject);
                }
            }
            catch (Exception ex)
            {
                // Parts built before the failure are kept and still cleaned and capped below.
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Critical, Conversation.Account, false);
            }
            string result = messageInfo.ToString();
            // Every character that the platform forbids in file names is replaced with an
            // underscore before the text is capped.
            string cleanedString = RemoveNonPrintableCharacters(result);
            // Caps the cleaned text; with the default limit, a 250-character result keeps its
            // first 200 characters and shorter ones stay whole.
            var cappedString = cleanedString.Substring(0, Math.Min(cleanedString.Length, maxOfTotalString));
            return cappedString;
        }

        private string RemoveNonPrintableCharacters(string input, string replacement = "_")
        {
            // The set of characters comes from Path.GetInvalidFileNameChars, so it depends on the
            // platform, and each one is replaced wherever it occurs.
            var invalids = new string(Path.GetInvalidFileNameChars());
            foreach (var c in invalids)
            {
                input = input.Replace(c.ToString(), replacement);
            }
            return input;
        }

        /// <summary>
        /// Any property change on the fallback account triggers this; a reload starts only when a
        /// conversation exists, its metadata is still missing and the account is logged in.
        /// </summary>
        private void Account_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When no conversation is linked the comparison yields false, so nothing happens.
            if (Conversation?.MetaDataReceived == false)
            {
                if (Account?.IsLoggedIn == true)
                {
                    // Reuses the earlier choice between full and partial loading, which
                    // UpdateConversation stored as NotLoadFullMessage.
                    RunAndForget(() => UpdateConversation(!Conversation.NotLoadFullMessage));
                }
            }
        }

        /// <summary>
        /// Builds an HTML list headed by the file count and a singular or plural word; null or
        /// empty input gives an empty string.
        /// </summary>
        private string GetAttachmentsText(ICollection<FileInResponse> files)
        {
            string attachments = string.Empty;
            if (files != null && files.Count > 0)
            {
                string singularOrPlural = files.Count == 1 ? ResourceProvider.GetString("melvimexAttachmentWordSingular") : ResourceProvider.GetString("melvimexAttachmentWordPlural");
                attachments += files.Count.ToString() + " " + singularOrPlural + ":";
                attachments += "<ul style='margin-top:0;'>";
                foreach (FileInResponse attachment in files)
                {
                    // Sizes are divided by 1000 twice and rounded to two decimals, so 2,500,000
                    // becomes 2500 and then 2.5 and is shown as "2.5 mb".
                    var mbDouble = attachment.Size / 1000.00;
                    attachments += " <li>";
                    attachments += WebUtility.HtmlEncode(attachment.Name) + " (" + Math.Round(mbDouble / 1000.00, 2).ToString() + " mb)";
                    attachments += " </li>";
                }
                attachments += "</ul>";
            }
            return attachments;
        }

        /// <summary>
        /// Both parts are HTML-encoded; a blank name gives the encoded email alone, otherwise "name
        /// &lt;email&gt;" with entity-encoded angle brackets.
        /// </summary>
        private static string FormatParticipantHtml(string fullName, string email)
        {
            string encodedEmail = WebUtility.HtmlEncode(email);
            return string.IsNullOrWhiteSpace(fullName) ? encodedEmail : WebUtility.HtmlEncode(fullName) + " &lt;" + encodedEmail + "&gt;";
        }

        /// <summary>
        /// Null or empty bodies are returned as they are; content types other than plain text or
        /// HTML add no body text, though the attachment list can still be appended.
        /// </summary>
        private string GetHTMLBody(string body, string contentType, bool addAttachmentInfo, ICollection<FileInResponse> files)
        {
            if (string.IsNullOrEmpty(body))
            {
                return body;
            }

            var builder = new StringBuilder();

            if (IsPlainText(contentType))
            {
                body = FormatPlainTextBody(body);
                AppendPlainTextBody(builder, body);
            }
            else if (IsHtml(contentType))
            {
                body = FormatHtmlBody(body);
                builder.Append(body);
            }

            if (addAttachmentInfo && files != null && files.Any())
            {
                builder.Append(GetAttachmentsText(files));
            }
            return builder.ToString();
        }

        private static bool IsPlainText(string contentType)
        {
            // Requires an exact match apart from case, so a value that carries parameters such as
            // a charset matches neither type.
            return string.Equals(contentType, "text/plain", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsHtml(string contentType)
        {
            return string.Equals(contentType, "text/html", StringComparison.OrdinalIgnoreCase);
        }

        private static string FormatPlainTextBody(string body)
        {
            // Encoding runs first so the inserted line-break tags are not escaped; CRLF is
            // replaced before the single characters, so one Windows line break becomes one tag
            // rather than two.
            return WebUtility
                .HtmlEncode(body)
                .Replace("\r\n", "<br>")
                .Replace("\n", "<br>")
                .Replace("\r", "<br>");
        }

        private static void AppendPlainTextBody(StringBuilder builder, string body)
        {
            // Wraps the whole plain-text body in a single paragraph; line breaks are already
            // turned into tags.
            builder.Append("<p>").Append(body).Append("</p>");
        }

        private static string FormatHtmlBody(string body)
        {
            body = RemoveMargin(body);
            body = AddEmptyCharacterToEmptyParagraphs(body);
            return body;
        }

        /// <summary>
        /// Inserts a style that zeroes paragraph margins right after each opening head tag,
        /// attributes kept via the captured group; a body without a head tag is returned unchanged.
        /// </summary>
        private static string RemoveMargin(string body)
        {
            return Regex.Replace(body, @"(<head.*?>)", "$1<style>P { margin: 0; }</style>", RegexOptions.IgnoreCase);
        }

        private static string AddEmptyCharacterToEmptyParagraphs(string html)
        {
            // Gives paragraphs that are empty or hold only whitespace, line breaks included, a
            // non-breaking space so they keep their height; paragraphs that have attributes are
            // not matched.
            return Regex.Replace(html, @"<p>\s*</p>", "<p>&nbsp;</p>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        }

        private async Task UpdateConversation(bool loadFullMessage)
        {
            // Loading needs a conversation and either an account or a guest share token; otherwise
            // it quietly does nothing.
            if (Conversation is null || Account is null && string.IsNullOrWhiteSpace(_guestMessageShareToken))
            {
                return;
            }

            // Stored on the shared conversation so that later retries from Account_PropertyChanged
            // load the same amount of data.
            Conversation.NotLoadFullMessage = !loadFullMessage;

            // Runs the asynchronous retrieval synchronously inside the retry policy, which handles
            // its bool result and retries up to the limit above; this call runs through
            // RunAndForget.
            MelvimexCore.Get<IRetryManager>().GetPolicyForResultHandling<bool>(RetrieveConversationMaxRetries).Execute(()
                => Conversation.RetrieveConversationAsync(_guestMessageShareToken, this).GetAwaiter().GetResult());
        }


        private string GetHtmlMessageHeader()
        {
            // The CSS uses square brackets so the interpolated verbatim string needs no escaped
            // braces; the Replace afterwards turns every bracket into a brace, including any in
            // the interpolated values.
            return @$"<html>
                    <head></head>
                    <style>
                        body [
                            color: {Resources.FromRgbToHex(Resources.TextDefaultColor)};
                            font-size: 14px;
                            line-height: 1.5;
                            font-family: {Resources.MelvimexHTMLFontFamily};
                        ]

                        a [
                            color: {Resources.FromRgbToHex(Resources.TextDefaultColor)};
                            text-decoration-line: underline;
                        ]

                        .conversation-subject [
                            margin: 0;
                            font-size: 18px;
                            margin: 0px 0 8px 0;
                        ]

                        .conversation-info [
                            margin: 0;
                            color: {Resources.FromRgbToHex(Resources.DarkGray)};
                        ]

                        .message-divider [
                            color: {Resources.FromRgbToHex(Resources.DarkGray)};
                            margin: 0px 0 8px 0;
                        ]

                        .message-info [
                            color: {Resources.FromRgbToHex(Resources.DarkGray)};
                            font-size: 12px;
                            margin: 8px 0;
                        ]

                        .melvimex-disclaimer [
                            color: {Resources.FromRgbToHex(Resources.DarkGray)};
                            font-size: 12px;
                            margin: 0;
                        ]

                        .pre-disclaimer [
                            color: {Resources.FromRgbToHex(Resources.DarkGray)};
                            margin: 0px 0 0px 0;
                        ]

                        .melvimex-quote [
                            border-left:solid 2px {Resources.FromRgbToHex(Resources.MelvimexOrange)};margin: 0;padding: 0 0 0 16px;
                        ]

                    </style>

                    <body>"
                .Replace("[", "{").Replace("]", "}");
        }

        /// <summary>
        /// Delegates to the wrapper using this conversation's id, so it needs a linked
        /// conversation.
        /// </summary>
        public string GetMelvimexMessageFooterHtml()
        {
            return MelvimexIncomingConversationWrapper.GetMelvimexMessageFooterHtml(Conversation.ConversationId);
        }
    }
}
