using Melvimex.Mail;

namespace Melvimex.Messages
{
    public interface IMelvimexConversation
    {
        /// <summary>
        /// ConversationId is get-only and cannot be reassigned through this interface.
        /// </summary>
        string ConversationId { get; }

        EmailAddress Email { get; }

        /// <summary>
        /// Notifies the Conversation of the current Mail item that a change has been made.
        /// </summary>
        void CertainChange();

        void SetAsActive();
    }
}
