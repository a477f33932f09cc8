/*
 * Turns the raw reply to a draft send into typed content on demand. A 200 OK body is parsed as
 * PostOKContent and kept, and any other status yields null from both Content and ContentOK.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Serviceaccounts.Conversations.ConversationByUuid.Draft
{
    public class PostResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content {
            get {  
                if (_typedContent != null) { return _typedContent; }
                switch ((int) StatusCode)
                {
                    case (int) HttpStatusCode.OK:
                        // GetResult blocks the calling thread until the body has been read and
                        // parsed.
                        _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent; 
            } 
        }

        public virtual PostOKContent ContentOK
        {
            get { return Content as PostOKContent; }
        }

        
    }
    
}
