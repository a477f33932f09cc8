namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A participant and the messages of theirs that quote a message.
    /// </summary>
    public class ParticipantQuotes
    {
    }
}
