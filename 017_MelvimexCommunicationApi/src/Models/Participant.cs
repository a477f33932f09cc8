namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A participant of a conversation.
    /// </summary>
    public class Participant
    {
    }
}
