/*
 * Holds the raw result of a sudo admin token request. The first read of Content parses a 200 body
 * as PostOKContent and keeps it; any other status gives null.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Authentication.Sudo.Admin
{
    public class PostResponse : Base.Response
    {
        private Base.ResponseContent _typedContent = null;
        public override Base.ResponseContent Content
        {
            get
            {
                if (_typedContent != null) return _typedContent;
                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                       // Blocks until the body is read; ConfigureAwait(false) keeps the wait off
                       // the caller's synchronization context.
                       _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                       break;
                }
                return _typedContent;
            }
        }
        public virtual PostOKContent ContentOK => Content as PostOKContent;
    }
}
