using System;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using Melvimex.Accounts;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Authentication.Authorize;
using Melvimex.Core.Config;
using Melvimex.Core.Http.Service.Contracts;

namespace Melvimex.Internal.Webapp
{
    /// <summary>
    /// Functions for opening pages in the Melvimex web application.
    /// </summary>
    public class WebappLauncher
    {
        /// <summary>
        /// Sent as the OAuth client_id on every authorization request.
        /// </summary>
        private const string ClientId = "com.melvimex.webapp";
        /// <summary>
        /// Read once per instance from configuration. A malformed value makes the constructor throw
        /// UriFormatException.
        /// </summary>
        private readonly Uri _webAppUri = new Uri(SystemConfigurationFacade.CurrentValue.MelvimexWebApp);
        private readonly IApiService _apiService;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebappLauncher"/> class.
        /// </summary>
        /// <param name="apiService"><see cref="IApiService"/>.</param>
        public WebappLauncher(IApiService apiService)
        {
            _apiService = apiService;
        }

        /// <summary>
        /// Request an Authorization Code using an OAuth 2.0 flow, and then open the specified path in the web application in the browser.
        /// </summary>
        /// <remarks>
        /// This specific flow only works on authenticated accounts.
        /// </remarks>
        /// <param name="path">The path to open.</param>
        /// <param name="account">The <see cref="IAccount"/> that is authenticated.</param>
        public async Task Open(string path, IAccount account)
        {
            var destinationUri = new Uri(_webAppUri, path);

            // The destination goes out as the redirect URI together with the refresh token. A 302
            // answer carries, in Location, the page address including the authorization code.
            var response = await _apiService.Request(apiClient => apiClient.Authentication.Authorize.Get(EResponseType.Code, ClientId, destinationUri.ToString(), scope: null, state: null, xMelvimexRefreshToken: account.RefreshToken.Value), account);
            // Any other status opens nothing and reports nothing to the caller.
            if (response.StatusCode == HttpStatusCode.Found)
            {
                Process.Start(response.RawHeaders.Location.AbsoluteUri);
            }
        }

        /// <summary>
        /// Open the specified path in the web application in the browser.
        /// </summary>
        /// <param name="path">The path to open.</param>
        public void Open(string path)
        {
            var destinationUri = new Uri(_webAppUri, path);
            Process.Start(destinationUri.AbsoluteUri);
        }

        /// <summary>
        /// Open the sign up page in the web application in the browser.
        /// </summary>
        /// <param name="email">Email address to prefill in the sign up form</param>
        public void OpenSignUp(string email)
        {
            Open($"/signup/freemium?email={HttpUtility.UrlEncode(email)}");
        }

        /// <summary>
        /// Open the forgot password page in the web application in the browser.
        /// </summary>
        /// <param name="email">Email address to prefill in the forgot password page.</param>
        public void OpenForgotPassword(string email)
        {
            Open($"forgot-password?email={HttpUtility.UrlEncode(email)}");
        }

        /// <summary>
        /// Open the edit profile page in the web application in the browser.
        /// </summary>
        /// <param name="account">The <see cref="IAccount"/> that is authenticated.</param>
        public void OpenEditProfile(IAccount account)
        {
            Open("/login/authorize?page=settings/profile", account);
        }

        /// <summary>
        /// Open the security settings in the web application in the browser.
        /// </summary>
        /// <param name="account">The <see cref="IAccount"/> that is authenticated.</param>
        public void OpenSecuritySettings(IAccount account)
        {
            Open("/login/authorize?page=settings/security", account);
        }

        /// <summary>
        /// Request an Authorization Code using an OAuth 2.0 flow, and then open the share in the web application in the browser.
        /// </summary>
        /// <remarks>
        /// This specific flow only works on authenticated accounts.
        /// </remarks>
        /// <param name="shareId">The ID of the Share to open.</param>
        /// <param name="account">The <see cref="IAccount"/> that is authenticated.</param>
        public void OpenShare(string shareId, IAccount account)
        {
            Open($"/login/authorize?page=conversations/open/{shareId}", account);
        }
    }
}
