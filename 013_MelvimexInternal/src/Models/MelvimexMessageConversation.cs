/*
 * Records how an outgoing message relates to an incoming conversation (reply, quote and forward
 * flags, quoted message ids, subject, server draft id) and turns the message state into API
 * request objects. CreateDraft builds a standalone draft, while CreateConversationDraft builds an
 * in-conversation draft that the two PostRequestParameter builders wrap with an expiry and the
 * incoming download grant. Setting QuotedMessageIds or Subject makes the owning message revalidate
 * its envelope. ApplyPreferences and FillPreferences move this state to and from saved
 * preferences; ApplyPreferences also relinks the incoming message and may block for about two
 * seconds waiting for its conversation data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Finalize;
using Melvimex.Communication.Api.Resources.Drafts.DraftByUuid;
using Melvimex.Conversations;
using Melvimex.Core.Http;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Core.Message.Provider.Contracts;
using Melvimex.Core.Time.Model;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Mail;
using Melvimex.Preferences;

using CommunicationMessages = Melvimex.Communication.Api.Models;

namespace Melvimex.Internal.Models
{
    public class MelvimexMessageConversation : MelvimexBase, IMelvimexMessageConversation
    {
        private readonly IMelvimexMessageOutlookEmail _message;
        /// <summary>
        /// Set only through IncomingMessage so that owner registration stays in step with the
        /// reference.
        /// </summary>
        private IMelvimexIncomingMessage _incomingMessage;
        private IEnumerable<long> _quotedMessageIds;
        private string _subject;

        /// <summary>
        /// Download grant of the incoming message (quoting or reply/forward).
        /// </summary>
        public string IncomingDownloadGrant
        {
            get 
            {
                // Yields an empty string, not null, when there is no incoming message or no access
                // data.
                if (_incomingMessage != null && _incomingMessage.Access != null)
                {
                    return _incomingMessage.Access.AccessGrant;
                }
                return string.Empty; 
            }
        }

        /// <summary>
        /// Returns if full message access for the incoming message (quoting or reply/forward).
        /// </summary>
        public bool IncomingFullAccess 
        {
            get 
            {
                if (_incomingMessage != null)
                {
                    return _incomingMessage.Access?.FullAccess ?? false;
                }
                return false;
            }
        }

        public string Uuid { get; }
        /// <summary>
        /// Counts the distinct union of the conversation's message ids and the quoted ids. For
        /// example, conversation ids {1,2,3} and quoted ids {3,4} give 4. If there is no incoming
        /// message, its conversation is not an IConversation, or Messages is null, the whole chain
        /// yields 0, and the quoted ids are not counted at all.
        /// </summary>
        public long TotalNumberOfMessagesInConversation =>
                        (this.IncomingMessage
                                     ?.Conversation as IConversation)
                                     ?.Messages
                                     ?.Select(x => x.Id)
                                     .Concat(this.QuotedMessageIds ?? Enumerable.Empty<long>())
                                     .Distinct()
                                     .Count() ?? 0L;

        public IMelvimexIncomingMessage IncomingMessage
        {
            get { return _incomingMessage; }
            set
            {
                // Owner bookkeeping runs only when a different instance is assigned. The previous
                // incoming message drops this message as an owner before the new one adds it.
                if (!object.ReferenceEquals(_incomingMessage, value))
                {
                    _incomingMessage?.RemoveOwner(_message);

                    _incomingMessage = value;

                    _incomingMessage?.AddOwner(_message);
                }
            }
        }

        public bool IsForwardAll { get; set; }

        public bool IsForwardAllOriginalValue { get; set; }

        public bool IsForwardSingle { get; set; }
        public bool IsForwardSingleOriginalValue { get; set; }

        public bool IsQuote { get; set; }

        public bool IsReply { get; set; }

        public bool IsReplyAllOriginalValue { get; set; }

        public bool IsReplyToSenderOriginalValue { get; set; }

        public string OnServerID { get; set; }

        public System.Collections.Generic.IEnumerable<long> QuotedMessageIds
        {
            get { return _quotedMessageIds; }
            set
            {
                // A null on either side always counts as a change. Otherwise the comparison is
                // order-sensitive: [1,2] to [1,2] does nothing, but [1,2] to [2,1] revalidates and
                // notifies.
                if (_quotedMessageIds == null || value == null || !_quotedMessageIds.SequenceEqual(value))
                {
                    this._quotedMessageIds = value;

                    // Revalidation happens before the change notification, so listeners see an
                    // envelope that has already been rechecked.
                    _message.Validation.RevalidateEnvelope();

                    OnPropertyChanged(EPropertyChanged.MelvimexMessageConversation_QuotedMessageIds);
                }
            }
        }

        public IMelvimexIncomingIdentifier ReplyId { get; set; }

        public string Subject 
        {
            get { return _subject; }
            set 
            {
                // Unlike QuotedMessageIds, a subject change revalidates the envelope but raises no
                // property-changed notification.
                if (_subject != value)
                {
                    _subject = value;

                    _message.Validation.RevalidateEnvelope();
                }
            }
        }

        public MelvimexMessageConversation(IMelvimexMessageOutlookEmail message)
        {
            // Starts as an empty list rather than null, so ToList calls in FillPreferences and
            // SetDraftQuote work before any assignment.
            _quotedMessageIds = new List<long>();
            _message = message;
        }

        public async Task CleanupEnvelopeAsync()
        {
            // There is nothing to clean up without a server draft id and an account to send the
            // request with.
            if (OnServerID != null && _message.Account != null)
            {
                var draftId = OnServerID;
                // The id is cleared before the awaited delete, so a second call made meanwhile
                // finds nothing to delete. For replies the id is only forgotten locally and no
                // delete request is sent.
                OnServerID = null;

                if (!IsReply)
                    await MelvimexCore.Get<IApiService>().Request(x => x.Drafts.DraftByUuid.Delete(draftId), _message.Account);
            }
        }

        /// <summary>
        /// Creates a standard draft to be converted to a conversation later.
        /// </summary>
        public DraftRequest CreateDraft(bool useBodyTextForValidation = false)
        {
            // Builds a standalone draft; the flag only takes effect when ShouldUseValidationBody
            // allows it.
            useBodyTextForValidation = ShouldUseValidationBody(useBodyTextForValidation);

            var returnObject = new DraftRequest
            {
                CreatorType = EDraftCreatorType.U,
                DraftCorrelationId = _message.MelvimexMessageId.MessageId.ToString("D")
            };
            // A null body is sent as an empty string.
            returnObject.Body = (useBodyTextForValidation ? _message.Bodies.BodyTextForValidation : _message.Bodies.BodyText) ?? String.Empty;
            returnObject.Files = SetDraftFiles();
            returnObject.ContentType = _message.Bodies.ContentType;
            returnObject.Quote = SetDraftQuote();
            returnObject.Recipients = SetDraftRecipients();
            returnObject.Subject = Subject;
            returnObject.ScheduledExpiration = SetDraftExpiration();
            returnObject.EmailProperties = new EmailProperties 
            { 
                EmailSensitivityLabel = _message.MSIPLabel.Value 
            };
            // Attached document ids come from the provider keyed by the message id; this stays
            // null when the provider returns null.
            returnObject.DocumentIds = _message.MelvimexMessageId != null ? MelvimexCore.Get<IMelvimexNestDocumentsProvider>().ByMelvimexMessageId(_message.MelvimexMessageId.MessageId)?.ToList() : null;
            return returnObject;
        }

        /// <summary>
        /// Unlike CreateDraft, this sets no subject, quote or correlation id, and it leaves the
        /// expiry for the wrapping request builders to fill in.
        /// </summary>
        public ConversationDraftRequest CreateConversationDraft(bool useBodyTextForValidation = false)
        {
            useBodyTextForValidation = ShouldUseValidationBody(useBodyTextForValidation);

            var returnObject = new ConversationDraftRequest
            {
                CreatorType = EDraftCreatorType.U
            };
            returnObject.Body = (useBodyTextForValidation ? _message.Bodies.BodyTextForValidation : _message.Bodies.BodyText) ?? String.Empty;
            returnObject.Files = _message.MessageFiles.ServerIds.ToList();
            returnObject.ContentType = _message.Bodies.ContentType;
            returnObject.ScheduledExpiration = null; // We never set the expiration an intermediate conversation. 
            returnObject.Recipients = SetDraftRecipients();
            return returnObject;
        }

        /// <summary>
        /// Creates a PostRequestParameter to be used in the /conversation/{uuid}/draft/finalize/ resource.
        /// </summary>
        /// <returns>PostRequestParameter</returns>
        public PostRequestParameter CreatePostRequestParameter()
        {
            // The draft comes from the message's Conversation. An expiry is added only when one is
            // set, set correctly, and has an expiration method.
            var returnObject = new PostRequestParameter { Draft = _message.Conversation.CreateConversationDraft() };
            if (this._message.Expiration?.ExpirationSet == true
                && this._message.Expiration.ExpirationSetCorrectly)
            {
                if (this._message.Expiration.ExpirationMethod is { } messageExpiry)
                {
                    returnObject.Draft.ScheduledExpiration = new ScheduledExpirationRequest
                    {
                        Action = DateTimeOffsetHelper.ToAPIEnum(messageExpiry),
                        ExpiresAt = this.CreateDateOffset(this._message.Expiration.TimeValue, this._message.Expiration.TimeConstruct.Value).Value
                    };
                }
            }
            // This is an empty string when there is no incoming message or it has no access data.
            returnObject.DownloadGrantToken = _message.Conversation.IncomingDownloadGrant;
            return returnObject;
        }

        public Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Metadata.PostRequestParameter CreateMetadataPostRequestParameter()
        {
            // Besides the draft, this lists every file on the server. SmtpOverridden is true for
            // files that were not attached via Melvimex.
            var returnObject = new Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Metadata.PostRequestParameter
            {
                Draft = _message.Conversation.CreateConversationDraft(),
                FilesInfo = _message.MessageFiles.FilesOnServer.Select
                                                                (f => new CommunicationMessages.CommonFileInfo
                                                                                              {
                                                                                                  FileId = f.OnServerID,
                                                                                                  SmtpOverridden = !f.IsAttachedViaMelvimex,
                                                                                              }).ToList()
            };

            if (this._message.Expiration?.ExpirationSet == true
                && this._message.Expiration.ExpirationSetCorrectly)
            {
                if (this._message.Expiration.ExpirationMethod is { } messageExpiry)
                {
                    returnObject.Draft.ScheduledExpiration = new ScheduledExpirationRequest
                    {
                        Action = DateTimeOffsetHelper.ToAPIEnum(messageExpiry),
                        ExpiresAt = this.CreateDateOffset(this._message.Expiration.TimeValue, this._message.Expiration.TimeConstruct.Value).Value
                    };
                }
            }
            returnObject.DownloadGrantToken = _message.Conversation.IncomingDownloadGrant;
            return returnObject;
        }

        /// <summary>
        /// Removes or adds all messages as an quote option.
        /// </summary>
        public void SetForwardAllOnOrOff(bool setOn)
        {
            // Turning it on selects the ids of all non-revoked messages, and that path needs an
            // incoming message with a conversation. Turning it off assigns an empty list. Both
            // paths go through the setter, so the envelope is revalidated whenever the list
            // changes.
            this.QuotedMessageIds = setOn ? _incomingMessage.Conversation.Messages.Where(m => m.Revoked == false).Select(m => m.Id).ToList() 
                                               : new List<long>();
        }

        /// <summary>
        /// Updates the conversation model using the information saved in the preferences.
        /// </summary>
        /// <param name="preferences">The preferences to fill the model with.</param>
        ///<returns>true on success; otherwise false.</returns>
        bool IMelvimexMessageConversation.ApplyPreferences(MelvimexConversationModulePreferences preferences)
        {
            this.IsQuote = preferences.IsQuote;
            this.IsForwardAll = preferences.IsForwardAll;
            this.IsForwardSingle = preferences.IsForwardSingle;
            this.IsReply = preferences.IsReply;
            this.IsForwardAllOriginalValue = preferences.IsForwardAllOriginalValue;
            this.IsForwardSingleOriginalValue = preferences.IsForwardSingleOriginalValue;
            this.IsReplyAllOriginalValue = preferences.IsReplyAllOriginalValue;
            this.IsReplyToSenderOriginalValue = preferences.IsReplyToSenderOriginalValue;
            // These two setters trigger envelope revalidation while preferences are still being
            // applied.
            this.QuotedMessageIds = preferences.QuotedMessageIds;
            this.OnServerID = preferences.OnServerID;
            this.Subject = preferences.Subject;

            // Only replies and quotes need the incoming message. It is found or created from the
            // identifier stored by FillPreferences.
            if (this.IsReply || this.IsQuote)
            {
                var identitier = new MelvimexIncomingIdentifier
                {
                    ReceiveDate = preferences.IncomingIdReceiveDate,
                    EntryId = preferences.IncomingEntryId,
                    Subject = preferences.IncomingIdSubject,
                };
                if (this._melvimexMain.GetOrCreateIncomingMessage(identitier) is { } incomingMessage)
                {
                    MelvimexCore.Get<ILogger>().LogMessage("About to set message info.");
                    // Message info is set before the incoming message is assigned, and so before
                    // this message is added as its owner.
                    incomingMessage.SetMessageInfo(_message.Account.EmailAddress, this.OnServerID, preferences.IncomingMessageIndex);
                    this.IncomingMessage = incomingMessage;
                    // Failing to get full access aborts the restore with false, although the
                    // incoming message stays assigned.
                    if (!this._message.ForceFullAccess())
                    {
                        return false;
                    }
                    if (this.IsQuote)
                    {
                            // For quotes, full access is requested a second time before checking
                            // the conversation data.
                            if (!this._message.ForceFullAccess())
                            {
                                return false;
                            }
                            if (!incomingMessage.Conversation.AllDataReceived)
                            {
                                // Sleep until we're sure we have all messages, or for 2 seconds, whichever comes first.
                                var sw = new System.Diagnostics.Stopwatch();
                                sw.Start();
                                // Blocks the calling thread, checking every 500 ms until the data
                                // arrives or about 2000 ms have passed. That is roughly four
                                // sleeps, so the wait can run slightly past two seconds.
                                while (!incomingMessage.Conversation.AllDataReceived && sw.ElapsedMilliseconds < 2000)
                                {
                                    System.Threading.Thread.Sleep(500);
                                }

                                if (!incomingMessage.Conversation.AllDataReceived)
                                {
                                    return false;
                                }
                            }
                    }
                }
            }
            // Also reached when the message is neither a reply nor a quote, or when no incoming
            // message could be obtained.
            return true;
        }

        /// <summary>
        /// Copies the conversation properties from the model into the provided preferences.
        /// </summary>
        /// <param name="preferences">The preferences to fill.</param>
        void IMelvimexMessageConversation.FillPreferences(MelvimexConversationModulePreferences preferences)
        {
            // Without an incoming message the identifier fields keep whatever values the
            // preferences object already holds.
            if (this._incomingMessage != null)
            {
                preferences.IncomingIdReceiveDate = this._incomingMessage.Identifier.ReceiveDate;
                preferences.IncomingEntryId = this._incomingMessage.Identifier.EntryId;
                preferences.IncomingIdSubject = this._incomingMessage.Identifier.Subject;
                preferences.IncomingMessageIndex = this._incomingMessage.MessageIndex;
            }
            preferences.IsQuote = this.IsQuote;
            preferences.IsForwardAll = this.IsForwardAll;
            preferences.IsForwardSingle = this.IsForwardSingle;
            preferences.IsReply = this.IsReply;
            // ToList stores a separate list, so later changes to QuotedMessageIds do not alter the
            // saved preferences.
            preferences.QuotedMessageIds = this.QuotedMessageIds.ToList();
            preferences.OnServerID = this.OnServerID;
            preferences.Subject = this.Subject;
            preferences.IsForwardAllOriginalValue = this.IsForwardAllOriginalValue;
            preferences.IsForwardSingleOriginalValue = this.IsForwardSingleOriginalValue;
            preferences.IsReplyAllOriginalValue = this.IsReplyAllOriginalValue;
            preferences.IsReplyToSenderOriginalValue = this.IsReplyToSenderOriginalValue;
        }

        /// <summary>
        /// Converts a relative amount, such as a value paired with a time unit, into an absolute
        /// offset by delegating to ETimeConstructHelper.
        /// </summary>
        public DateTimeOffset? CreateDateOffset(double? timeValue, TimeConstructType? etimeConstruct) => ETimeConstructHelper.ToDateOffset(timeValue, etimeConstruct);

        /// <summary>
        /// Uses the same expiry conditions as the post request builders, but ExpiresAt stays
        /// nullable here, so a null offset is passed on instead of throwing. Returns null when no
        /// valid expiry applies.
        /// </summary>
        private ScheduledExpirationDraft SetDraftExpiration()
        {
            ScheduledExpirationDraft expiration = null;
            if (this._message.Expiration?.ExpirationSet == true
                && this._message.Expiration.ExpirationSetCorrectly)
            {
                if (this._message.Expiration.ExpirationMethod is { } messageExpiry)
                {
                    expiration = new ScheduledExpirationDraft
                    {
                        Action = DateTimeOffsetHelper.ToAPIEnum(messageExpiry),
                        ExpiresAt = this.CreateDateOffset(this._message.Expiration.TimeValue, this._message.Expiration.TimeConstruct.Value)
                    };
                }
            }
            return expiration;
        }

        /// <summary>
        /// Only set the files we know definitively that are in the current Melvimex draft message.
        /// </summary>
        private List<string> SetDraftFiles()
        {
            // Only server ids already recorded for the message's files are included.
            return _message.MessageFiles.ServerIds.ToList();
        }

        private QuoteRequest SetDraftQuote()
        {
            // ConversationId may be null if the incoming message or its conversation is missing;
            // the download grant falls back to an empty string.
            var quote = this.IsQuote
                        ? new QuoteRequest
                              {
                                  ConversationId = IncomingMessage?.Conversation?.ConversationId,
                                  MessageIds = this.QuotedMessageIds.ToList(),
                                  DownloadGrant = IncomingDownloadGrant
                              }
                        : null;
            // There were no messages in the quoted selection. So don't include the quote in the request.
            if (quote?.MessageIds is not { Count: > 0 })
            {
                quote = null;
            }
            return quote;
        }

        /// <summary>
        /// Recipients are converted through the message's own ToModel.
        /// </summary>
        private ICollection<Recipient> SetDraftRecipients() => _message.Recipients.ToModel();

        private bool ShouldUseValidationBody(bool useBodyTextForValidation)
        {
            // We only want to use validation text if we are checking message length.
            useBodyTextForValidation &= !_message.IsBeeingSent || _message.Bodies.BodyText == null;
            return useBodyTextForValidation;
        }
    }
}
