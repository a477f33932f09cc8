/*
 * The result of the Messagebird webhook GET, filled by Get with status code, raw content, headers
 * and reason phrase.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Net.Http;
using System.Web;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Webhooks.Messagebird
{
    public class GetResponse : Melvimex.Communication.Api.Base.Response
{
        public GetResponse() { }
    }
}
