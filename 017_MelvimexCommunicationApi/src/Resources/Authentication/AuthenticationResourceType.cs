/*
 * Builds the authentication branch of the resource tree: one object that holds eight child
 * resource objects, each created once in the constructor around the same ApiClient. Callers reach
 * a child through a property such as Login or Password. The leaf resources send through that
 * client, so a token or default cancel factory set on it applies across the whole branch.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Resources.Authentication.Authorize;
using Melvimex.Communication.Api.Resources.Authentication.Login;
using Melvimex.Communication.Api.Resources.Authentication.Revoke;
using Melvimex.Communication.Api.Resources.Authentication.Sudo;
using Melvimex.Communication.Api.Resources.Authentication.Ftp;
using Melvimex.Communication.Api.Resources.Authentication.Multifactor;
using Melvimex.Communication.Api.Resources.Authentication.Password;
using Melvimex.Communication.Api.Resources.Authentication.TrustedClients;

namespace Melvimex.Communication.Api.Resources.Authentication
{
    /// <summary>
    /// Type-safe class for the 'Authentication' resource
    /// </summary>
    public class AuthenticationResourceType
    {
        #region class AuthenticationResourceType
    
        /// <summary>
        /// Kept for the object's lifetime; the same instance is passed to each child below.
        /// </summary>
        private readonly ApiClient proxy;
    
        public AuthorizeResourceType Authorize{ get; private set; }
        public LoginResourceType Login{ get; private set; }
        public RevokeResourceType Revoke{ get; private set; }
        public SudoResourceType Sudo{ get; private set; }
        public FtpResourceType Ftp{ get; private set; }
        public MultifactorResourceType Multifactor{ get; private set; }
        public PasswordResourceType Password{ get; private set; }
        public TrustedClientsResourceType TrustedClients{ get; private set; }

        /// <summary>
        /// Children are created only here, and the private setters stop callers from replacing them
        /// later.
        /// </summary>
        internal AuthenticationResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
    
            this.Authorize = new AuthorizeResourceType(proxy);
            this.Login = new LoginResourceType(proxy);
            this.Revoke = new RevokeResourceType(proxy);
            this.Sudo = new SudoResourceType(proxy);
            this.Ftp = new FtpResourceType(proxy);
            this.Multifactor = new MultifactorResourceType(proxy);
            this.Password = new PasswordResourceType(proxy);
            this.TrustedClients = new TrustedClientsResourceType(proxy);
        }


        /// <summary>
        /// Url of the 'Authentication' resource
        /// </summary>
        public string Url { get { return "authentication";  } }
    
        #endregion class AuthenticationResourceType
    }
}
