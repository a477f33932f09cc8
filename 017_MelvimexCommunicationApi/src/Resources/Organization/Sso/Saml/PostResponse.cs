/*
 * Wraps the reply to the SAML settings write. Only a 400 body gets a typed form: it is parsed once
 * into PostBadRequestContent and cached, so a successful reply has no typed content here.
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
    public class PostResponse : Response
    {
        
        /// <summary>
        /// Holds the parsed 400 body once read. It stays null for every other status.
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
                
                // Only BadRequest is mapped. For 200 or any other code Content returns null, and
                // the switch reruns on each access because null is not cached.
                switch (StatusCode) {
                    case HttpStatusCode.BadRequest:
                        // Reads and deserializes synchronously, blocking until the body is
                        // available.
                        _typedContent = RawContent.ReadAsAsync<PostBadRequestContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }
        
        /// <summary>
        /// Strongly-typed HTTP-Response ContentBody for the status-code 400.
        /// </summary>
        public virtual PostBadRequestContent ContentBadRequest
        {
            // Null unless the reply was 400 and its body parsed to an object.
            get { return Content as PostBadRequestContent; }
        }
    }
}
