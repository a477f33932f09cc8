/*
 * Wraps the reply to the contact-sync PATCH and types its body by status: 200 becomes
 * PatchOKContent, 400 becomes PatchBadRequestContent and 401 becomes PatchUnauthorizedContent.
 * Content parses on first access and caches the object. The three typed properties each cast that
 * one cached value, so at most one of them is non-null.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.VerificationSuggestions.ContactSync
{
    /// <summary>
    /// Untyped HTTP-Response for the operation.
    /// </summary>
    public class PatchResponse : Response
    {
        
        /// <summary>
        /// Holds whichever of the three body types matched the status. It is shared by all the
        /// typed properties.
        /// </summary>
        private ResponseContent _typedContent = null;
        
        /// <summary>
        /// Returns the appropriate response-content for the status-code.
        /// </summary>
        public override ResponseContent Content
        {
            get
            {
                // A cached object is returned without touching RawContent again. A null result is
                // not cached, so an unmapped status reruns the switch.
                if (_typedContent != null)
                    return _typedContent;
                
                // For example, a 401 reply is parsed into PatchUnauthorizedContent. After that,
                // ContentOK and ContentBadRequest return null while ContentUnauthorized returns
                // the object. Codes outside the three, such as 500, leave Content null.
                switch (StatusCode) {
                    case HttpStatusCode.OK:
                        // Each branch blocks the calling thread until the body is read and
                        // converted to the type chosen for that status.
                        _typedContent = RawContent.ReadAsAsync<PatchOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                    case HttpStatusCode.BadRequest:
                        _typedContent = RawContent.ReadAsAsync<PatchBadRequestContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                    case HttpStatusCode.Unauthorized:
                        _typedContent = RawContent.ReadAsAsync<PatchUnauthorizedContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }
        
        /// <summary>
        /// Strongly-typed HTTP-Response ContentBody for the status-code 200.
        /// </summary>
        public virtual PatchOKContent ContentOK
        {
            // Null unless the status was 200.
            get { return Content as PatchOKContent; }
        }
        
        /// <summary>
        /// Strongly-typed HTTP-Response ContentBody for the status-code 400.
        /// </summary>
        public virtual PatchBadRequestContent ContentBadRequest
        {
            // Null unless the status was 400.
            get { return Content as PatchBadRequestContent; }
        }
        
        /// <summary>
        /// Strongly-typed HTTP-Response ContentBody for the status-code 401.
        /// </summary>
        public virtual PatchUnauthorizedContent ContentUnauthorized
        {
            // Null unless the status was 401.
            get { return Content as PatchUnauthorizedContent; }
        }
    }
}
