/*
 * Result of the alias DELETE; it adds no members to Response, and Delete fills in status, raw
 * content, headers and reason phrase.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Aliases.EmailByAddress
{
    public class DeleteResponse : global::Melvimex.Communication.Api.Base.Response
    {
    }
}
