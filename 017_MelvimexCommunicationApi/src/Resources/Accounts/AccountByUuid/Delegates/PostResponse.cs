/*
 * Result of the delegates POST; it adds no members to Response.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Delegates
{
    public class PostResponse : global::Melvimex.Communication.Api.Base.Response
    {
    }
}
