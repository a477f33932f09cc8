/*
 * Parses the login POST reply on first read of Content and caches it. A 200 body becomes
 * PostOKContent, a 400 body becomes PostBadRequestContent, and any other status gives null.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication.Login
{
    public class PostResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                    return _typedContent;

                // For example, a 400 reply leaves ContentOK null and fills ContentBadRequest; a
                // 500 reply leaves both null.
                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Each read blocks the getter until the body is deserialized.
                        var result200 = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        _typedContent = result200;
                        break;
                    case HttpStatusCode.BadRequest:
                        var result400 = RawContent.ReadAsAsync<PostBadRequestContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        _typedContent = result400;
                        break;
                    default:
                        break;
                }

                return _typedContent;
            }
        }

        public virtual PostOKContent ContentOK  => Content as PostOKContent;

        /// <summary>
        /// Set only for a 400 reply, carrying the OAuth error code and the optional description and
        /// URI.
        /// </summary>
        public virtual PostBadRequestContent ContentBadRequest  => Content as PostBadRequestContent;
    }
}
