/*
 * Wraps the reply to the inbound-share GET and turns its raw body into a typed object on first
 * access, choosing the type from the status code: 200 becomes GetOKContent and 403 becomes
 * GetForbiddenContent. ContentOK and ContentForbidden both cast the same cached object, so at most
 * one of them is non-null.
 */
namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using System.Web;
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
    
    
    /// <summary>
    /// A response which can either  
    /// contain content, headers and http status  
    /// or  
    /// an exception which was  
    /// thrown by the api client library.
    /// </summary>
    /// 200 OK  
    ///  
    /// 403 Forbidden
    public class GetResponse : Melvimex.Communication.Api.Base.Response {
        
        /// <summary>
        /// Cache for the parsed body; it stays null for any other status, so each access to Content
        /// then runs the switch again.
        /// </summary>
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
        
        public override Melvimex.Communication.Api.Base.ResponseContent Content {
            get {
                if ((this._typedContent != null)) {
                    return this._typedContent;
                }
                switch (this.StatusCode) {
                    case HttpStatusCode.OK:
                        // Blocks the calling thread until the body has been read and parsed.
                        this._typedContent = ((Melvimex.Communication.Api.Base.ResponseContent)(this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult()));
                        break;
                    case HttpStatusCode.Forbidden:
                        this._typedContent = ((Melvimex.Communication.Api.Base.ResponseContent)(this.RawContent.ReadAsAsync<GetForbiddenContent>().ConfigureAwait(false).GetAwaiter().GetResult()));
                        break;
                }
                return this._typedContent;
            }
        }
        
        public virtual GetOKContent ContentOK {
            get {
                // Null when the status was not 200; for example, a 403 reply yields a
                // GetForbiddenContent, and this cast gives null.
                return (this.Content as GetOKContent);
            }
        }
        
        public virtual GetForbiddenContent ContentForbidden {
            get {
                return (this.Content as GetForbiddenContent);
            }
        }
    }
}
