/*
 * Opens pages of the configured web app in the system's default handler through Process.Start.
 * Paths resolve against the configured base Uri, so a path starting with "/" replaces the base
 * path, while one without it resolves relative to the base. The account overload first calls the
 * API authorize endpoint with the account's refresh token and the target page as redirect. It
 * opens the Location it gets back only when the status is 302 Found; any other status does
 * nothing.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using Melvimex.Accounts;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Config;
using Melvimex.Core.Http.Service.Contracts;

namespace Melvimex.Internal.Webapp
{
    public class WebappLauncher
    {
        private const string ClientId = "com.melvimex.webapp";
        private readonly IApiService _apiService;
        private readonly Uri _webAppUri = new(SystemConfigurationFacade.CurrentValue.MelvimexWebApp);

        public WebappLauncher(IApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task Open(string path, IAccount account)
        {
            var uri = new Uri(_webAppUri, path);
            // Asks for a code response with no login hint or code challenge. It reads
            // account.RefreshToken, so the account must not be null.
            var result = await _apiService.Request(apiClient =>
                apiClient.Authentication.Authorize
                         .Get(EResponseType.Code,
                              ClientId,
                              uri.ToString(),
                              login_hint: null,
                              code_challenge: null,
                              refresh_token: account.RefreshToken.Value),
                account);

            if (result.StatusCode == HttpStatusCode.Found)
            {
                Process.Start(result.RawHeaders.Location.AbsoluteUri);
            }
        }

        public void Open(string path)
        {
            var uri = new Uri(_webAppUri, path);
            Process.Start(uri.AbsoluteUri);
        }

        public void OpenSignUp(string email)
        {
            // The email is URL-encoded so characters such as "+" or "&" stay inside the query
            // value.
            Open($"/signup/freemium?email={HttpUtility.UrlEncode(email)}");
        }

        public void OpenForgotPassword(string email)
        {
            Open($"forgot-password?email={HttpUtility.UrlEncode(email)}");
        }

        public void OpenEditProfile(IAccount account) => Open("/login/authorize?page=settings/profile", account);

        public void OpenSecuritySettings(IAccount account) => Open("/login/authorize?page=settings/security", account);
        public void OpenShare(string shareId, IAccount account) => Open($"/login/authorize?page=conversations/open/{shareId}", account);
    }
}
