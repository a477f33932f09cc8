/*
 * Wraps the raw reply to the contact lookup and decodes a 200 body into GetOKContent the first
 * time Content is read, then returns the cached object.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Contacts.EmailByAddress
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
                
                // Any other status, 404 included, yields null and leaves nothing cached.
                switch(StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Sync-over-async read; ReadAsAsync chooses a formatter from the response
                        // content type.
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
                // Null whenever Content is null.
                return Content as GetOKContent;
            }
        }
    }
}
