using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Localization.Provider;

#nullable enable
namespace Melvimex.Internal.WPF.Wrappers;

/// <summary>
/// For View and Model purposes involving quoted messages, whether that be from the current selected message or anywhere within the conversation.
/// Data is extracted from the QuoteInformation and recreated.
/// </summary>
public class MelvimexQuotedMessageWrapper(Dispatcher dispatcher, MessageWrapper messageWrapper) : NotifyImpl(dispatcher)
{ 
    /// <summary>
    /// How many characters are allowed, at the start, of the length of all recipients inside OrignalRecipientsNotSender.
    /// </summary>
    private const int MAX_CHARS_TO_DISPLAY_START = 84;
    /// <summary>
    /// How many recipients inside OrignalRecipientsNotSender are displayed, maximum.
    /// </summary>
    private const int MAX_RECIPIENTS_TO_DISPLAY_START = 3;

    private bool _displayThisQuote = true;
    private string? _quoteBody;

    public List<Participant> OriginalParticipantsFull { get; set; } = new();

    /// <summary>
    /// Used for ApplyQuote event in messages, whether this quote should be displayed.
    /// </summary>
    public bool DisplayThisQuote
    {
        get => _displayThisQuote;
        set
        {
            _displayThisQuote = value;
            // Notifies on every set, even when the value is unchanged.
            OnPropertyChanged(nameof(DisplayThisQuote));
        }
    }
    /// <summary>
    /// Whether this is the current users BCC message
    /// </summary>
    public bool IsBCCMessage { get; set; }
    /// <summary>
    /// eg. If a quote is from the user itself, show a different icon.
    /// </summary>
    public bool IsSenderOfQuote { get; set; }
    public string MessageRevokedByOtherBannerText
    {
        get
        {
            var senderName = string.Empty;
            if (QuoteSender?.Item != null)
            {
                // HasFullName decides which field is used. Without a full name, the email is
                // shown.
                senderName = QuoteSender.HasFullName ? QuoteSender.Item.FullName! : QuoteSender.Item.Email; //MIP020
            }
            return FormatExpirationMessages("melvimexMessageRevokedByAuthor_Text", senderName);
        }
    }
    /// <summary>
    /// Number of recipients to display inside of UI. As an UI element.
    /// </summary>
    public int NoRecipientsToDisplay { get; private set; }
    /// <summary>
    /// Only the number needed, append a styled ++ to this number.
    /// </summary>
    public string NumberOfExtraRecipients
    {
        get
        {
            if (OriginalRecipientsNotSender == null)
            {
                return string.Empty;
            }
            // Before RecipientsToDisplay is first read, NoRecipientsToDisplay is 0, so this
            // reports the full recipient count.
            return (OriginalRecipientsNotSender.Count - NoRecipientsToDisplay).ToString();
        }
    }
    /// <summary>
    /// All to recipients from the original mail, formatted for UI.
    /// </summary>
    public List<string>? OriginalRecipientsNotSender
    {
        get
        {
            // Returns null rather than an empty list, so callers can tell "no participants" apart
            // from "only the sender".
            if (OriginalParticipantsFull.Count <= 0)
            {
                return null;
            }
            // Contains is a substring test, so any participant whose address contains the sender's
            // address is also excluded. QuoteSender and its Item must be set whenever
            // OriginalParticipantsFull is non-empty, or this throws.
            return OriginalParticipantsFull
                .Where(p => !p.Email.Contains(QuoteSender!.Item!.Email))       //MIP020
                .Select(orf => orf.FullName ?? orf.Email).ToList();            //MIP020
        }
    }
    public MessageWrapper ParentMessageWrapper { get; } = messageWrapper;
    /// <summary>
    /// An UI element when there is no body, it's only attachments. Allows the user to quickly see what attachments were used.
    /// </summary>
    public string? QuoteAttachmentText { get; set; }
    public string? QuoteBody
    {
        get => _quoteBody;
        set
        {
            _quoteBody = value;
            // Every assignment builds a new ScrollableWrapper from the body. Neither property
            // raises a change notification here.
            ScrollableWrapper = new ScrollableWrapper(_dispatcher, _quoteBody!);
        }
    }
    /// <summary>
    /// Determines if <see cref="QuoteDownloadAll"/> should be greyed out or not.
    /// Can be triggered also if individual quotes were downloaded first, and all quotes saved afterwards.
    /// </summary>
    public bool QuoteCanDownloadAll { get; set; } = false;
    /// <summary>
    /// 'text' or 'html'
    /// </summary>
    public string? QuoteContentType { get; set; }
    public DateTime QuoteCreated { get; set; }
    /// <summary>
    /// Download all attachments from a quote.
    /// Circumvents the issue of containing a weird mismatch with (inner) messages inside a quote which might be improper.
    /// </summary>
    public bool QuoteDownloadingAll { get; set; } = false;
    public ObservableCollection<MelvimexIncomingFileWrapper> QuoteFiles { get; set; } = new();
    public long QuoteID { get; set; }
    public bool QuoteIsRevoked { get; set; } = false;
    public bool QuoteIsSentByDelegate { get; set; }
    public ParticipantWrapper? QuoteSender { get; set; }
    public string? QuoteSentByDelegateName { get; set; }
    /// <summary>
    /// All to recipients from the original mail with at least one sender, for UI purposes.
    /// </summary>
    public IEnumerable<string> RecipientsToDisplay
    {
        get
        {
            if (OriginalRecipientsNotSender != null)
            {
                // NoRecipientsToDisplay is only set from here or from DisplayAllRecipients. Once
                // it equals the full count, it is not reduced again, so "show all" survives later
                // reads.
                if (NoRecipientsToDisplay != OriginalRecipientsNotSender.Count) //avoid recalc
                {
                    SetNoRecipientsToDisplayBasedOnChars();
                }

                return OriginalRecipientsNotSender?.Take(NoRecipientsToDisplay) ?? [];
            }

            return new List<string>();
        }
    }
    public ScrollableWrapper? ScrollableWrapper { get; set; }
    /// <summary>
    /// A null list compares as false here, so this is true only when participants exist and all of
    /// them were removed as the sender.
    /// </summary>
    public bool SenderIsOnlyToRecipient  => OriginalRecipientsNotSender?.Count == 0;
    public Visibility ShowPlusAndNumber
    {
        get
        {
            if (OriginalRecipientsNotSender == null)
            {
                return Visibility.Collapsed;
            }
            // Uses the same difference as NumberOfExtraRecipients, so "+N" is shown only when some
            // recipients are hidden.
            var diff = OriginalRecipientsNotSender.Count - NoRecipientsToDisplay;
            if (diff <= 0)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }
    }
    public bool ShowQuoteFiles
    {
        get
        {
            // Files are shown only if there is at least one, the quote is not revoked, and the
            // draft is not replaced by text.
            return !QuoteFiles.Any() ? false : !QuoteIsRevoked && !ShowTextInsteadOfDraft;
        }
    }
    /// <summary>
    /// Display text instead of the (editable) draft message.
    /// </summary>
    public bool ShowTextInsteadOfDraft { get; set; }
    /// <summary>
    /// The dots are hidden only for a BCC quote that has no body.
    /// </summary>
    public bool ShowThreeDotsOfParent => !IsBCCMessage || QuoteBody != null;
    public bool ShowToRecipientsInQuote
    {
        get
        {
            return !SenderIsOnlyToRecipient && !QuoteIsRevoked;
        }
    }
    public void DisplayAllRecipients()
    {
        // Setting the count to the full total makes the difference 0, which collapses the "+N"
        // indicator.
        NoRecipientsToDisplay = OriginalRecipientsNotSender?.Count ?? 0;
        OnPropertyChanged(nameof(ShowPlusAndNumber));
        OnPropertyChanged(nameof(RecipientsToDisplay));
    }
    /// <summary>
    /// Get from another thread, a quoted message from a specific conversation.
    /// Prevents the current conversation from being booted early in case you need to retrieve the original reply in a quoted message.
    /// </summary>
    /// <returns>Full conversation of the conversation id.</returns>
    public async Task<IMelvimexIncomingConversation> GetSpecificConversation()
    {
        // The quote is hidden before the await and stays hidden even if the fetch throws.
        DisplayThisQuote = false;
        // The conversation id comes from the parent message's quote information, not from QuoteID.
        var conversation = await ParentMessageWrapper.ZivMessage.Account.GetConversation(ParentMessageWrapper.QuoteInformation.QuoteConversationId);
        return conversation;
    }
    /// <summary>
    /// Quickly downloads all files inside QuoteFiles. Use for flexibility. Might be slow for larger files.
    /// </summary>
    public void QuoteDownloadAll()
    {
        // Snapshot of the collection, so the download works on a fixed list even if QuoteFiles
        // changes meanwhile.
        var files = QuoteFiles.ToList();
        CallWrapper.WrapCall(() => MessageWrapperAttachments.DownloadAttachmentsImpl(b => QuoteCanDownloadAll = b, b => QuoteDownloadingAll = b, files));
    }
    private string FormatExpirationMessages(string messageToFormatResourceKey, string sender)
    {
        // Every "{{sender}}" in the resource string is replaced. The sender is empty when
        // QuoteSender or its Item is null.
        return ResourceProvider.GetString(messageToFormatResourceKey).Replace("{{sender}}", sender)!;
    }
    private void SetNoRecipientsToDisplayBasedOnChars()
    {
        if (OriginalRecipientsNotSender == null)
        {
            NoRecipientsToDisplay = 0;
            return;
        }
        var charLength = 0;
        var recipientsToShow = 0;
        foreach (var recipient in OriginalRecipientsNotSender)
        {
            // Each name counts its length plus 2 for ", ". Names of 40 and 50 chars give 42, then
            // 94 > 84, so only the first is shown. Three 20-char names give 22, 44 and 66, so all
            // three fit.
            charLength += recipient.Length + 2; //take into account comma and space
            if (charLength > MAX_CHARS_TO_DISPLAY_START)
            {
                break;
            }
            recipientsToShow++;
        }
        // Caps the count at 3 even when more names would fit in 84 chars.
        NoRecipientsToDisplay = recipientsToShow < MAX_RECIPIENTS_TO_DISPLAY_START ? recipientsToShow : MAX_RECIPIENTS_TO_DISPLAY_START;
    }
}
