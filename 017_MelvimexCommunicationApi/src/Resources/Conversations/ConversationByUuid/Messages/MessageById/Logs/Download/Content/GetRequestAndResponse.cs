/*
 * Holds the logs-content reply and parses its body lazily. Only a 200 status is read into
 * GetOKContent and cached. Any other status leaves Content and ContentOK null, and the check
 * repeats on each access.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Web;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Logs.Download.Content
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
                        // The synchronous wait on the async read keeps the getter blocking rather
                        // than async.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
		            default:
		            break;
                }

		        return _typedContent;
            }
        }

		public virtual GetOKContent ContentOK => Content as GetOKContent;

        private ResponseContent _typedContent;
    }

	public class GetOKContent : ResponseContent
	{
	}
    

}
