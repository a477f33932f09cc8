/*
 * Contract for checking a user-entered MFA code against a chosen MFA option, authorized by an
 * access token; the task completes without a result.
 */
using System.Threading.Tasks;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Authentication.Model;
using Melvimex.Http;

namespace Melvimex.Core.Authentication.Service.Contracts
{
    public interface IMFACodeVerificationService
    {
        Task VerifyCode(MFAOption mfaOption, string code, Token accessToken);
    }
}
