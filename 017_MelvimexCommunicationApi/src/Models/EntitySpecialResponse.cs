namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A special of the organization.
    /// </summary>
    public class EntitySpecialResponse
    {
    }
}
