/*
 * Groups the language endpoints and has no request methods of its own, only the guest-email child.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Geo.Languages.GuestEmail;

namespace Melvimex.Communication.Api.Resources.Geo.Languages
{
    /// <summary>
    /// Retrieves languages.
    /// </summary>
    public class LanguagesResourceType
    {
        private readonly ApiClient proxy;

		public GuestEmailResourceType GuestEmail { get; private set; }

        internal LanguagesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
			// The child shares the same ApiClient, so it sees the same token and settings.
			GuestEmail = new GuestEmailResourceType(proxy);
        }

        public string Url
        {
            get
            {
                // Fixed path, returned unchanged.
                return "geo/languages";
            }
        }
    }
}
