/*
 * Talks to the SSO SAML API without an account context. GetState maps any non-OK response to an
 * ineligible state rather than throwing. An OK response yields an eligible state with the redirect
 * URL and force-redirect flag. AdoptSAMLKey sends the SAML response JWT and an optional password,
 * and turns every non-OK status into SAMLKeyAdoptionException.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Core.Authentication.Exception;
using Melvimex.Core.Authentication.Service.Contracts;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Http;
using Melvimex.Mail;

namespace Melvimex.Core.Authentication.Service
{
    public class SSOService : ISSOService
    {
        private readonly IApiService _apiService;

        public SSOService(IApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task<SSOState> GetState(EmailAddress emailAddress)
        {
            var response = await _apiService.Request(apiClient => apiClient.Sso.Saml.Get(emailAddress.Canonical));

            return response.IsOK ?
                new SSOState(
                    SSOEligibility.Eligible,
                    response.ContentOK.RedirectUrl,
                    response.ContentOK.ForceRedirect
                ) :
                new SSOState(SSOEligibility.Ineligible);
        }

        /// <summary>
        /// The password defaults to null and is sent as given.
        /// </summary>
        public async Task AdoptSAMLKey(string samlKey, string password = default)
        {
            var response = await _apiService.Request(apiClient =>
                    apiClient.Sso.Saml.AdoptSamlKey.Put(new()
                    {
                        SamlResponseJwt = samlKey,
                        Password = password
                    }));

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return;
            }

            // Forbidden, NotFound and Conflict all map to RequiresConfirmation. Any other non-OK
            // status, such as a server error, maps to Unknown.
            switch (response.StatusCode)
            {
                case System.Net.HttpStatusCode.Forbidden:
                case System.Net.HttpStatusCode.NotFound:
                case System.Net.HttpStatusCode.Conflict:
                    throw new SAMLKeyAdoptionException(SAMLKeyAdoptionErrorReason.RequiresConfirmation);

                default:
                    throw new SAMLKeyAdoptionException(SAMLKeyAdoptionErrorReason.Unknown);
            }
        }
    }
}
