/*
 * Result of the inaccessible POST, keeping only the base Response's status, headers, reason and
 * raw body.
 */
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Models;



namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid.Inaccessible
{
    public class PostResponse : Response
    {
    }
}
