/*
 * Changes a user's password and asks the server to score a candidate password, both through the
 * shared API service. ChangePassword authorizes with the access token, while GetPasswordScore
 * sends no token. GetPasswordScore maps the outcome to a PasswordScore: the first value tells
 * whether the server accepted the password, and the second is the score or -1.
 */
using System.Net;
using System.Threading.Tasks;
using Melvimex.Communication;
using Melvimex.Communication.Api.Resources.Authentication.Password.Change;
using Melvimex.Core.Authentication.Exception;
using Melvimex.Core.Authentication.Model;
using Melvimex.Core.Authentication.Service.Contracts;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Http;
using ApiTest = Melvimex.Communication.Api.Resources.Authentication.Password.Test;

namespace Melvimex.Core.Authentication.Service
{
    public class PasswordService : IPasswordService, IPasswordScoreService
    {
        /// <summary>
        /// Longer candidates are scored locally as (false, -1) without a request, so 70 characters
        /// is sent and 71 is not.
        /// </summary>
        private const int MaximumPasswordLength = 70;

        private readonly IApiService _apiService;

        public PasswordService(IApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task ChangePassword(string oldPassword, string newPassword, Token accessToken)
        {
            var result = await _apiService.Request(
                apiClient => apiClient.Authentication.Password.Change.Post(
                    new PostRequestParameter
                    {
                        OldPassword = oldPassword,
                        NewPassword = newPassword
                    }),
                accessToken);

            if (!result.IsOK)
            {
                // Any non-OK status becomes a PasswordChangeException with no reason, so callers
                // cannot tell one failure from another.
                throw new PasswordChangeException();
            }
        }

        public async Task<PasswordScore> GetPasswordScore(string password)
        {
            if (string.IsNullOrWhiteSpace(password) || password.Length > MaximumPasswordLength)
            {
                return new PasswordScore(false, -1);
            }

            var result = await _apiService.Request(
                apiClient => apiClient.Authentication.Password.Test.Post(
                    new ApiTest.PostRequestParameter
                    {
                        Password = password

                    }));

            // A 409 Conflict still carries a score for a rejected password, so it yields (false,
            // score). Any other failure, or a 409 without content, yields (false, -1).
            return result.HasOKContent()
                ? new PasswordScore(true, (int)result.ContentOK.Score)
                : result.StatusCode == HttpStatusCode.Conflict && result.ContentConflict != null
                    ? new PasswordScore(false, (int)result.ContentConflict.Score)
                    : new PasswordScore(false, -1);
        }
    }
}
