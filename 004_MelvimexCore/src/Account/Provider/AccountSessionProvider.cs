using Melvimex.Accounts;
using Melvimex.Core.Account.Model;
using Melvimex.Core.Account.Service.Contracts;
using Melvimex.Core.Authentication.Service.Contracts;
using Melvimex.Http;
using System;
using System.Threading.Tasks;

namespace Melvimex.Core.Account.Provider
{
    public class AccountSessionProvider
    {
        private readonly ISessionService _sessionService;
        private readonly ITokenSignInService _signInService;

        public AccountSessionProvider(ISessionService sessionService, ITokenSignInService signInService)
        {
            _sessionService = sessionService;
            _signInService = signInService;
        }
        /// <summary>
        /// Reports expiry only when the session is not current and signing in again with the stored
        /// token also fails. A null session counts as not current.
        /// </summary>
        public async Task<SessionState> ForAccount(IAccount account)
        {
            var session = await GetSessionAsync(account.TokenStore.Access);

            if (session?.IsCurrent != true && !await _signInService.SignInAccountWithStoredToken(account, false, true))
            {
                return new SessionState
                {
                    HasExpired = true
                };
            }

            return new SessionState();
        }

        private async Task<Authentication.Model.Session> GetSessionAsync(Token token)
        {
            var session = await _sessionService.GetCurrent(token);
            return session;
        }
    }
}
