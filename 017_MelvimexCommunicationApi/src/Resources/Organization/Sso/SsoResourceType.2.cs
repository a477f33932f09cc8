/*
 * Groups the organization SSO endpoints. The constructor builds one N2faExemption child resource
 * and one SAML child resource, both on the caller's ApiClient. Url reports the fixed relative
 * path.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;
namespace Melvimex.Communication.Api.Resources.Organization.Sso
{
    /// <summary>
    /// Resource-type for 'sso'.
    /// </summary>
    public class SsoResourceType
    {
        /// <summary>
        /// The client passed in at construction. The same instance is handed to both children.
        /// </summary>
        private readonly ApiClient proxy;
        
        /// <summary>
        /// Resource-type for 'sso/n2fa_exemption'.
        /// </summary>
        public Melvimex.Communication.Api.Resources.Organization.Sso.N2faExemption.N2faExemptionResourceType N2faExemption { get; private set; }
        
        /// <summary>
        /// Resource-type for 'sso/saml'.
        /// </summary>
        public Melvimex.Communication.Api.Resources.Organization.Sso.Saml.SamlResourceType Saml { get; private set; }
        
        /// <summary>
        /// The constructor is internal, so only code in this assembly creates the resource. The
        /// children are created here once, and their private setters keep them from being replaced
        /// afterwards.
        /// </summary>
        internal SsoResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            N2faExemption = new Melvimex.Communication.Api.Resources.Organization.Sso.N2faExemption.N2faExemptionResourceType(proxy);
            Saml = new Melvimex.Communication.Api.Resources.Organization.Sso.Saml.SamlResourceType(proxy);
        }
        
        public String Url
        {
            get { return "organization/sso"; }
        }
    }
}
