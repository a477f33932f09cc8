/*
 * Wraps the raw reply of the support-contacts PATCH. A 200 body is parsed into PatchOKContent on
 * the first access to Content and cached in _typedContent.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.SupportContacts
{
    public class PatchResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                switch (StatusCode)
                {
                    case (HttpStatusCode)200:
                        // This is a blocking read through GetResult: the first Content access
                        // waits for the body, and later accesses return the cached object.
                        _typedContent = RawContent.ReadAsAsync<PatchOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        public virtual PatchOKContent ContentOK
        {
            get
            {
                return Content as PatchOKContent;
            }
        }

	}
} // end namespace
