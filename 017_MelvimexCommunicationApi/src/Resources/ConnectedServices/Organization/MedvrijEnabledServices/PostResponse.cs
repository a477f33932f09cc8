/*
 * Wraps the raw reply to the enabled-services POST and decodes its body into PostOKContent on the
 * first read of Content, keeping the result so the stream is consumed once.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices
{
    public class PostResponse : Melvimex.Communication.Api.Base.Response
    {
        ResponseContent _typedContent = null;
        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                    return _typedContent;
                
                // Only status 200 is decoded; for every other code Content and ContentOK return
                // null and nothing is cached.
                switch(StatusCode)
                {
                    case HttpStatusCode.OK:
                        _typedContent =  RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }
        
        /// <summary>Created</summary>
        /// <returns>Created</returns>
        public virtual PostOKContent ContentOK
        {
            get
            {
                // The as cast turns a null Content into null rather than throwing.
                return Content as PostOKContent;
            }
        }
    }
}
