/*
 * Typed result of the 2fa_exemption POST, adding nothing to Response, so the content stays raw.
 */
#pragma warning disable

using Newtonsoft.Json;
using System.Net.Http;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Sso.N2faExemption
{
    public class PostResponse : Melvimex.Communication.Api.Base.Response
    {
    }

}
