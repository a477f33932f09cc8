/*
 * Exposes the guest portal path under an organizational unit and attaches the support contacts
 * resource to it, passing down the same API client so both share its token, HTTP client and
 * settings.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

// ReSharper disable All

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.GuestPortal
{
    public class GuestPortalResourceType
    {
        private readonly ApiClient proxy;

        public Resources.Organization.OrganizationalUnitUuid.GuestPortal.SupportContacts.SupportContactsResourceType SupportContacts { get; private set; }

        internal GuestPortalResourceType (ApiClient proxy) {
            this.proxy = proxy;
            this.SupportContacts = new Resources.Organization.OrganizationalUnitUuid.GuestPortal.SupportContacts.SupportContactsResourceType(proxy);
        }

        /// <summary>
        /// Gets the uri of this resource type.
        /// </summary>
        public string Url
        {
            get
            {
                // The placeholder is left unfilled, so callers must substitute the unit identifier
                // themselves.
                return "organization/{organizational_unit_uuid}/guest_portal";
            }
        }



    }

}
