/*
 * Obtains and checks trusted-client tokens against the authentication API using a given access
 * token. RetrieveToken issues a new token or throws. VerifyToken returns a status and the token to
 * keep; AuthConfirmationProcessor stores that token and uses the status to decide whether 2FA is
 * needed.
 */
using System.Net;
using System.Threading.Tasks;
using Melvimex.Communication;
using Melvimex.Core.Authentication.Exception;
using Melvimex.Core.Authentication.Model;
using Melvimex.Core.Authentication.Service.Contracts;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Http;

namespace Melvimex.Core.Authentication.Service
{
    public class TrustedClientService : ITrustedClientTokenService, ITrustedClientTokenVerificationService
    {
        private readonly IApiService _apiService;

        public TrustedClientService(IApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task<string> RetrieveToken(Token accessToken)
        {
            var postResponse = await _apiService.Request(apiClient =>
                    apiClient.Authentication.TrustedClients.Post(),
                accessToken);

            if (!postResponse.HasOKContent())
            {
                throw new TrustedClientTokenRetrievalException();
            }

            return postResponse.ContentOK.Token;
        }

        public async Task<TrustedClientVerification> VerifyToken(string trustedClientToken, Token accessToken)
        {
            // A blank or missing token is reported as Invalid without any request being sent.
            if (string.IsNullOrWhiteSpace(trustedClientToken))
            {
                return new(TrustedClientStatus.Invalid, null);
            }

            var putResponse = await _apiService.Request(apiClient =>
                    apiClient.Authentication.TrustedClients.Put(new() { Token = trustedClientToken }),
                accessToken);

            if (putResponse.HasOKContent())
            {
                // The token from the response is returned, so the caller keeps the one the server
                // sent back rather than the one it submitted.
                return new(TrustedClientStatus.Verified, putResponse.ContentOK.Token);
            }

            // Conflict and NotFound mean the token was rejected and yield Invalid. Every other
            // failing status throws.
            if (putResponse.StatusCode == HttpStatusCode.Conflict ||
                putResponse.StatusCode == HttpStatusCode.NotFound)
            {
                return new(TrustedClientStatus.Invalid, null);
            }

            throw new TrustedClientVerificationException();
        }
    }
}
