/*
 * Result type of the preview Post. It has no typed content, so the rendered reply is read from
 * RawContent.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.ResourceExtensions;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Organization.PreNotification.Preview
{
    public class PostResponse : Response
    {
    }
} // Melvimex.Communication.Api.Resources.Organization.PreNotification.Preview
