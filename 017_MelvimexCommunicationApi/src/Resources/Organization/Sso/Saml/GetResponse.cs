/*
 * Wraps the reply to the SAML settings read and turns its raw body into a typed object on demand.
 * Content parses a 200 body into GetOKContent once and caches it. ContentOK casts that cached
 * result.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.Sso.Saml
{
    /// <summary>
    /// Untyped HTTP-Response for the operation.
    /// </summary>
    public class GetResponse : Response
    {
        
        /// <summary>
        /// Cache for the parsed body. It stays null until a 200 body has been read, and after that
        /// it is returned without reading RawContent again.
        /// </summary>
        private ResponseContent _typedContent = null;
        
        /// <summary>
        /// Returns the appropriate response-content for the status-code.
        /// </summary>
        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                    return _typedContent;
                
                // Only status 200 is mapped. For any other code Content returns null and nothing
                // is cached, so the switch runs again on each access.
                switch (StatusCode) {
                    case HttpStatusCode.OK:
                        // Blocks the calling thread until the body has been read and deserialized.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }
        
        /// <summary>
        /// Strongly-typed HTTP-Response ContentBody for the status-code 200.
        /// </summary>
        public virtual GetOKContent ContentOK
        {
            // The as-cast yields null instead of throwing when Content is null.
            get { return Content as GetOKContent; }
        }
    }
}
