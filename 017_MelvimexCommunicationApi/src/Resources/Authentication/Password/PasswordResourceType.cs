/*
 * Exposes the authentication/password path as an object tree. The constructor builds the Forgot,
 * Change and Test sub-resources once and gives each the same ApiClient, so every request they make
 * goes through one HTTP client and one access token.
 */
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Password
{
    public class PasswordResourceType
    {
        private readonly ApiClient proxy;

        public Authentication.Password.Forgot.ForgotResourceType Forgot { get; private set; }
        public Authentication.Password.Change.ChangeResourceType Change { get; private set; }
        public Authentication.Password.Test.TestResourceType Test { get; private set; }

        internal PasswordResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // The children are built only here and their setters are private, so callers cannot
            // replace them after construction.
            Forgot = new Authentication.Password.Forgot.ForgotResourceType(proxy);
            Change = new Authentication.Password.Change.ChangeResourceType(proxy);
            Test = new Authentication.Password.Test.TestResourceType(proxy);
        }

        /// <summary>
        /// Create a resource URL
        /// </summary>
        public string Url => "authentication/password";

    }
}
