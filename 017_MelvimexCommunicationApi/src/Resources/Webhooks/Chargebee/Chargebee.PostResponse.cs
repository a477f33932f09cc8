/*
 * The result of the Chargebee webhook POST; Post fills its status code, raw content, headers and
 * reason phrase from the HTTP response.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Net.Http;
using System.Web;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Webhooks.Chargebee
{
    public class PostResponse : Melvimex.Communication.Api.Base.Response
{
        public PostResponse() { }
    }
}
