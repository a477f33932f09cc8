/*
 * Wraps the download-content reply and turns its raw body into a typed object on demand. A 200
 * reply is read as GetOKContent, a 404 as GetNotFoundContent, and any other status yields null. A
 * parsed object is cached, so the body is read at most once after a successful parse.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Web;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Download.Content
{
    public class GetResponse : Response
    {
        public override ResponseContent Content
        {
		    get
		    {
		        if (_typedContent != null)
		        {
		            return _typedContent;
		        }
		        switch (StatusCode)
		        {
			        case HttpStatusCode.OK:                
                        // Blocks on the async read so the property getter can stay synchronous.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
			        case HttpStatusCode.NotFound:                
                        _typedContent = RawContent.ReadAsAsync<GetNotFoundContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
		            default:
		            break;
                }

		        return _typedContent;
            }
        }

		public virtual GetOKContent ContentOK => Content as GetOKContent;
		public virtual GetNotFoundContent ContentNotFound => Content as GetNotFoundContent;

        private ResponseContent _typedContent;
    }

	public class GetOKContent : ResponseContent
	{
	}
    

	public class GetNotFoundContent : ResponseContent
	{
	}
    

}
