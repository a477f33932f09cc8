namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// A recipient domain and how often it was sent to.
    /// </summary>
    public class EntityTopRecipientDomains
    {
    }
}
