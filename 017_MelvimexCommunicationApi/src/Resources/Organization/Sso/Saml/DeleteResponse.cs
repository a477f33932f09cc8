using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.Sso.Saml
{
    /// <summary>
    /// Untyped HTTP-Response for the operation.
    /// </summary>
    public class DeleteResponse : Response
    {
    }
}
