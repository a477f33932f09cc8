/*
 * Exposes the authentication/sudo path. Its constructor makes the Admin sub-resource once and
 * passes it the same ApiClient.
 */
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Sudo
{
    public class SudoResourceType
    {
        private readonly ApiClient proxy;

        public Authentication.Sudo.Admin.AdminResourceType Admin { get; private set; }

        internal SudoResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // Admin has a private setter, so this instance stays fixed for the object's life.
            Admin = new Authentication.Sudo.Admin.AdminResourceType(proxy);
        }

        /// <summary>
        /// Create a resource URL
        /// </summary>
        public string Url => "authentication/sudo";

    }
}
