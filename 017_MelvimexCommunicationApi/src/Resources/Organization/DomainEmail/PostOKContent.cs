using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.DomainEmail
{
    /// <summary>
    /// Body of a 200 reply to adding a domain e-mail configuration.
    /// </summary>
    public class PostOKContent : ResponseContent
    {
    }
}
