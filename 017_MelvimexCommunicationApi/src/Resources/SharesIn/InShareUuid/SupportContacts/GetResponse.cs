/*
 * Wraps the support-contacts GET reply and, only when the status is 200, parses its body into
 * GetOKContent on first access to Content. The parsed object is cached, and ContentOK returns that
 * same object cast to its concrete type.
 */
namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.SupportContacts {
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
    public class GetResponse : Melvimex.Communication.Api.Base.Response {
        
        /// <summary>
        /// Stays null for statuses other than 200; each Content access then runs the switch again
        /// and returns null.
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
                }
                return this._typedContent;
            }
        }
        
        public virtual GetOKContent ContentOK {
            get {
                // Null for any reply that is not 200.
                return (this.Content as GetOKContent);
            }
        }
    }
}
