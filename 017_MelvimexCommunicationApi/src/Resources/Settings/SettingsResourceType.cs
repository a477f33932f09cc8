/*
 * Groups the user, organization and exempted-domains settings resources under one object. The
 * constructor builds each of them with the same ApiClient, so all three share its token and
 * sender.
 */
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Settings
{
    public class SettingsResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Private setters, and only the constructor assigns them, so the three child resources
        /// stay fixed once built.
        /// </summary>
        public Melvimex.Communication.Api.Resources.Settings.User.UserResourceType User
        {
            get;
            private set;
        }

        public Melvimex.Communication.Api.Resources.Settings.Organization.OrganizationResourceType Organization
        {
            get;
            private set;
        }

        public Melvimex.Communication.Api.Resources.Settings.ExemptedDomains.ExemptedDomainsResourceType ExemptedDomains
        {
            get;
            private set;
        }

        internal SettingsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;

            User = new Melvimex.Communication.Api.Resources.Settings.User.UserResourceType(proxy);
            Organization = new Melvimex.Communication.Api.Resources.Settings.Organization.OrganizationResourceType(proxy);
            ExemptedDomains = new Melvimex.Communication.Api.Resources.Settings.ExemptedDomains.ExemptedDomainsResourceType(proxy);
        }

        /// <summary>
        /// The children send their own full paths, such as "settings/user", rather than building on
        /// this value.
        /// </summary>
        public string Url
        {
            get { return "settings"; }
        }
    }
}
