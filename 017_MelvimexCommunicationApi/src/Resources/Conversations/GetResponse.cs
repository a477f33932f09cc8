/*
 * Wraps the reply to GET conversations. On the first read of Content it turns the raw body into
 * GetOKContent, but only when the status is 200.
 */
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations
{
    public class GetResponse: Melvimex.Communication.Api.Base.Response
    {
        /// <summary>
        /// Holds the parsed body after the first successful read. It stays null for any other
        /// status, so every later read runs the switch again.
        /// </summary>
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
                  _typedContent =  RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                  break;

             }
             return _typedContent;
           }
        }

        /// <summary>
        /// Is null for any status other than 200, because Content then returns null and the as-cast
        /// passes it through.
        /// </summary>
        public virtual GetOKContent ContentOK
        {
              get { return Content as GetOKContent; }
        }
    }
}
