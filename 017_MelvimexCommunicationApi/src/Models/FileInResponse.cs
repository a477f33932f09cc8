namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A file of a received message.
    /// </summary>
    public class FileInResponse
    {
    }
}
