namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A participant of a conversation: the same fields as <see cref="ConversationParticipant"/>.
    /// </summary>
    public class Participant : ConversationParticipant
    {
    }
}
