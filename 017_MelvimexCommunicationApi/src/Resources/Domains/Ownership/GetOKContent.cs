using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Domains.Ownership
{
    /// <summary>
    /// Body of a 200 reply to a domain ownership lookup.
    /// </summary>
    public class GetOKContent : ResponseContent
    {
    }
}
