using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.WPF.Wrappers;

/// <summary>
/// This message wrapper is only for use when forwarding, because displaying the message as a forward isn't nearly as easy as it should.
/// </summary>
internal class ForwardMessageWrapper : MessageWrapper
{
    /// <summary>
    /// Gets or sets a value indicating whether the MessageWrapper is used to display a forwarded message.
    /// </summary>
    private bool _isForward;
    public bool IsForward
    {
        get => _isForward;
        set
        {
            // No change notification is raised here. Only the visibility of quotes is updated, and
            // only when quoted messages exist.
            _isForward = value;

            if (QuoteInformation.HasQuote)
            {
                if (QuoteInformation.QuotedMessages?.Count > 0)
                {
                    UpdateVisibilityOfQuote();
                }
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether this message is included in the forward.
    /// </summary>
    private bool _isIncludedInForward;
    public bool IsIncludedInForward
    {
        get => _isIncludedInForward;
        set
        {
            if (_isIncludedInForward != value)
            {
                _isIncludedInForward = value;
                OnPropertyChanged(nameof(IsIncludedInForward));
                UpdateMessageIds();
            }
        }
    }

    /// <summary>
    /// Gets or sets the conversation related to this MessageWrapper.
    /// </summary>
    public IMelvimexMessageConversation ZivMessageConversation { get; set; }

    public ForwardMessageWrapper(Dispatcher dispatcher, ConversationMessageResponse message, IMelvimexIncomingMessage zivIncMessage, IMelvimexMessageOutlookEmail zivMessage)
        : base(dispatcher, message, zivIncMessage)
    {
        ZivMessageConversation = zivMessage.Conversation;
        // The conversation's QuotedMessageIds is the shared source of truth for which messages go
        // into the forward.
        ZivMessageConversation.PropertyChanged += MessageConversation_PropertyChanged;
        SetupWhetherIncludedInForward();
    }

    private void MessageConversation_PropertyChanged(object sender, Common.Model.PropertyChangedEventArgs e)
    {
        // Re-sync only on a real mismatch. Without this, writing back in UpdateMessageIds would
        // bounce between this handler and the setter.
        if (e.ChangedProperty == Common.Model.EPropertyChanged.MelvimexMessageConversation_QuotedMessageIds &&
            ZivMessageConversation.QuotedMessageIds.Contains(Message.Id) != IsIncludedInForward)
        {
            SetupWhetherIncludedInForward();
        }
    }

    private void SetupWhetherIncludedInForward()
    {
        // During construction a true value also triggers UpdateMessageIds, which reassigns the
        // list with the same content.
        IsIncludedInForward = ZivMessageConversation.QuotedMessageIds.Contains(Message.Id);
    }

    private void UpdateMessageIds()
    {
        // A copy is built and assigned as a new list so the conversation setter sees the change.
        // Duplicates are never added and an absent id is never removed.
        var ids = new List<long>(ZivMessageConversation.QuotedMessageIds);
        if (IsIncludedInForward && !ids.Contains(Message.Id))
        {
            ids.Add(Message.Id);
        }
        else if (!IsIncludedInForward && ids.Contains(Message.Id))
        {
            ids.Remove(Message.Id);
        }

        ZivMessageConversation.QuotedMessageIds = ids;
    }

    private void UpdateVisibilityOfQuote()
    {
        // The first quoted message's BCC flag decides for all of them. Outside of forwarding, the
        // text is never shown in place of the draft.
        if (!IsForward || QuoteInformation.QuotedMessages[0].IsBCCMessage)
        {
            foreach (var item in QuoteInformation.QuotedMessages)
            {
                item.ShowTextInsteadOfDraft = false;
            }
        }
        else
        {
            foreach (var item in QuoteInformation.QuotedMessages)
            {
                item.ShowTextInsteadOfDraft = true;
            }
        }
    }
}
