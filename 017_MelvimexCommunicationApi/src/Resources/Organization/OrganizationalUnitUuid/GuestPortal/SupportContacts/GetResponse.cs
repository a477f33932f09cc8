/*
 * Wraps a support-contacts GET reply. On status 200, Content parses the body once into
 * GetOKContent and caches it; ContentOK returns that object or null.
 */
using Melvimex.Communication.Api.Base;
using System.Net;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.GuestPortal.SupportContacts
{
    public class GetResponse : Response
    {
        private ResponseContent _typedContent = null;

        public override ResponseContent Content
        {
            get
            {
                // The cached value is reused only once a parse has produced an object. Non-OK
                // statuses never fill it.
                if (_typedContent != null) {
                    return _typedContent;
                }

                var statusCode = StatusCode;
                switch(statusCode)
                {
                    case HttpStatusCode.OK:
                        // Blocks on the asynchronous read, so the first access to Content waits
                        // for the whole body.
                        _typedContent = RawContent.ReadAsAsync< GetOKContent >().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        public virtual GetOKContent ContentOK => Content as GetOKContent;
    }
}
