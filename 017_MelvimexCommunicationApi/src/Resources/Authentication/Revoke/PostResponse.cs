/*
 * Holds the raw result of a revoke call. The first read of Content turns a 400 body into
 * PostBadRequestContent and caches it; any other status gives null.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Authentication.Revoke
{
    public class PostResponse : Base.Response
    {
        private Base.ResponseContent _typedContent = null;
        public override Base.ResponseContent Content
        {
            get
            {
                // Only a non-null result is cached, so for other statuses the switch runs again on
                // each read.
                if (_typedContent != null) return _typedContent;
                switch (StatusCode)
                {
                    case HttpStatusCode.BadRequest:
                       _typedContent = RawContent.ReadAsAsync<PostBadRequestContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                       break;
                }
                return _typedContent;
            }
        }
        /// <summary>
        /// Null unless the status was 400.
        /// </summary>
        public virtual PostBadRequestContent ContentBadRequest => Content as PostBadRequestContent;
    }
}
