namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// The form definition a message was written with.
    /// </summary>
    public class MessageDefinition
    {
    }
}
