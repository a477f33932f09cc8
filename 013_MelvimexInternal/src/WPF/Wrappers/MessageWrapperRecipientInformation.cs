using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <summary>
    /// Contains general information like sender, subject and recipients.
    /// </summary>
    public class MessageWrapperRecipientInformation : NotifyImpl
    {
        /// <summary>
        /// Indicates whether the message is created by the owner.
        /// </summary>
        private readonly bool _isOwner;

        /// <summary>
        /// Gets the opened status of the message, indicates if the message is opened by all participants.
        /// </summary>
        public bool IsOpenedByAll => Message.OpenedBy == ZivMessage.Conversation.Participants.Count();

        /// <summary>
        /// Gets the opened status of the message, indicates if it is opened by any participants.
        /// </summary>
        public bool IsOpenedByAny => Message.OpenedBy > 1 || ZivMessage.Conversation.Participants.Count() == 1;

        /// <summary>
        /// Gets the inbound message response.
        /// </summary>
        public ConversationMessageResponse Message { get; }

        /// <summary>
        /// Gets a string listing the names or email addresses of participants who have opened the message.
        /// </summary>
        public string OpenedByDetails
        {
            get
            {
                // Details are only built for the owner and only when open data exists for this
                // message id. Otherwise the tooltip is empty.
                if (_isOwner && ZivMessage.Conversation.MessageOpenData.ContainsKey(Message.Id))
                {
                    var data = ZivMessage.Conversation.MessageOpenData[Message.Id];

                    // Each person shows as their full name, or as their email when the name is
                    // blank. Entries are separated by a line break plus tab so they indent under
                    // the heading.
                    var openedBy = string.Join("\r\n\t",
                                               data.OpenedBy.Select(x => string.IsNullOrWhiteSpace(x.FullName) ? x.Email : x.FullName));
                    var notYetOpenedBy = string.Join("\r\n\t",
                                                     data.NotYetOpenedBy.Select(x => string.IsNullOrWhiteSpace(x.FullName) ? x.Email : x.FullName));

                    // An empty list drops its heading entirely. For example, with Ann opened and
                    // Bob not, this gives "<opened heading>\r\n\tAnn\r\n<not opened
                    // heading>\r\n\tBob". A missing resource key yields an empty heading, not an
                    // error.
                    return (openedBy.Length > 0 ? ResourceProvider.GetString("melvimexParticipantsSomeOpened_Tooltip", returnEmptyIfKeyIsNotFound: true) + "\r\n\t" + openedBy + "\r\n" : "") +
                           (notYetOpenedBy.Length > 0 ? ResourceProvider.GetString("melvimexParticipantsSomeNotOpened_Tooltip", returnEmptyIfKeyIsNotFound: true) + "\r\n\t" + notYetOpenedBy : "");
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the conversation related to this message-wrapper.
        /// </summary>
        public IMelvimexIncomingMessage ZivMessage { get; }

        /// <summary>
        /// Gets the collection of BCC recipients.
        /// </summary>
        public ObservableCollection<ParticipantWrapper> BCCRecipients { get; } = new ObservableCollection<ParticipantWrapper>();

        /// <summary>
        /// Gets the collection of participants who have hard bounced the sent message.
        /// </summary>
        public ObservableCollection<ParticipantWrapper> ParticipantsHardBouncedBy { get; } = new ObservableCollection<ParticipantWrapper>();

        /// <summary>
        /// Gets the collection of participants who have not yet opened the message.
        /// </summary>
        public ObservableCollection<ParticipantWrapper> ParticipantsNotYetOpenedBy { get; } = new ObservableCollection<ParticipantWrapper>();

        /// <summary>
        /// Gets the collection of participants who have opened the message.
        /// </summary>
        public ObservableCollection<ParticipantWrapper> ParticipantsOpenedBy { get; } = new ObservableCollection<ParticipantWrapper>();

        /// <summary>
        /// Gets the collection of participants who have quoted the sent message.
        /// </summary>
        public ObservableCollection<ParticipantWrapper> ParticipantsQuotedBy { get; } = new ObservableCollection<ParticipantWrapper>();

        /// <summary>
        /// Gets the collection of participants who have soft bounced the sent message.
        /// </summary>
        public ObservableCollection<ParticipantWrapper> ParticipantsSoftBouncedBy { get; } = new ObservableCollection<ParticipantWrapper>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageWrapperRecipientInformation"/> class.
        /// </summary>
        /// <param name="messageResponse">The inbound message containing the information.</param>
        /// <param name="melvimexIncomingMessage">The melvimex inbound message.</param>
        /// <param name="isOwner">Indicates whether the message is created by the owner.</param>
        public MessageWrapperRecipientInformation(Dispatcher dispatcher, ConversationMessageResponse messageResponse, IMelvimexIncomingMessage melvimexIncomingMessage, bool isOwner)
            : base(dispatcher)
        {
            Message = messageResponse;
            ZivMessage = melvimexIncomingMessage;
            _isOwner = isOwner;

            // Fill the collections once at construction. Later refreshes go through the public
            // call.
            UpdateOpenedBy();
        }

        /// <summary>
        /// Update the collections when OpenedBy property of the message is updated.
        /// </summary>
        public void UpdateOpenedBy()
        {
            // Clear everything first so repeated calls don't duplicate entries, and so non-owners
            // or messages without open data end up with empty lists.
            ParticipantsOpenedBy.Clear();
            BCCRecipients.Clear();
            ParticipantsHardBouncedBy.Clear();
            ParticipantsSoftBouncedBy.Clear();
            ParticipantsNotYetOpenedBy.Clear();
            ParticipantsQuotedBy.Clear();

            if (_isOwner && ZivMessage.Conversation.MessageOpenData.ContainsKey(Message.Id))
            {
                var account = ZivMessage.Account;
                var wrapper = ZivMessage.Conversation.MessageOpenData[Message.Id];

                // Participants for which the account's ForEmailAddress is true are left out. Null
                // lists are skipped by the null-conditional.
                wrapper.OpenedBy?.Where(p => !account.ForEmailAddress(p.Email)).Select(GetParticipantWrapper).Map(ParticipantsOpenedBy.Add);
                wrapper.BccRecipients?.Where(p => !account.ForEmailAddress(p.Email)).Select(GetParticipantWrapper).Map(BCCRecipients.Add);
                wrapper.NotYetOpenedBy?.Where(p => !account.ForEmailAddress(p.Email)).Select(GetParticipantWrapper).Map(ParticipantsNotYetOpenedBy.Add);
                wrapper.HardBouncedBy?.Where(p => !account.ForEmailAddress(p.Email)).Select(GetParticipantWrapper).Map(ParticipantsHardBouncedBy.Add);
                wrapper.SoftBouncedBy?.Where(p => !account.ForEmailAddress(p.Email)).Select(GetParticipantWrapper).Map(ParticipantsSoftBouncedBy.Add);
                // Quotes are not filtered by account, so the user's own quotes are listed too.
                wrapper.QuotedBy?.Select(GetParticipantWrapper).Map(ParticipantsQuotedBy.Add);
            }

            // OpenedBy on Message may have changed, so both derived flags are re-announced even
            // when no collection changed.
            OnPropertyChanged(nameof(IsOpenedByAny));
            OnPropertyChanged(nameof(IsOpenedByAll));
        }

        /// <summary>
        /// Returns a <see cref="ParticipantWrapper"/> for the given <see cref="Participant"/>.
        /// </summary>
        private ParticipantWrapper GetParticipantWrapper(Participant participant)
        {
            // Prefer the conversation's participant with the exact, case-sensitive email.
            // Otherwise build an active participant from the supplied data. Each call returns a
            // new wrapper.
            return ZivMessage.Conversation.Participants
                             .Where(p => p.Email == participant.Email)
                             .Select(p => new ParticipantWrapper(p, ZivMessage.Account, _dispatcher))
                             .FirstOrDefault() ??

                   new ParticipantWrapper(new ConversationParticipant
                   {
                       Active   = true,
                       Email    = participant.Email,
                       FullName = participant.FullName,
                       Picture  = participant.Picture,
                       Uuid     = participant.Uuid
                   }, ZivMessage.Account, _dispatcher);
        }

        /// <summary>
        /// Returns a <see cref="ParticipantWrapper"/> for the given <see cref="ParticipantQuotes"/>.
        /// </summary>
        private ParticipantWrapper GetParticipantWrapper(ParticipantQuotes participant)
        {
            // Safe to set QuoteCount here because the wrapper is always a fresh instance, not
            // shared with other collections.
            var wrapper = GetParticipantWrapper(participant.Participant);

            wrapper.QuoteCount = participant.Count;

            return wrapper;
        }
    }
}
