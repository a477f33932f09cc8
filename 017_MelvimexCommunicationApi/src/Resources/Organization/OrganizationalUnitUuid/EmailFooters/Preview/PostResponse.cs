/*
 * Reply to a preview POST, adding no members to Response.
 */
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.EmailFooters.Preview
{
    public class PostResponse : Response
    {
        
    }
}
