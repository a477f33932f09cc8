/*
 * Typed reply to a support-contacts PATCH. On status 200, Content reads the body into
 * PatchOKContent and caches it, and ContentOK casts the cached object.
 */
using Melvimex.Communication.Api.Base;
using System.Net;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.GuestPortal.SupportContacts
{
    public class PatchResponse : Response
    {
        private ResponseContent _typedContent = null;

        public override ResponseContent Content
        {
            get
            {
                // Only a non-null parse is cached; other statuses return null on every access.
                if (_typedContent != null) {
                    return _typedContent;
                }

                var statusCode = StatusCode;
                switch(statusCode)
                {
                    case HttpStatusCode.OK:
                        // Waits synchronously for ReadAsAsync, so the getter returns only after
                        // the body is parsed.
                        _typedContent = RawContent.ReadAsAsync< PatchOKContent >().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        public virtual PatchOKContent ContentOK => Content as PatchOKContent;
    }
}
