/*
 * Builds the quoting view state for one message: its BCC flags, whether its quotes are shown, and
 * one wrapper for each quoted message holding the sender, delegate, body, creation time and
 * attachments. The constructor reads the message once. Only when a quote exists does it store the
 * quoted conversation id and fill QuotedMessages through GetQuotedMessages. Attachment wrappers
 * forward their file-info events to the parent MessageWrapper, so quoted files use its handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Melvimex.Accounts;
using Melvimex.Common.Extensions;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Localization.Provider;
using Dispatcher = System.Windows.Threading.Dispatcher;

namespace Melvimex.Internal.WPF.Wrappers;

/// <summary>
/// Extensions of <see cref="MessageWrapper"/>, handling quoting related logic.
/// </summary>
public class MessageWrapperQuoteInformation : NotifyImpl
{
    #region 1) Declarations ------------------------------------------------------------
    #region 1b) Public -----------------------------------------------------------------
    public bool BCCIsSentByThisAccount { get; }

    public bool HasQuote => Wrapper.Message.Quote != null;

    public bool MessageIsBCC { get; }

    public ObservableCollection<MelvimexQuotedMessageWrapper> QuotedMessages { get; set; } = [];

    public string QuoteConversationId { get; }

    /// <summary>
    /// True when the message is not revoked, or when the current user revoked it and it is not
    /// deleted; a message revoked by someone else hides its quotes.
    /// </summary>
    public bool ShowQuotes =>
        (!Wrapper.RevokeDeleteStatus.IsDeleted && Wrapper.RevokeDeleteStatus.IsRevokedByMe) || !Wrapper.RevokeDeleteStatus.IsRevoked;

    public bool ShowThreeDots
    {
        get
        {
            // With exactly one quoted message, the answer comes from that message's
            // ShowThreeDotsOfParent. No quote, or zero or several quoted messages, all give true.
            if (HasQuote)
            {
                if (QuotedMessages?.Count == 1)
                {
                    return QuotedMessages[0].ShowThreeDotsOfParent;
                }
            }

            return true;
        }
    }

    public MessageWrapper Wrapper { get; }
    #endregion
    #endregion

    #region 2) Constructors ------------------------------------------------------------
    public MessageWrapperQuoteInformation(Dispatcher dispatcher, MessageWrapper messageWrapper) : base(dispatcher)
    {
        Wrapper = messageWrapper;
        MessageIsBCC = Wrapper.Message.Bcc;
        // True only for a BCC message whose sender address belongs to this account.
        BCCIsSentByThisAccount = Wrapper.Message.Bcc && Wrapper.ZivMessage.Account.ForEmailAddress(Wrapper.Message.Sender);

        if (HasQuote)
        {
            QuoteConversationId = Wrapper.Message.Quote.Conversation.Id;
            GetQuotedMessages(_dispatcher);
        }
    }
    #endregion

    #region 6) Functions ---------------------------------------------------------------
    private void GetQuotedMessages(Dispatcher dispatcher)
    {
        // The list is filled locally and assigned in one step at the end, so QuotedMessages never
        // exposes a partly built list.
        ObservableCollection<MelvimexQuotedMessageWrapper> quotedMessages = [];

        // The order of the quoted messages follows the account's ReverseMessageOrdering setting
        // through ConditionalReverse.
        foreach (QuotedConversationMessage quotedMessage in Wrapper.Message.Quote.Messages.ConditionalReverse(Wrapper.ZivMessage.Account.Settings.ReverseMessageOrdering.Value))
        {
            // The delegate name uses FullName and falls back to Email when the name is blank, and
            // it is empty without a delegate. QuoteIsSentByDelegate also requires Validate() to
            // succeed.
            MelvimexQuotedMessageWrapper wrapper = new(_dispatcher, Wrapper)
            {
                QuoteIsRevoked = quotedMessage.Revoked,
                QuoteSender = new ParticipantWrapper(new ConversationParticipant
                {
                    Email = quotedMessage.Participant.Email,
                    FullName = quotedMessage.Participant.FullName,
                    Picture = quotedMessage.Participant.Picture
                }, Wrapper.ZivMessage.Account, dispatcher),
                QuoteIsSentByDelegate = quotedMessage.SentByDelegate != null && quotedMessage.SentByDelegate.Validate(),
                QuoteSentByDelegateName = quotedMessage.SentByDelegate == null ? string.Empty :
                    string.IsNullOrWhiteSpace(quotedMessage.SentByDelegate.FullName) ? quotedMessage.SentByDelegate.Email : quotedMessage.SentByDelegate.FullName,
                QuoteContentType = quotedMessage.ContentType,
                QuoteBody = quotedMessage.Body,
                QuoteCreated = quotedMessage.Created.DateTime.ToLocalTime(),
                QuoteFiles = [],
                QuoteDownloadingAll = false,
                OriginalParticipantsFull = Wrapper.Message.Quote.Conversation.QuoteRecipients?.ToList(),
                IsBCCMessage = quotedMessage.Bcc,
                IsSenderOfQuote = Wrapper.ZivMessage.Account.ForEmailAddress(quotedMessage.Participant.Email) ? true : false,
                QuoteID = quotedMessage.Id
            };

            // Only conversation files whose server id appears in the quoted message's files are
            // wrapped. The second OrderBy replaces the first as the main key. Because LINQ
            // ordering is stable, the result is sorted by name, with equal names kept in server-id
            // order.
            Wrapper.ZivMessage.Conversation.Files.Where(f =>
                quotedMessage.Files.Any(g => g.Id == f.Value.IdOnServer))
                .Select(f => new MelvimexIncomingFileWrapper(f.Value, dispatcher)).ToList().OrderBy(f => f.Item.IdOnServer).OrderBy(f => f.Item.Name).Map(wrapper.QuoteFiles.Add);
            wrapper.QuoteFiles.Map(f => f.ShowFileInfoTriggered += Wrapper.MessageWrapper_ShowFileInfoTriggered);
            // Download-all is offered only for two or more files.
            wrapper.QuoteCanDownloadAll = wrapper.QuoteFiles.Count > 1;

            // Exactly one file picks the singular resource, and zero or several pick the plural;
            // for example, three files format the plural text with 3.
            wrapper.QuoteAttachmentText = wrapper.QuoteFiles.Count == 1 ? string.Format(ResourceProvider.GetString("melvimexGeneralUICountAttachment_Text"), wrapper.QuoteFiles.Count) : string.Format(ResourceProvider.GetString("melvimexGeneralUICountAttachments_Text"), wrapper.QuoteFiles.Count);

            quotedMessages.Add(wrapper);
        }

        QuotedMessages = quotedMessages;
    }
    #endregion
}
