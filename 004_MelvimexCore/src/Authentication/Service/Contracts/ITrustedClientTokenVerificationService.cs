/*
 * Contract for checking a trusted client token string, authorized by an access token, yielding a
 * TrustedClientVerification asynchronously.
 */
using System.Threading.Tasks;
using Melvimex.Core.Authentication.Model;
using Melvimex.Http;

namespace Melvimex.Core.Authentication.Service.Contracts
{
    public interface ITrustedClientTokenVerificationService
    {
        Task<TrustedClientVerification> VerifyToken(string trustedClientToken, Token accessToken);
    }
}
