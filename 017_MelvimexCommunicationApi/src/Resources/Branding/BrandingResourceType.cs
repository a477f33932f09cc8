/*
 * Root of the branding resource tree: it sends no requests and exposes two child resources,
 * Accounts and ConversationStarters, each built once in the constructor around the one ApiClient
 * passed in.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Resources.Branding.Accounts;
using Melvimex.Communication.Api.Resources.Branding.ConversationStarters;

namespace Melvimex.Communication.Api.Resources.Branding
{
    /// <summary>
    /// Type-safe class for the 'Branding' resource
    /// </summary>
    public class BrandingResourceType
    {
        #region class BrandingResourceType
    
        private readonly ApiClient proxy;
    
        public AccountsResourceType Accounts{ get; private set; }
        public ConversationStartersResourceType ConversationStarters{ get; private set; }
    
        internal BrandingResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
    
            // Both children share this client, so setting OAuthAccessToken on it once covers
            // requests made through either branch.
            this.Accounts = new AccountsResourceType(proxy);
            this.ConversationStarters = new ConversationStartersResourceType(proxy);
        }


        /// <summary>
        /// Url of the 'Branding' resource
        /// </summary>
        public string Url { get { return "branding";  } }
    
        #endregion class BrandingResourceType
    }
}
