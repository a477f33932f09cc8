/*
 * Wraps the raw reply of an image resize request. A 200 body is read once into a PostOKContent and
 * cached for later reads of Content.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Media.ImageResize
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
				
                // Only the OK status is parsed. Other statuses keep the cache null, so ContentOK
                // returns null and each later read checks the status again.
                switch (this.StatusCode)
                {
                    case HttpStatusCode.OK: 
						this._typedContent = this.RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.Media.ImageResize.PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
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
