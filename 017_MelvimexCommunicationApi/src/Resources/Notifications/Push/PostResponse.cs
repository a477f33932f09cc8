/*
 * Wraps the reply to a push subscription POST; no typed body is parsed.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Notifications.Push
{
    public class PostResponse : Response
    {
    }
}
