/*
 * Wraps the raw autocomplete reply and decodes a 200 body into GetOKContent on the first read of
 * Content, caching the object so the content stream is consumed once.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Contacts.Autocomplete
{
    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
        ResponseContent _typedContent = null;
        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                    return _typedContent;
                
                // Any status other than 200 returns null and caches nothing.
                switch(StatusCode)
                {
                    case HttpStatusCode.OK:
                        // GetAwaiter().GetResult() blocks the caller until the body is read and
                        // parsed.
                        _typedContent =  RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }
        
        /// <summary>OK</summary>
        /// <returns>OK</returns>
        public virtual GetOKContent ContentOK
        {
            get
            {
                return Content as GetOKContent;
            }
        }
    }
}
