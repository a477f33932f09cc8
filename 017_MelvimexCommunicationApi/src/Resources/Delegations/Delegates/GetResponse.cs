/*
 * Wraps the reply to GET delegations/delegates. A 200 body is parsed into GetOKContent once and
 * cached, while other statuses give null content.
 */
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Delegations.Delegates
{
    public class GetResponse: Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent = null;
        public override Melvimex.Communication.Api.Base.ResponseContent Content
        { 
           get
           {
             // Returns the cached body, so the response stream is deserialized at most once after
             // a successful parse.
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

        public virtual GetOKContent ContentOK
        {
              // Gives null for any non-200 status, so callers must check StatusCode or test for
              // null.
              get { return Content as GetOKContent; }
        }
    }
}
