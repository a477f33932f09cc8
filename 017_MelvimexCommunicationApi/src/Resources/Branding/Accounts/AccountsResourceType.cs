/*
 * Intermediate node for the branding accounts path: it sends nothing itself and only exposes
 * AccountByUuid, built once around the ApiClient it receives.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Resources.Branding.Accounts.AccountByUuid;

namespace Melvimex.Communication.Api.Resources.Branding.Accounts
{
    /// <summary>
    /// Type-safe class for the 'Accounts' resource
    /// </summary>
    public class AccountsResourceType
    {
        #region class AccountsResourceType
    
        private readonly ApiClient proxy;
    
        public AccountByUuidResourceType AccountByUuid{ get; private set; }

        internal AccountsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
    
            // The child gets this same client, so it uses the token and settings set on it.
            this.AccountByUuid = new AccountByUuidResourceType(proxy);
        }


        /// <summary>
        /// Url of the 'Accounts' resource
        /// </summary>
        public string Url { get { return "branding/accounts";  } }
    
        #endregion class AccountsResourceType
    }
}
