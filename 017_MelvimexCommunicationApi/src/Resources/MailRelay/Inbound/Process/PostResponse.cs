/*
 * Wraps the raw reply of the process call. A 200 body is deserialized into a PostOKContent the
 * first time Content is read and is reused after that.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.MailRelay.Inbound.Process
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
				
                // Non-OK statuses fall through the switch and leave the cache null. For example, a
                // 400 reply makes both Content and ContentOK return null, and the check repeats on
                // each access.
                switch (this.StatusCode)
                {
                    case HttpStatusCode.OK: 
						this._typedContent = this.RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.MailRelay.Inbound.Process.PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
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
