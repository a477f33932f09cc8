/*
 * Result type of the DELETE call on authentication/login; it declares no members beyond those of
 * Response.
 */
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.CompilerServices;
using System.Web;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication.Login
{
    public class DeleteResponse : Response
    {
    }
}
