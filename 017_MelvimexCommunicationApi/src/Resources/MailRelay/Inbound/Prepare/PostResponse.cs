/*
 * Wraps the raw reply of the prepare call. On the first read of Content, a 200 body is turned into
 * a PostOKContent and kept for later reads.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.MailRelay.Inbound.Prepare
{
    using System.Net.Http;
    using Melvimex.Communication.Api.Base;

    
    public class PostResponse : Melvimex.Communication.Api.Base.Response
    {
		private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get 
			{
                if (_typedContent != null)
                {
                    return _typedContent;
                }
				
                // Only OK is parsed. Any other status leaves the cache empty, so Content and
                // ContentOK return null, and this check runs again on every read.
                switch (this.StatusCode)
                {
                    case HttpStatusCode.OK: 
						this._typedContent = this.RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.MailRelay.Inbound.Prepare.PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
				
				return _typedContent;               
            }
        }

        public virtual PostOKContent ContentOK
        {
            get
            {
                return this.Content as PostOKContent;
            }
        }
    }
}
