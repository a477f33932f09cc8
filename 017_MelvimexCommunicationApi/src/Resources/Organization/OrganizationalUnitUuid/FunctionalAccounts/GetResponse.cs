/*
 * Typed reply for the functional-accounts GET. Content lazily parses a 200 body into GetOKContent
 * and caches it, and ContentOK exposes it with an "as" cast.
 */
using Melvimex.Communication.Api.Base;
using System.Net;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.FunctionalAccounts
{
    public class GetResponse : Response
    {
        private ResponseContent _typedContent = null;

        public override ResponseContent Content
        {
            get
            {
                // The cache fills only on a non-null parse. For any other status Content stays
                // null and is recomputed on each read.
                if (_typedContent != null) {
                    return _typedContent;
                }

                var statusCode = StatusCode;
                switch(statusCode)
                {
                    case HttpStatusCode.OK:
                        // Synchronously waits on ReadAsAsync so the property getter can return the
                        // parsed object.
                        _typedContent = RawContent.ReadAsAsync< GetOKContent >().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        public virtual GetOKContent ContentOK => Content as GetOKContent;
    }
}
