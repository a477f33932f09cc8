/*
 * Result of the delegate DELETE; it adds no members to Response, so callers read any body from
 * RawContent.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Delegates.DelegateByUuid
{
    public class DeleteResponse : global::Melvimex.Communication.Api.Base.Response
    {
    }
}
