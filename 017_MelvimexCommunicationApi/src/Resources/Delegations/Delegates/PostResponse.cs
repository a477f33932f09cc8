/*
 * Result of POST delegations/delegates. It adds nothing to the base response, so no typed body is
 * parsed.
 */
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Delegations.Delegates
{
    public class PostResponse: Melvimex.Communication.Api.Base.Response
    {
    }
}
