using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.NetworkRangeRestriction
{
    /// <summary>
    /// Represents result of DELETE organization/network_range_restriction
    /// </summary>
    public class DeleteResponse : Response
    {
    }
}
