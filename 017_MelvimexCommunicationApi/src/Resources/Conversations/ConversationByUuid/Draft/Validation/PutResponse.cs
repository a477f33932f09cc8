/*
 * Wraps the reply to the draft validation PUT and parses its body lazily. The first read of
 * Content picks a model from the status code, deserializes the body once and caches the result for
 * later reads and for the typed accessors.
 */
using Newtonsoft.Json;

using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Net;
using System.Net.Http.Headers;

using Melvimex.Communication.Api.Base;
namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Validation
{
    public class PutResponse : Response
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
                // A 200 maps to PutOKContent and a 202 to PutAcceptedContent; the read blocks the
                // calling thread until the body is parsed.
                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
_typedContent = this.RawContent.ReadAsAsync< Validation.PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
break;
case HttpStatusCode.Accepted:
_typedContent = this.RawContent.ReadAsAsync< Validation.PutAcceptedContent>().ConfigureAwait(false).GetAwaiter().GetResult();
break;

                    // Any other status leaves the cache null, so Content returns null and the
                    // switch runs again on each read.
                    default:
                        break;
                }

                return _typedContent;
            }
        }
        


            /// <summary>
            /// Null unless the status was 200 and a body was parsed; the cast gives null for the
            /// Accepted model.
            /// </summary>
            public virtual Validation.PutOKContent ContentOK{ get { return Content as Validation.PutOKContent; } }





            /// <summary>
            /// Non-null only after a 202 whose body parsed.
            /// </summary>
            public virtual Validation.PutAcceptedContent ContentAccepted{ get { return Content as Validation.PutAcceptedContent; } }





        public PutResponse() : base()
        {
        }
    }
}
