/*
 * Wraps the reply to the verification-methods read. Content parses a 200 body into GetOKContent
 * once and caches it. ContentOK returns that object cast to its type.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.VerificationMethods
{
    /// <summary>
    /// Untyped HTTP-Response for the operation.
    /// </summary>
    public class GetResponse : Response
    {
        
        /// <summary>
        /// Parsed 200 body. It stays null until Content is read after a 200 reply.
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
                
                // Only status 200 has a typed body. For other codes Content returns null and
                // re-evaluates this switch on each access.
                switch (StatusCode) {
                    case HttpStatusCode.OK:
                        // Reads and deserializes synchronously, so the calling thread waits for
                        // the whole body.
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
            // The soft cast returns null when the reply was not 200.
            get { return Content as GetOKContent; }
        }
    }
}
