/*
 * Wraps the reply to the trusted-domains read. Content parses a 200 body into GetOKContent on
 * first access and keeps it. ContentOK gives that object its typed form.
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
    public class GetResponse : Response
    {
        
        /// <summary>
        /// Parsed 200 body, filled on the first Content access after a 200 reply.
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
                
                // Status 200 is the only mapped code. Any other status leaves the cache empty and
                // Content returns null each time.
                switch (StatusCode) {
                    case HttpStatusCode.OK:
                        // Synchronously waits for the body to be read and converted to
                        // GetOKContent.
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
            // Null whenever the status was not 200, because the cast fails softly.
            get { return Content as GetOKContent; }
        }
    }
}
