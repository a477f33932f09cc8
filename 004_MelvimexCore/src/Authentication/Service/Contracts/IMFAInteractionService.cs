/*
 * Contract for the MFA interaction steps under an access token: fetching the available options as
 * a dictionary keyed by string, selecting one option, and having a code sent for an option, each
 * done asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Authentication.Model;
using Melvimex.Http;

namespace Melvimex.Core.Authentication.Service.Contracts
{
    public interface IMFAInteractionService
    {
        Task<Dictionary<string, MFAOption>> GetMFAOptions(Token accessToken);

        Task SelectMFAOption(MFAOption mfaOption, Token accessToken);

        Task SendCode(MFAOption mfaOption, Token accessToken);
    }
}
