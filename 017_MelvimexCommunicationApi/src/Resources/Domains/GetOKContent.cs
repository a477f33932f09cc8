using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Domains
{
    /// <summary>
    /// Body of a 200 reply to a domains lookup.
    /// </summary>
    public class GetOKContent : ResponseContent
    {
    }
}
