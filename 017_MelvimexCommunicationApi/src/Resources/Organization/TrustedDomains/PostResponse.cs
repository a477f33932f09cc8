/*
 * Wraps the reply to the trusted-domains add. A 200 body is parsed into PostOKContent on first
 * access and cached, and ContentOK exposes it.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.TrustedDomains
{
    /// <summary>
    /// Untyped HTTP-Response for the operation.
    /// </summary>
    public class PostResponse : Response
    {
        
        /// <summary>
        /// Cache for the parsed 200 body. It is reused on every later Content access.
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
                
                // Only 200 is mapped. Other codes, such as 400, give null from Content and from
                // ContentOK.
                switch (StatusCode) {
                    case HttpStatusCode.OK:
                        // Blocks the caller until the body is read and converted to PostOKContent.
                        _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }
        
        /// <summary>
        /// Strongly-typed HTTP-Response ContentBody for the status-code 200.
        /// </summary>
        public virtual PostOKContent ContentOK
        {
            // Null for any reply that was not 200.
            get { return Content as PostOKContent; }
        }
    }
}
