/*
 * Wraps the raw reply of the support-contacts GET. Content deserializes a 200 body into
 * GetOKContent on first access and reuses that object afterwards.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.SupportContacts
{
    public class GetResponse : Response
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

                // Statuses other than 200 fall through the switch and leave Content null. A
                // deserialization error from ReadAsAsync surfaces from the getter itself.
                switch (StatusCode)
                {
                    case (HttpStatusCode)200:
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        public virtual GetOKContent ContentOK
        {
            get
            {
                return Content as GetOKContent;
            }
        }

	}
} // end namespace
