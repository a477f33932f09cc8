/*
 * Decides whether an account's session is still usable. It looks up the current session with the
 * stored access token; if that session is missing or not current, it tries to sign in again with
 * the stored token. Only when both fail is the returned state marked as expired.
 */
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
        public async Task<SessionState> ForAccount(IAccount account)
        {
            var session = await GetSessionAsync(account.TokenStore.AccessToken);

            // Example: a null session gives a null IsCurrent, which is not true, so re-sign-in is
            // tried. A current session skips the sign-in because of the short-circuit.
            if (session?.IsCurrent != true && !await SignInWithStoredToken(account))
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

        // Signs in again with the account's stored refresh token; a failed sign-in gives false.
        private async Task<bool> SignInWithStoredToken(IAccount account)
        {
            try
            {
                await _signInService.SignInWithToken(account);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
