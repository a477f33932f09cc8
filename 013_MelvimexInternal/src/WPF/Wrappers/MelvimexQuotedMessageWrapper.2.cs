/*
 * Holds the display state of a message quoted inside a parent message. Callers set most of the
 * data through plain setters. The getters derive the recipient list without the sender, the
 * shortened recipient line, a "+N" indicator and the visibility flags. Reading RecipientsToDisplay
 * recomputes how many recipients are shown, and NumberOfExtraRecipients and ShowPlusAndNumber use
 * that count, so they reflect it only after RecipientsToDisplay has been read.
 * DisplayAllRecipients expands the list. GetSpecificConversation hides the quote and loads its
 * conversation through the parent message's account.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Wrappers
{
    public class MelvimexQuotedMessageWrapper : NotifyImpl
    {
        /// <summary>
        /// The recipient line may use at most 84 characters, counting 2 separator characters per
        /// name, and may show at most 3 names before "+N" appears.
        /// </summary>
        private const int MAX_CHARS_TO_DISPLAY_START = 84;
        private const int MAX_RECIPIENTS_TO_DISPLAY_START = 3;

        private bool _displayThisQuote = true;
        private string _quoteBody;

        public bool DisplayThisQuote
        {
            get
            {
                return _displayThisQuote;
            }
            set
            {
                // The notification is raised even if the value does not change.
                _displayThisQuote = value;
                OnPropertyChanged(nameof(DisplayThisQuote));
            }
        }

        public bool IsBCCMessage { get; set; }

        public bool IsSenderOfQuote { get; set; }

        public string MessageRevokedByOtherBannerText
        {
            get
            {
                // Shows the sender's full name when there is one and the email otherwise. The name
                // replaces "{{sender}}" in the localized text. With no sender, the placeholder is
                // replaced by an empty string.
                string sender = string.Empty;
                if (QuoteSender != null && QuoteSender.Item != null)
                {
                    sender = QuoteSender.HasFullName ? QuoteSender.Item.FullName : QuoteSender.Item.Email;
                }
                return FormatExpirationMessages("melvimexMessageRevokedByAuthor_Text", sender);
            }
        }

        public int NoRecipientsToDisplay { get; private set; }

        public string NumberOfExtraRecipients
        {
            get
            {
                if (OriginalRecipientsNotSender != null)
                {
                    // Returns all recipients minus those shown. For example, 5 recipients with 3
                    // shown gives "2".
                    return (OriginalRecipientsNotSender.Count - NoRecipientsToDisplay).ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public List<Participant> OriginalParticipantsFull { get; set; } = new List<Participant>();

        public List<string> OriginalRecipientsNotSender
        {
            get
            {
                if (OriginalParticipantsFull.Count > 0)
                {
                    // The list is rebuilt on every read. A participant is dropped when its email
                    // contains the sender's email as a substring, not only when the two are equal.
                    // When participants exist, QuoteSender.Item must be set. Each remaining
                    // participant is shown by full name, or by email if there is no name.
                    return OriginalParticipantsFull.Where(p => !p.Email.Contains(QuoteSender.Item.Email)).Select(orf => orf.FullName ?? orf.Email).ToList();
                }
                else
                {
                    return null;
                }
            }
        }

        public MessageWrapper ParentMessageWrapper { get; }

        public string QuoteAttachmentText { get; set; }

        public string QuoteBody
        {
            get
            {
                return _quoteBody;
            }
            set
            {
                _quoteBody = value;
                // Each new body gets a fresh ScrollableWrapper, so the wrapper always matches the
                // current text.
                ScrollableWrapper = new ScrollableWrapper(_dispatcher, _quoteBody);
            }
        }

        public bool QuoteCanDownloadAll { get; set; }

        public string QuoteContentType { get; set; }

        public System.DateTime QuoteCreated { get; set; }

        public bool QuoteDownloadingAll { get; set; }

        public ObservableCollection<MelvimexIncomingFileWrapper> QuoteFiles { get; set; }

        public long QuoteID { get; set; }

        public bool QuoteIsRevoked { get; set; }

        public bool QuoteIsSentByDelegate { get; set; }

        public ParticipantWrapper QuoteSender { get; set; }

        public string QuoteSentByDelegateName { get; set; }

        public IEnumerable<string> RecipientsToDisplay
        {
            get
            {
                if (OriginalRecipientsNotSender != null)
                {
                    // After DisplayAllRecipients the count already equals the total, and this
                    // check keeps the expanded list from being cut back down.
                    if (NoRecipientsToDisplay != OriginalRecipientsNotSender.Count)
                    {
                        // If not already all recipients to show then set the right amount
                        SetNoRecipientsToDisplayBasedOnChars();
                    }
                    return OriginalRecipientsNotSender.Take(NoRecipientsToDisplay);
                }
                else
                {
                    return new List<string>();
                }
            }
        }

        public ScrollableWrapper ScrollableWrapper { get; set; }

        public bool SenderIsOnlyToRecipient
        {
            get
            {
                // True when every participant was filtered out as the sender.
                return OriginalRecipientsNotSender.Count == 0;
            }
        }

        public Visibility ShowPlusAndNumber
        {
            get
            {
                if (OriginalRecipientsNotSender != null)
                {
                    if (OriginalRecipientsNotSender.Count - NoRecipientsToDisplay > 0)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public bool ShowQuoteFiles
        {
            get
            {
                if (QuoteFiles.Any() == false
                    || QuoteIsRevoked
                    || ShowTextInsteadOfDraft)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool ShowTextInsteadOfDraft { get; set; }

        public bool ShowThreeDotsOfParent
        {
            get
            {
                // The dots are hidden only for a BCC message that has no quoted body.
                if (IsBCCMessage && QuoteBody == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool ShowToRecipientsInQuote
        {
            get
            {
                if (!SenderIsOnlyToRecipient
                    && !QuoteIsRevoked)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public MelvimexQuotedMessageWrapper(Dispatcher dispatcher, MessageWrapper messageWrapper) : base(dispatcher)
        {
            ParentMessageWrapper = messageWrapper;
        }

        public void DisplayAllRecipients()
        {
            // Showing every recipient turns off the "+N" indicator. The next read of
            // RecipientsToDisplay then skips the recount.
            NoRecipientsToDisplay = OriginalRecipientsNotSender.Count;

            OnPropertyChanged(nameof(ShowPlusAndNumber));
            OnPropertyChanged(nameof(RecipientsToDisplay));
        }

        public async Task<IMelvimexIncomingConversation> GetSpecificConversation()
        {
            // The quote is hidden before the await, so it disappears at once while the
            // conversation loads.
            DisplayThisQuote = false;
            var blackbox = await ParentMessageWrapper.ZivMessage.Account.GetConversation(ParentMessageWrapper.QuoteInformation.QuoteConversationId);
            return blackbox;
        }

        public void QuoteDownloadAll()
        {
            // The files are copied to a separate list, so the download works on a fixed set even
            // if QuoteFiles changes later.
            var files = QuoteFiles.ToList();
            // The two setters let the download routine switch QuoteCanDownloadAll and
            // QuoteDownloadingAll while it runs.
            CallWrapper.WrapCall(() => MessageWrapperAttachments.DownloadAttachmentsImpl(b => QuoteCanDownloadAll = b, b => QuoteDownloadingAll = b, files));
        }

        private string FormatExpirationMessages(string messageToFormatResourceKey, string sender)
        {
            return ResourceProvider.GetString(messageToFormatResourceKey, true, "").Replace("{{sender}}", sender);
        }

        private void SetNoRecipientsToDisplayBasedOnChars()
        {
            if (OriginalRecipientsNotSender != null)
            {
                int index = default;
                int charCount = default;
                // Counts the names that fit within 84 characters, adding each name's length plus
                // 2. For example, three names of 30 characters give running totals of 32, 64 and
                // 96, so only 2 names fit. Five names of 10 characters all fit with a total of 60,
                // but the result is capped at 3. A first name of 83 characters gives a total of
                // 85, so no names are shown and "+N" counts them all.
                foreach (var recipient in OriginalRecipientsNotSender)
                {
                    charCount += recipient.Length + 2;
                    if (charCount > MAX_CHARS_TO_DISPLAY_START)
                    {
                        break;
                    }
                    index++;
                }

                NoRecipientsToDisplay = index < MAX_RECIPIENTS_TO_DISPLAY_START ? index : MAX_RECIPIENTS_TO_DISPLAY_START;
            }
            else
            {
                NoRecipientsToDisplay = 0;
            }
        }
    }
}
