/*
 * Wraps the HTTP result of a trusted-client PUT. The first read of Content parses a 200 body as
 * PutOKContent and caches it; other statuses give null.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Authentication.TrustedClients
{
    public class PutResponse : Base.Response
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
                       _typedContent = RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                       break;
                }
                return _typedContent;
            }
        }
        /// <summary>
        /// Typed view of Content, which is null whenever the status was not 200.
        /// </summary>
        public virtual PutOKContent ContentOK => Content as PutOKContent;
    }
}
