/*
 * Result type of the authorize GET call; it declares no members, so callers get only what the
 * Response base provides.
 */
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.CompilerServices;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication.Authorize
{
    public class GetResponse : Response
    {
    }
}
