using System.Linq;
using System.Windows.Threading;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <summary>
    /// Contains information about the message sender and whether the message was sent by a delegate
    /// or sent on behalf.
    /// </summary>
    public class MessageWrapperSenderInformation : NotifyImpl
    {
        /// <summary>
        /// Gets a value indicating whether the message was on behalf sent by.
        /// </summary>
        public bool IsSentByDelegate => Message.SentByDelegate is not null && !string.IsNullOrWhiteSpace(Message.SentByDelegate.Email);

        /// <summary>
        /// Gets the inbound message response.
        /// </summary>
        public ConversationMessageResponse Message { get; }

        /// <summary>
        /// Gets the sender.
        /// </summary>
        public ParticipantWrapper Sender { get; }

        /// <summary>
        /// Gets the full name of the user who sent the message on behalf.
        /// </summary>
        public string SentByDelegateName
        {
            get
            {
                if (Message.SentByDelegate is not null)
                {
                    if (!string.IsNullOrWhiteSpace(Message.SentByDelegate.FullName))
                    {
                        return Message.SentByDelegate.FullName;
                    }
                    return Message.SentByDelegate.Email;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageWrapperSenderInformation"/> class.
        /// </summary>
        /// <param name="message">The inbound message containing the information.</param>
        /// <param name="zivMessage">The melvimex inbound message.</param>
        public MessageWrapperSenderInformation(Dispatcher dispatcher, ConversationMessageResponse message, IMelvimexIncomingMessage zivMessage)
            : base(dispatcher)
        {
            Message = message;
            // Exact email match against the conversation participants. An unknown sender becomes
            // an inactive participant that carries only the email.
            Sender  = zivMessage.Conversation.Participants
                                .Where(p => p.Email == message.Sender)
                                .Select(p => new ParticipantWrapper(p, zivMessage.Account, dispatcher))
                                .FirstOrDefault() ??

                      new ParticipantWrapper(new ConversationParticipant
                      {
                          Active = false,
                          Email  = message.Sender
                      }, zivMessage.Account, dispatcher);
        }
    }
}
