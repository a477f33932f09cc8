namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A file attached to a draft.
    /// </summary>
    public class FileOutResponse
    {
    }
}
