/*
 * Wraps the reply to the PUT on one verification method. Content parses a 200 body into
 * PutOKContent on first access and caches it. ContentOK casts the cached value.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.VerificationMethods.VerificationByMethod
{
    /// <summary>
    /// Untyped HTTP-Response for the operation.
    /// </summary>
    public class PutResponse : Response
    {
        
        /// <summary>
        /// Cached parsed 200 body. Later Content reads return it directly.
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
                
                // Only 200 is mapped. Any other status makes Content and ContentOK return null,
                // and the switch reruns on every access.
                switch (StatusCode) {
                    case HttpStatusCode.OK:
                        // Blocks until the body has been read and converted.
                        _typedContent = RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }
        
        /// <summary>
        /// Strongly-typed HTTP-Response ContentBody for the status-code 200.
        /// </summary>
        public virtual PutOKContent ContentOK
        {
            // Null for any reply other than 200.
            get { return Content as PutOKContent; }
        }
    }
}
