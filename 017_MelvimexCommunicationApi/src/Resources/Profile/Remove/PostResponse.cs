/*
 * Result of the profile removal Post, carrying only the shared Response fields.
 */
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Net.Http.Headers;

using Melvimex.Communication.Api.Resources.Profile.Remove;

namespace Melvimex.Communication.Api.Resources.Profile.Remove
{
    public class PostResponse : Response
    {
    }
}
