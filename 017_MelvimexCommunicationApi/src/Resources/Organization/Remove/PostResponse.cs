/*
 * Typed result of the organization remove POST, adding nothing to the base Response.
 */
#pragma warning disable

using Newtonsoft.Json;
using System.Net.Http;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Remove
{
    public class PostResponse : Melvimex.Communication.Api.Base.Response
    {
    }

}
