using System.Net.Http;

using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.NetworkRangeRestriction
{
    /// <summary>
    /// Represents result of POST organization/network_range_restriction
    /// </summary>
    public class PostResponse : Response
    {
    }
}
