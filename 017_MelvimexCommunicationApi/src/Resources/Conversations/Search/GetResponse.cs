/*
 * Wraps the reply to GET conversations/search. Only a 200 status has its raw body parsed into
 * GetOKContent, and the result is cached after the first read.
 */
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.Search
{
    public class GetResponse: Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent = null;
        public override Melvimex.Communication.Api.Base.ResponseContent Content
        { 
           get
           {
             if (_typedContent != null)
             {
               return _typedContent;
             }
             switch(StatusCode)
             {
             case HttpStatusCode.OK:
                  // Blocks the caller until the body is read and deserialized.
                  // ConfigureAwait(false) keeps the continuation off any captured synchronization
                  // context.
                  _typedContent =  RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                  break;

             }
             return _typedContent;
           }
        }

        /// <summary>
        /// Is null whenever the status is not 200, since Content returns null and the as-cast keeps
        /// it null.
        /// </summary>
        public virtual GetOKContent ContentOK
        {
              get { return Content as GetOKContent; }
        }
    }
}
