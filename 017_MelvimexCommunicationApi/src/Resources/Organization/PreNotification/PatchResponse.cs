/*
 * Result type of the pre-notification Patch. It adds no typed body, leaving status, headers and
 * raw content to Response.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.ResourceExtensions;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Organization.PreNotification
{
    public class PatchResponse : Response
    {
    }
} // Melvimex.Communication.Api.Resources.Organization.PreNotification
